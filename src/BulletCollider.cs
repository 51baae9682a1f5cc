/*
 * Passes every trigger contact to the OnTriggerEnter event, except contacts with Player-tagged
 * colliders.
 */
using UnityEngine;
using UnityEngine.Events;


public class BulletCollider : MonoBehaviour
{
    public UnityEvent OnTriggerEnter;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag.Equals("Player"))
        {
            return;
        }
        if (OnTriggerEnter != null)
            OnTriggerEnter.Invoke();
    }


}
