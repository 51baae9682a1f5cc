/*
 * Spawns a random bubble prefab at random intervals for as long as this object exists. Each wait
 * is deltaTime plus or minus deltaDeltaTime, so the defaults 5 and 1.5 give 3.5 to 6.5 seconds.
 * The new bubble is then moved to a random point within radius of the emitter and gets a small
 * extra initSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleEmitter : MonoBehaviour
{
    public float deltaTime = 5f;
    public float deltaDeltaTime = 1.5f;
    public float radius = 1;
    public List<GameObject> BubblePrefabs = new List<GameObject>();
    public Transform spawnPoint;

    void Start()
    {
        StartCoroutine(SpawnObjects());
    }

    IEnumerator SpawnObjects()
    {
        while (true)
        {
            float dTime = deltaTime + Random.Range(-deltaDeltaTime, deltaDeltaTime);
            yield return new WaitForSeconds(dTime);
            // Each prefab must carry a Bubble component, which the next line uses.
            GameObject gO = Instantiate(BubblePrefabs[Random.Range(0, BubblePrefabs.Count)], spawnPoint.position, spawnPoint.rotation);
            gO.GetComponent<Bubble>().initSpeed += Random.Range(0, 0.2f);
            gO.transform.position = transform.position + Random.insideUnitSphere * radius;
        }
    }
}
