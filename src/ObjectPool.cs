/*
 * Reuses GameObjects by prefab name. PushObject deactivates an object and stores it under its name
 * with "(Clone)" removed, and GetObject hands back the oldest stored one or instantiates the
 * prefab. ClearObject destroys everything stored and empties the lists. All callers share one
 * lazily created instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池：按预制体名字保存被回收的对象
/// </summary>
public class ObjectPool
{
    private static ObjectPool instance;
    public static ObjectPool Instance
    {
        get
        {
            if (instance == null)
                instance = new ObjectPool();
            return instance;
        }
    }

    private Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

    public GameObject GetObject(GameObject prefab)
    {
        // 取出一个回收过且未被销毁的对象，没有就新建
        if (pool.TryGetValue(prefab.name, out var list))
        {
            // Objects destroyed elsewhere compare equal to null, so they are dropped before one is
            // handed out.
            list.RemoveAll(item => item == null);
            if (list.Count > 0)
            {
                var obj = list[0];
                list.RemoveAt(0);
                obj.SetActive(true);
                return obj;
            }
        }
        var newObj = Object.Instantiate(prefab);
        newObj.SetActive(true);
        return newObj;
    }

    public void PushObject(GameObject obj)
    {
        // 复制体名为 "NAME(Clone)"
        string name = obj.name.Replace("(Clone)", "");
        if (!pool.ContainsKey(name))
            pool[name] = new List<GameObject>();
        obj.SetActive(false);
        // Pushing the same object twice stores it only once.
        if (!pool[name].Contains(obj))
            pool[name].Add(obj);
    }

    public void ClearObject()
    {
        foreach (var list in pool.Values)
        {
            foreach (var obj in list)
            {
                Object.Destroy(obj);
            }
        }
        pool.Clear();
    }
}
