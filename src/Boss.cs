/*
 * Runs a boss that moves between waypoints, hurts the player on contact and fades out when its
 * health reaches zero. Update does nothing once Curhp is zero or less. Otherwise it picks a
 * waypoint: waypoint 0 each frame the player is above depth, and a random one once the boss is
 * within 2 units of its current goal. It steers toward that waypoint with Move. Coming within 4
 * units of the player turns on the attack animation and sets AT, which lets one continued contact
 * deal damage. TakeDamage lowers health through UpdateHp and starts the fade-out on the hit that
 * reaches zero.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss : MonoBehaviour
{
    public float Maxhp;
    public float Curhp;
    public List<Transform> points;
    public GameObject Target;
    public UnityEngine.Vector3 TargetPos;
    public float depth;
    public float Speed;
    public float rotationSpeed;
    public Animator Animator;
    public MMF_Player hitFeedback;
    public bool AT;
    public ParticleSystem _p;
    // Start is called before the first frame update
    void Start()
    {
        Curhp = Maxhp;

        // The root object is used, so the distance and height checks follow the whole player
        // rather than a child part.
        Target = GameObject.FindGameObjectWithTag("Player").transform.root.gameObject;
        // points must have at least one entry. TargetPos keeps its default until Update chooses a
        // waypoint.
        transform.position = points[0].position;
        Animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Curhp <= 0)
        {
            return;
        }
        if(Target.transform.position.y > depth)
        {
            MoveToPoint(0);
        }
        // Distance is measured in 2D, ignoring z. Within 2 units the boss counts as arrived and
        // picks a random waypoint, which may be the same one. It does not move on that frame.
        if (UnityEngine.Vector2.Distance(transform.position,TargetPos) < 2)
        {
            var tempindex = Random.Range(0, points.Count);
            MoveToPoint(tempindex);
        }
        else
        {
            Move();
        }

        if (UnityEngine.Vector2.Distance(transform.position, Target.transform.position) < 4f)
        {
            Animator.SetBool("Attack", true);
            AT = true;
        }
        else
        {
            Animator.SetBool("Attack", false);
        }
    }

    public void MoveToPoint(int index)
    {
        TargetPos = points[index].position;
    }

    public void Move()
    {
        // 计算朝向目标的方向向量
        Vector2 direction = (TargetPos - transform.position).normalized;

        // 计算朝向目标的角度
        float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        // 平滑旋转角色
        float smoothAngle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, targetAngle, rotationSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Euler(0, 0, smoothAngle);

        // 高速正向移动
        if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z, targetAngle)) < 0.1f)
        {
            // The boss only moves once its heading is within 0.1 degrees of the target angle, so
            // it turns in place first and then travels straight.
            transform.position = Vector2.MoveTowards(transform.position, TargetPos, Speed * Time.deltaTime);

        }

    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (Curhp <= 0) { return; }
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            other.transform.root.GetComponent<PlayerController>().TakeDamage(30);
        }
    }
    private void OnCollisionStay2D(Collision2D other)
    {
        if (Curhp <= 0) { return; }
        // Each time AT is set it allows one hit. The first continued contact clears it, even when
        // the other object is not on the Player layer.
        if (AT)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                other.transform.root.GetComponent<PlayerController>().TakeDamage(30);
            }
            AT = false;
        }
    }

    public void UpdateHp(float damage)
    {
        // Health is clamped to 0..Maxhp, so a negative damage heals, but never above Maxhp.
        Curhp = Mathf.Clamp(Curhp - damage, 0, Maxhp);
    }

    public void TakeDamage(float  damage)
    {
        if (Curhp <= 0) { return; }
        UpdateHp(damage);
        if(hitFeedback!=null)
            hitFeedback.PlayFeedbacks();
        if (Curhp<=0)
        {
            StartCoroutine(DieIE());
        }
    }

    IEnumerator DieIE()

    {
        var s = GetComponent<SpriteRenderer>();
        float alpha = s.color.a;
        if (_p != null)
        {
            _p.Play();
        }    
        while (alpha >= 0)
        {
            // 降低透明度
            alpha -= 0.02f;
            s.color = new UnityEngine.Color(s.color.r, s.color.g, s.color.b, alpha);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        // 当图片完全透明时，销毁物体
        Destroy(gameObject);
    }
}
