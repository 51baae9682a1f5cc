/*
 * Runs a pooled bubble bullet from its launch until it goes back to the pool. Initialize resets
 * the bullet's scale, colour, position, direction and velocity, and starts a timed return to the
 * pool. StartFly then sends it along its facing and turns on floating. In floating, each physics
 * step adds upward force, scales the bullet with its vertical speed and damps its velocity. Any
 * trigger contact hurts and pushes an Enemy- or Boss-layer root, then returns the bullet to the
 * pool with hit effects. AddScaleToInitScale grows the bullet and raises the low end of the
 * scaling, while maxScale keeps the value from Initialize.
 */
using DG.Tweening;
using UnityEngine;
using MoreMountains.Feedbacks;
using System.Collections;

/// <summary>
/// 泡泡子弹
/// 至少有运动和碰撞功能，分为以下三个阶段：
/// 1. 气体缩放
/// 2. 抛物线/射线运动
/// 3. 抛物线/射线碰撞后变大并上升
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class BulletBubble : MonoBehaviour
{
     /*
     流程：
        - 从 ObjectPool 产生泡泡子弹
        - 初始化泡泡子弹的全部信息：位置，朝向。
        - 启动泡泡子弹：速度矢量，伤害
        - 当碰撞边界或敌人后销毁泡泡子弹
     */

    #region 参数
    [Header("")]
    public Vector3 settingLocalScale;
    [Header("")]
    public float destroyTimer = 15f; // 15s 后自动销毁
    public float floatingForce = 0.1f; // 上浮力
    public float decay = 0.001f; // 随时间动能衰减
    public float maxSpeed;
    public float maxScaleMag = 2;
    public float attactPower;
    #endregion

    public MMF_Player hitFeedBack;
    public MMF_Player shootFeedBack;

    private Rigidbody2D rb;
    private float initSpeed;
    private Vector3 initScale;
    private Vector3 maxScale;
    private bool isFloatingUp;
    /// <summary>
    /// Clears the scale and colour that a reused pooled object may carry from earlier use.
    /// </summary>
    public void InnerInitialize()
    {
        transform.localScale = settingLocalScale;
        GetComponent<SpriteRenderer>().color = Color.white;
    }

    public void Initialize(Vector3 pos, Vector3 dir)
    {
        InnerInitialize();

        SetPositionDirection(pos, dir);

        // rb is fetched here, not in Awake, so SetVelocity and FloatingUp need Initialize to have
        // run first.
        rb = GetComponent<Rigidbody2D>();
        rb.velocity = Vector2.zero;
        rb.gravityScale = 0;

        initScale = transform.localScale;
        maxScale = initScale * maxScaleMag;
        initSpeed = 0;

        isFloatingUp = false;

        if (shootFeedBack != null)
            shootFeedBack.PlayFeedbacks();

        // DestroyByTime cancels the old countdown, so a reused object is not sent back early by an
        // earlier use's timer.
        DestroyByTime(destroyTimer);
    }

    public void SetPositionDirection(Vector3 pos, Vector3 dir)
    {
        transform.position = pos;
        // Setting transform.right points the local x axis along dir, and StartFly uses that axis
        // as the flight direction.
        transform.right = dir;
    }

    public void AddScaleToInitScale(Vector3 deltaScale)
    {
        Vector3 targetScale = transform.localScale + deltaScale;
        transform.localScale = targetScale;
        // maxScale is not recomputed here. If the bullet grows past it, the later Lerp moves the
        // scale back toward maxScale as speed rises.
        initScale = targetScale;
    }

    public void StartFly(float speed,float attackPower)
    {
        SetVelocity(transform.right * speed);
        // initSpeed is the zero point of the scaling ratio in FloatingUp.
        initSpeed = speed;

        isFloatingUp = true;
        this.attactPower = attackPower;
    }
    private void FixedUpdate()
    {
        if (isFloatingUp)
        {
            FloatingUp();
        }
    }
    private void FloatingUp()
    {
        // Upward force and scaling stop once vertical speed reaches maxSpeed, but the damping
        // force below acts on every step.
        if (rb.velocity.y < maxSpeed)
        {
            // 上浮力
            rb.AddForce(Vector3.up * floatingForce);

            // 一次函数缩放子弹泡泡
            Vector3 targetScale = Vector3.Lerp(initScale, maxScale, (rb.velocity.y - initSpeed) / maxSpeed);
            // Lerp clamps its ratio to 0..1. With initSpeed 5 and maxSpeed 10, a vertical speed of
            // 7.5 gives 0.25. A sideways shot starts below initSpeed, so its ratio clamps to 0 and
            // it keeps initScale.
            transform.localScale = targetScale;
        }

        // 动力衰减
        rb.AddForce(rb.velocity * -decay);
    }

    /// <summary>
    /// Any trigger sends the bullet back to the pool, not only enemies. An Enemy or Boss root must
    /// have the matching component and a Rigidbody2D.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            var root = collision.transform.root;
            // 在这里处理水泡还有碰撞，造成敌人伤害
            root.GetComponent<EnemyBase>().TakeDamage(attactPower);
            // An impulse of strength 1 pushes the target away from the bullet's centre.
            root.GetComponent<Rigidbody2D>().AddForce((collision.transform.position - transform.position).normalized * 1f, ForceMode2D.Impulse);
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("Boss"))
        {
            var root = collision.transform.root;
            // 在这里处理水泡还有碰撞，造成敌人伤害
            root.GetComponent<Boss>().TakeDamage(attactPower);
            root.GetComponent<Rigidbody2D>().AddForce((collision.transform.position - transform.position).normalized * 1f, ForceMode2D.Impulse);
        }
        
        // 重新回对象池
        ObjectPool.Instance.PushObject(this.gameObject);
        // The shared hit feedback and the bubble burst play at the bullet's position.
        Singleton<GameManager>.Instance.hitFeedBack.PlayFeedbacks();
        Singleton<GameManager>.Instance.PlayBubbleBoom(transform.position);
    }

    public void SetVelocity(Vector3 v)
    {
        rb.velocity = v;
    }

    public void DestroyByTime(float time)
    {
        // Stopping all coroutines on this component cancels any return still pending from an
        // earlier use.
        this.StopAllCoroutines();
        StartCoroutine(DestroyByTimeIE(time));
    }

    public IEnumerator DestroyByTimeIE(float time)
    {
        yield return new WaitForSeconds(time);
        ObjectPool.Instance.PushObject(this.gameObject);
    }

    public void SetColor(Color color)
    {
        GetComponent<SpriteRenderer>().color = color;
    }

}
