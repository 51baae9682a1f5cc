/*
 * Side-scrolling movement for the player on land. Each Update, while movement is allowed, Move
 * eases the Rigidbody2D's horizontal velocity toward the input and sets the walk animation and
 * facing. TriggerDiaLo shows the DIA object once and hides it three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
public class PlayerControlLand : MonoBehaviour
{
    public Rigidbody2D rb;
    public PlayerInput PlayerInput;
    public PlayerInputController input;
    public Animator animator;

    public float moveSpeed;

    public Transform sprite;

    private bool _canMove = false;

    public bool TriggerDia = false;

    public GameObject DIA;


    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        input = GetComponent<PlayerInputController>();
        PlayerInput = GetComponent<PlayerInput>();
        // Keeps the active control scheme fixed instead of letting PlayerInput switch devices when
        // new input arrives.
        PlayerInput.neverAutoSwitchControlSchemes = true;
        _canMove = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (_canMove)
        {
            Move();
        }
    }
    /// <summary>
    /// 平滑移动
    /// </summary>
    public void Move()
    {
        //按照角色特性和输入方向设置目标速度和目标方向
        {
            Vector2 speed = input.move * moveSpeed;
            speed = new Vector2(speed.x,0);
            // Each frame closes 20% of the gap to the target, so from 0 toward 5 the velocity goes
            // 1, 1.8, 2.44 and so on. Vertical velocity is zeroed both before and after the blend.
            speed = Vector2.Lerp(rb.velocity, speed, 0.2f);
            speed = new Vector2(speed.x, 0);
            rb.velocity = speed;
        }

        if (rb.velocity.magnitude > 0.1f)
        {
            animator.SetFloat("Walk", 1);
            if(rb.velocity.x < 0)
            {
                sprite.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                sprite.localScale = new Vector3(-1, 1, 1);
            }
        }

        else
        {
            animator.SetFloat("Walk", 0);
        }
    }
    
    public void TriggerDiaLo()
    {
        // TriggerDia is never cleared here, so the dialogue shows only the first time.
        if (!TriggerDia)
        {
            DIA.SetActive(true);
            TriggerDia = true;
            StartCoroutine(DIAIE());

        }
    }

    public IEnumerator DIAIE()
    {
        yield return new WaitForSeconds(3);
        DIA.SetActive(false);
    }
}
