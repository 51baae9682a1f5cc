/*
 * Removes its own GameObject after the given number of seconds, once DestroyByTime starts the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitText : MonoBehaviour
{
    public void DestroyByTime(float time)
    {
        StartCoroutine(DestroyByTimeIE(time));
    }
    IEnumerator DestroyByTimeIE(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
}
