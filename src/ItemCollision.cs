/*
 * Passes the first player trigger contact to the item, then removes this component.
 */
using UnityEngine;

public class ItemCollision : MonoBehaviour
{

    public Item item;



    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag.Equals("Player"))
        {
            if(!active)
            {
                return;
            }
            // Destroy waits until the frame ends, so this flag blocks repeat triggers until then.
            active = false;
            item.OnCollision(collision);
            Destroy(this);
        }
    }

    private bool active = true;
}
