/*
 * Spawns enemies around this point on a timer, but only while the player is far away. Every
 * maxTime seconds, Update resets the timer and calls GenerateOne. GenerateOne picks a random entry
 * of EnemyList and has the GameManager create it at a random spot within GenRadius.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneratePoint : MonoBehaviour
{
    public float GenRadius;

    public List<GameObject> EnemyList;

    public Transform Target;

    public float Distance;

    public float _curTimer;
    public float maxTime;
    // Start is called before the first frame update
    void Start()
    {
        Target = GameObject.FindGameObjectWithTag("Player").transform;
        _curTimer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // The frame that spawns does not add deltaTime, so each cycle runs slightly longer than
        // maxTime.
        if(_curTimer< maxTime)
        {
            _curTimer += Time.deltaTime;
            return;
        }
        else
        {
            _curTimer = 0;
            GenerateOne();
        }
    } 

    public void GenerateOne()
    {
        var tempDis = Vector2.Distance(transform.position, Target.position);
        // An empty or missing list skips spawning, and the timer has already been reset.
        if (EnemyList == null || EnemyList.Count == 0)
        {
            return;
        }
        // With Distance 10, a player 8 units away blocks the spawn for that cycle.
        if (tempDis > Distance)
        {
            var tempIndex = Random.Range(0, EnemyList.Count);
            var dirX = Random.Range(-1f, 1f);
            var dirY = Random.Range(-1f, 1f);
            Vector2 randomDir = new Vector2(dirX, dirY).normalized;
            float randomDistance = Random.Range(0, GenRadius);
            Vector2 targetPos = (Vector2)transform.position + randomDistance * randomDir;
            Singleton<GameManager>.Instance.GenerateEnemy(EnemyList[tempIndex], targetPos);
        }
    }
}
