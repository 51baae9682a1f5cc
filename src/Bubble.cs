/*
 * Controls a gas bubble that rises, swells and gives its gas to the player on touch. Start colours
 * the bubble from the GameManager's gas map for gasType and destroys it after 5 seconds. While
 * isFloatingUp is set, each frame pushes it upward and scales it with its vertical speed.
 */
using UnityEngine;
using DG.Tweening;
using System.Runtime.CompilerServices;

[RequireComponent(typeof(Rigidbody2D))]
public class Bubble : MonoBehaviour
{
    public GasType gasType;
    public bool isFloatingUp;
    private Rigidbody2D rb;
    public float maxSpeed = 8f;
    public float maxScaleMag = 4f;
    public float acceleration = 2f;
    private Vector3 initScale;
    private Vector3 maxScale;

    public float initSpeed;
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }
    private void Start()
    {
        initScale = transform.localScale;
        maxScale = initScale * maxScaleMag;
        rb.gravityScale = 0;
        this.GetComponent<SpriteRenderer>().color = Singleton<GameManager>.Instance.GasMap[gasType].Color;
        // The check on this skips the destroy when a pickup has already removed the bubble.
        DOVirtual.DelayedCall(5, () => { if (this) Destroy(this.gameObject); });
    }
    private void Update()
    {
        if(isFloatingUp)
        {
            FloatingUp();
        }
    }
    private void FloatingUp()
    {
        if (rb.velocity.y < maxSpeed)
        {
            rb.AddForce(Vector3.up * acceleration);
            // Scale follows vertical speed. With initSpeed 0 and maxSpeed 8, a speed of 4 gives a
            // scale halfway between initScale and maxScale.
            Vector3 targetScale = Vector3.Lerp(initScale, maxScale, (rb.velocity.y - initSpeed) / maxSpeed);
            transform.localScale = targetScale;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag.Equals("Player"))
        {
            PlayerGasInfo gasManager = FindObjectOfType<PlayerGasInfo>();
            if(gasManager != null)
            {
                // A player touch adds this gas 15 times, then destroys the bubble.
                for (int i = 0; i < 15; i++)
                {
                    gasManager.InputGas(gasType);
                }   
                Destroy(this.gameObject);
            }
        }
    }
}
