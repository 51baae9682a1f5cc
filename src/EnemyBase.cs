/*
 * Controls an enemy that wanders, charges the player from time to time and fades out on death.
 * Update raises attack desire each frame. When desire reaches MaxAttackDesire, the enemy enters
 * Attack: an unblocked raycast makes the player the target point, and a blocked one returns it to
 * Move. Move turns the sprite toward _targetPos and sets the body's velocity along that heading.
 * Hitting the player deals damage and picks a point to back off to, and staying against ground or
 * other enemies picks a new point. Destroying the object lowers the GameManager's enemy count and
 * raises its kill count.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;

public class EnemyBase : MonoBehaviour
{
    public Transform EnemySprite;
    public Animator EnemyAnimator;
    public Rigidbody2D Rb;

    //初始伤害
    public float DamageNum;

    //最大攻击欲望值，这个属性用于类似周期换一次状态
    public float MaxAttackDesire;
    public float CurAttackDesire;
    public float AttackDesireAdder;

    //当前状态
    public EnemyState CurState;
     //转动速度
    public float RotateSpeed;
    //检测攻击范围
    public float CheckRadio;
    //移动速度
    public float moveSpeed;
    //奔跑倍率
    public float runMulti;
    //当前是否跑步
    public bool IsRunning;

    public float MaxHp;
    public float CurHp;
    //当前转动值
    private float _curForward;
    //随机转动的值
    private float _targetForward;
    //要转向的目标点，速度=目标点-自身 看向方法与移动均使用这个值
    private Vector2 _targetPos;
    //默认移动时的值
    public Vector2 RandomRange;
    private Transform _target;

    public LayerMask BlockMask;

    public MMF_Player hitFeedback;

    public bool ChangeColor;

    public bool AlwaysChange;
    public Color targetColor;

    SpriteRenderer sp;
    public ParticleSystem _p;
    // Start is called before the first frame update
    virtual public void Start()
    {
        Rb = GetComponent<Rigidbody2D>();
        CurHp = MaxHp;
        CurAttackDesire = 0;
        CurState = EnemyState.Move;

        _targetPos = GetRandomPos();
        _target = GameObject.FindGameObjectWithTag("Player").transform;
        // Each colour channel lies between 0.5 and 1, so the tint stays light.
        targetColor = new Color(Random.Range(0.5f, 1), Random.Range(0.5f, 1), Random.Range(0.5f, 1));
        sp = EnemySprite.GetComponent<SpriteRenderer>();
        if (ChangeColor)
        {
            sp.color = targetColor;
        }
    }


    // Update is called once per frame
    virtual public void Update()
    {
        // A dead enemy is held still while its fade-out coroutine runs.
        if(CurHp<= 0)
        {
            Rb.velocity = Vector2.zero;
            return;
        }

        // White counts as the untinted colour, so a sprite that is reset to white gets targetColor
        // back.
        if (sp.color == Color.white&& ChangeColor)
        {
            sp.color = targetColor;
        }
        if (AlwaysChange)
        {
            // A new colour is drawn once the sprite matches the target. Until then, each frame
            // closes 10% of the remaining gap.
            if (sp.color == targetColor)
            {
                targetColor = new Color(Random.Range(0.5f, 1), Random.Range(0.5f, 1), Random.Range(0.5f, 1));
            }
            else
            {
                sp.color = Color.Lerp(sp.color, targetColor, 0.1f);
            }
        }
        // When MaxAttackDesire is 0.1 or less, the enemy stays in Move and never charges.
        if ( MaxAttackDesire<=0.1f)
        {
            CurState = EnemyState.Move;
        }
        else if (CurState == EnemyState.Move)
        {
            //在正常移动状态下的发呆时间
            if (CurAttackDesire < MaxAttackDesire)
            {
                // Desire grows per frame, not per second. With MaxAttackDesire 100 and
                // AttackDesireAdder 1, a charge starts after about 100 frames.
                CurAttackDesire += AttackDesireAdder;
            }
            //发呆完了就出状态
            else
            {
                CurAttackDesire = 0;
                CurState = EnemyState.Attack;
            }
        }
        switch (CurState)
        {
            case EnemyState.Move:
                // Wandering uses normal speed. The wander point is replaced once the enemy is
                // within 1.2 units, so it never has to land exactly on it.
                IsRunning = false;
                //如果离要到达的目标点近了 那么就随机换一个 避免怎么也到不了 就会卡住
                if (Vector2.Distance(transform.position, _targetPos) < 1.2f)
                    _targetPos = GetRandomPos();
                break;
            case EnemyState.Attack:
                IsRunning = true;
                //确保能找到玩家
                if (_target != null)
                {
                    var dir = _target.position - transform.position;
                    // The ray reaches only CheckRadio and only hits BlockMask layers, so a player
                    // beyond that range also counts as unblocked.
                    var tempHit = Physics2D.Raycast(transform.position, dir, CheckRadio, BlockMask);
                    //如果检测的时候没有碰到阻挡物 那么就直接前往
                    if (tempHit.collider == null)
                    {
                        _targetPos = _target.position;
                    }
                    else
                    {
                        // Desire was reset when the enemy entered Attack, so after this fallback
                        // it builds again from 0.
                        CurState = EnemyState.Move;
                    }
                }
                break;
            default: break;
        }
        Move();
    }

    virtual public void Attack()
    {

    }

    //移动处理时间
    public void Move()
    {

        // Adding 360 before the modulo keeps the current angle in 0..360. The target angle is the
        // direction plus 180 degrees, plus 360, so it lies in 360..720. Their difference mod 360
        // is therefore never negative. For example, a target straight up gives (90+180)%360+360 =
        // 630.
        _curForward = (EnemySprite.localEulerAngles.z + 360) % 360;
        //计算要移动的目标点方向
        Vector2 tDir = _targetPos - new Vector2(transform.position.x, transform.position.y);
        //根据方向转换为要转到的目标方向 得到转角
        _targetForward = ((Mathf.Atan2(tDir.y, tDir.x) * Mathf.Rad2Deg + 180) % 360) + 360;
        //计算当前的转角 与要转的转角之间的差距
        float dif = (_targetForward - _curForward) % 360;
        //如果小于180度 那么逆时针转
        if (dif < 180)
        {
            // RotateSpeed is a per-frame Lerp fraction: 0.1 covers 10% of the remaining turn each
            // frame, and 1 snaps at once.
            _curForward = Mathf.Lerp(_curForward, (_curForward + dif), RotateSpeed);

        }
        else// 如果大于 那么 减去360度反过来
        {
            // Take a current angle of 350 and a target of 630. The difference is 280, which is
            // over 180, so the enemy turns -80 degrees to 270, the short way round.
            _curForward = Mathf.Lerp(_curForward, (_curForward - (360 - dif)), RotateSpeed);

        }
        //自身看向角色
        EnemySprite.localEulerAngles = new Vector3(0, 0, _curForward);

        //加速度移动
        float rad = (_curForward + 180) * Mathf.Deg2Rad;
        // Adding the 180 back undoes the offset, so the heading points at the target once turning
        // has caught up.
        var dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)).normalized;
        Vector2 tempV = moveSpeed * (IsRunning ? runMulti : 1) * dir;
        // Moving the velocity 20% of the way toward the wanted velocity each frame gives a gradual
        // speed-up.
        tempV = Vector2.Lerp(Rb.velocity, tempV, 0.2f);

        Rb.velocity = tempV;

        //如果速度大于0.1 那么根据水平速度方向翻转精灵
        if (Rb.velocity.magnitude > 0.1f)
        {
            var targetScale = EnemySprite.localScale;
            // The y scale is flipped because the sprite is already rotated toward its motion. Its
            // sign follows whether the motion points left or right.
            if (Rb.velocity.x < 0)
            {
                EnemySprite.localScale = new Vector3(targetScale.x, Mathf.Abs(targetScale.y), targetScale.z);
            }
            else
            {
                EnemySprite.localScale = new Vector3(targetScale.x, -Mathf.Abs(targetScale.y), targetScale.z);
            }

        }
    }

    public void UpdateHp(float damage)
    {
        // Health is clamped to 0..MaxHp, so damage larger than the remaining health leaves exactly
        // 0.
        CurHp = Mathf.Clamp(CurHp - damage, 0, MaxHp);
    }

    private Vector2 GetRandomPos()
    {
        // The direction is not normalised, so the point can be up to about 1.41 times
        // RandomRange.y away, or very close.
        float dirX = UnityEngine.Random.Range(-1f, 1f);
        float dirY = UnityEngine.Random.Range(-1f, 1f);
        Vector2 randomDir = new Vector2(dirX, dirY);
        float randomDistance = UnityEngine.Random.Range(RandomRange.x, RandomRange.y);
        return (Vector2)transform.position + randomDir * randomDistance;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (CurHp <= 0) { return; }
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            var controller = other.transform.root.GetComponent<PlayerController>();
            controller.TakeDamage(DamageNum);
            // After hitting the player, the enemy returns to Move. It heads for a point along the
            // contact normal, turned by a random offset, at a random RandomRange distance.
            CurState = EnemyState.Move;
            var distance = Random.Range(RandomRange.x, RandomRange.y);
            var targetDir = other.contacts[0].normal;
            var randomX = Random.Range(-1f, 1f);
            var randomY = Random.Range(-1f, 1f);

            // 添加随机向量
            targetDir += new Vector2(randomX, randomY);
            _targetPos = (Vector2)transform.position + targetDir.normalized * distance;
        }
    }
    private void OnCollisionStay2D(Collision2D other)
    {
        if (CurHp <= 0) { return; }
        // While contact with the Ground or Enemy layer lasts, a new target point is chosen on each
        // physics step.
        if (other.gameObject.layer == LayerMask.NameToLayer("Ground")|| other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            var distance = Random.Range(RandomRange.x, RandomRange.y);
            var targetDir = other.contacts[0].normal;
            var randomX = Random.Range(-1f, 1f);
            var randomY = Random.Range(-1f, 1f);

            // 添加随机向量
            targetDir += new Vector2(randomX, randomY);
            _targetPos = (Vector2)transform.position + targetDir.normalized * distance;
        }
    }

    public void TakeDamage(float damage)
    {
        // Returning early once dead keeps the fade-out from starting twice and stops hit feedback
        // on a dying enemy.
        if (CurHp <= 0) { return; }
        UpdateHp(damage);
        if (hitFeedback != null)
            hitFeedback.PlayFeedbacks();
        if (CurHp <= 0)
        {
            StartCoroutine(DieIE());
        }
    }

    IEnumerator DieIE()

    {
        var s = EnemySprite.GetComponent<SpriteRenderer>();
        float alpha = s.color.a;
        if (_p != null)
        {
            _p.Play();
        }
        // Alpha drops by 0.02 per step, so from 1 it takes about 51 steps to fall below zero. Each
        // step waits about one frame.
        while (alpha >= 0)
        {
            // 降低透明度
            alpha -= 0.02f;
            s.color = new UnityEngine.Color(s.color.r, s.color.g, s.color.b, alpha);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        // 当图片完全透明时，销毁物体
        Destroy(this.gameObject);
    }


    private void OnDestroy()
    {
        // This runs whenever the object is destroyed, including at the end of the fade-out.
        Singleton<GameManager>.Instance.CurEnemyCount--;
        Singleton<GameManager>.Instance.KillFishNum++;
    }
}
