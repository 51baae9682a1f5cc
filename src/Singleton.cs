using UnityEngine;

/// <summary>
/// 单例基类：最后一个 Awake 的对象成为 Instance
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = (T)this;
    }
}
