/*
 * Drives the player. Each frame, Update picks the control scheme and cursor lock from
 * GameManager's flags. While control is allowed, it then counts the shot cooldown, steers the
 * body, handles shooting and reports depth. PlayerInputController supplies the polled input,
 * PlayerGasInfo supplies the gas that shots consume, and GameManager holds game state, gas stats
 * and the health bar. Ground and death arrive as TigerForge events registered in Start and
 * released in OnDestroy. A death event stops Update's work and runs a timed sequence that ends by
 * loading the menu scene.
 */
using MaskTransitions;
using MoreMountains.Feedbacks;
using System;
using System.Collections;
using System.Collections.Generic;
using TigerForge;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Start reassigns rb, input and PlayerInput from this GameObject, so inspector values for them
    /// are replaced.
    /// </summary>
    public Rigidbody2D rb;
    public PlayerInput PlayerInput;
    public PlayerInputController input;
    public Transform pointer;
    public Animator animator;
    public float moveSpeed = 15;
    public float dashSpeed = 20;
    public ParticleSystem dashParticle;
    public Transform sprite;
    public bool canControl = true;
    /// <summary>
    /// Gates only Move; shooting still works when this is false.
    /// </summary>
    public bool canMove = true;
    /// <summary>
    /// Start sets this to false, and SetGenerate copies it into GameManager.CanGenItem.
    /// </summary>
    public bool canGenerate = true;
    /// <summary>
    /// Update pushes this to GameManager.EnemyAct every frame, even while control is off.
    /// </summary>
    public bool canActEnemy = true;

    public GameObject bulletPrefab;
    public Transform shootPoint;
    public MMF_Player hitFeedback;
    public MMF_Player pickFeedBack;
    public MMF_Player deathFeedBack;
    public ParticleSystem deathParticle;

    [Header("攻击相关")]
    public float bulletCooldown = 0.3f;
    /// <summary>
    /// Seconds since the last shot or release. Shoot needs it at or above bulletCooldown before a
    /// press starts charging.
    /// </summary>
    private float _curBulletTimer = 0;
    public float shootSpeed = 8;
    public float simpleShootPower = 20;
    public float maxChargingAttackPower = 50;
    /// <summary>
    /// Holding shoot longer than this many seconds turns the press into a charged shot. Releasing
    /// at or below it gives a quick shot.
    /// </summary>
    public float chargeThreshold = 0.2f;
    /// <summary>
    /// Charge time after which the held bubble stops growing and the extra damage stops rising.
    /// </summary>
    public float maxCargingTime = 1.5f;
    /// <summary>
    /// Seconds the shoot button has been held since the cooldown elapsed; it is reset on every
    /// frame the button is up.
    /// </summary>
    private float _chargingTimer = 0;
    /// <summary>
    /// Marks that a press began charging, so the release branch runs only after such a press.
    /// </summary>
    private bool _isCharging = false;
    /// <summary>
    /// Growth per second added to the held bubble's initial scale. At the defaults this is about
    /// 0.26 per axis over the 1.3 s between threshold and max.
    /// </summary>
    public Vector3 deltaChargingScale = new Vector3(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Pooled bubble shown at the shoot point during a charge. On release it is launched or
    /// destroyed, and then the reference is cleared.
    /// </summary>
    private GameObject _holdingBullet;
    public MMF_Player attackFeedBack;
    public MMF_Particles chargingAttackFeedBackParticles;
    public MMF_Player chargingFeedBack;
    public MMF_Player chargingAttackFeedBackSound; 

    [Header("====")]
    public int maxHp = 10;
    /// <summary>
    /// Set to maxHp in Start and lowered by truncated damage. It is not clamped, so it can go below
    /// zero.
    /// </summary>
    private int curHp = 0;
    /// <summary>
    /// KM holds the devices that were current when the component was created; Xbox takes the
    /// current pad at each switch, so a pad connected later is used.
    /// </summary>
    public InputDevice[] KM = new InputDevice[] { Keyboard.current, Mouse.current };
    public InputDevice[] Xbox = new InputDevice[] { Gamepad.current };



    /// <summary>
    /// Both forward values are sprite z rotations in degrees. The target is kept in [360, 720), so
    /// the difference from the current value, which is in [0, 360), is never negative before the
    /// modulo.
    /// </summary>
    private float _curForward;
    private float _targetForward;
    /// <summary>
    /// Fraction of the remaining turn covered on each Move call. The step is per frame, so turning
    /// speed depends on frame rate.
    /// </summary>
    public float RotateSpeed = 0.3f;
    /// <summary>
    /// Set once by OnPlayerDeath and never cleared here. It makes repeat death events do nothing
    /// and stops Update.
    /// </summary>
    private bool _isDeath;

    /// <summary>
    /// Speech bubble whose first child carries the Text that SetDialo fills.
    /// </summary>
    public Transform dialo;
    private Coroutine _dialoCoroutine;
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        input = GetComponent<PlayerInputController>();
        curHp = maxHp;
        PlayerInput = GetComponent<PlayerInput>();
        // Automatic switching is off, so only the explicit SwitchCurrentControlScheme calls in
        // Update decide the scheme.
        PlayerInput.neverAutoSwitchControlSchemes = true;
        canGenerate = false;
        _chargingTimer = 0;
        _curBulletTimer = 0;
        _isCharging = false;
        // The listener group is started here and stopped in OnDestroy.
        _listeners.Add(EventDefines.Event_PlayerEnterGround, OnPlayerEnterGround);
        _listeners.Add(EventDefines.Event_PlayerDeath, OnPlayerDeath);
        _listeners.StartListening();
    }

    /// <summary>
    /// Releases all rigidbody constraints so the random impulse, up to 5 on each axis, can push the
    /// body any way. It then plays the death animation and hides the aim pointer.
    /// </summary>
    private void OnPlayerDeath()
    {
        if (_isDeath) return;
        

        _isDeath = true;
        rb.constraints = RigidbodyConstraints2D.None;
        animator.SetBool("isDeath", true);
        pointer.gameObject.SetActive(false);
        rb.AddForce(new Vector2(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f)), ForceMode2D.Impulse);
        StartCoroutine(DeathCoroutine(3));
    }

    /// <summary>
    /// Splits the delay into two thirds and one third. With 3, it waits 2 s, then plays the death
    /// particles, stops the dash trail and hides the sprite. After 1 s more it loads the Menu scene
    /// and destroys the GameManager object.
    /// </summary>
    private IEnumerator DeathCoroutine(float delay) {

        yield return new WaitForSeconds(2 * (delay / 3));
        deathParticle.Play();
        if (dashParticle.isPlaying) {
            dashParticle.Stop();
        }
        
        sprite.gameObject.SetActive(false);
        yield return new WaitForSeconds(1 * (delay / 3));
        TransitionManager.Instance.LoadLevel("Menu",0);
        Destroy(GameManager.Instance.gameObject);
    }
    /// <summary>
    /// Handler for the ground event that OnTriggerEnter2D raises; it freezes vertical motion.
    /// </summary>
    private void OnPlayerEnterGround()
    {
        rb.constraints = RigidbodyConstraints2D.FreezePositionY;
    }
    /// <summary>
    /// Restores control and movement, switches gravity off and freezes Y movement.
    /// </summary>
    private void OnLandPlayerEnterGround()
    {
        canControl = true;
        canMove = true;
        rb.gravityScale = 0;
        rb.constraints = RigidbodyConstraints2D.FreezePositionY;
    }
    private void OnDestroy()
    {
        _listeners.StopListening();
    }
    void Update()
    {
        if (_isDeath) return;
        SetAnimatorMove();
        ChooseGas();
        // The dash trail is shown or hidden by moving it to local y 0 or 1000, not by starting and
        // stopping the particle system.
        if (input.dash)
        {
            dashParticle.transform.localPosition = new Vector3(dashParticle.transform.localPosition.x, 0, dashParticle.transform.localPosition.z);
        }
        else
        {
            dashParticle.transform.localPosition = new Vector3(dashParticle.transform.localPosition.x, 1000, dashParticle.transform.localPosition.z);
        }

        //switch control scheme
        if (!GameManager.Instance.UseXbox && GameManager.Instance.IsGaming)
        { PlayerInput.SwitchCurrentControlScheme("Keyboard", KM); }
        else if (GameManager.Instance.UseXbox && GameManager.Instance.IsGaming)
        { Xbox[0] = Gamepad.current; PlayerInput.SwitchCurrentControlScheme("Xbox", Xbox); }

        // While gaming, Xbox locks the cursor and keyboard frees it. Outside gaming, the keyboard
        // scheme is forced back and the cursor freed, whatever UseXbox says.
        if (PlayerInput.currentControlScheme == "Xbox" && GameManager.Instance.IsGaming)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else if (PlayerInput.currentControlScheme == "Keyboard" && GameManager.Instance.IsGaming)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            PlayerInput.SwitchCurrentControlScheme("Keyboard", KM);
            Cursor.lockState = CursorLockMode.None;
        }

        // Enemy activity is pushed before the control check, so it applies even while the player
        // is frozen.
        GameManager.Instance.EnemyAct(canActEnemy);
        // Without control, velocity is zeroed and rumble paused each frame. Cooldown, movement,
        // shooting and depth text are all skipped.
        if (!canControl)
        {
            rb.velocity = Vector2.zero;
            if (Gamepad.current != null)
                Gamepad.current.PauseHaptics();
            return;
        }

        // The timer stops growing once past bulletCooldown, so it stays capped just above it.
        if (_curBulletTimer <= bulletCooldown)
        {
            _curBulletTimer += Time.deltaTime;
        }

        if (canMove)
        {
            Move();
        }

        Shoot();
        UpdateDepthText();
    }
    public void SetAnimatorMove() {
        // isDown is true when the sprite's up axis points below horizontal.
        animator.SetBool("isDown", sprite.up.y < 0f);

    }
    public void SetGenerate(bool flag)
    {
        // Also copies the flag into GameManager.CanGenItem.
        canGenerate = flag;
        GameManager.Instance.CanGenItem = canGenerate;
    }
    public void SetEnemyAct(bool flag)
    {
        canActEnemy = flag;
    }
    // 射击 选取瓦斯
    public void ChooseGas()
    { 
        // Reads the legacy Input Manager axis, not the Input System actions. Positive scroll
        // selects the next gas and negative the previous. Nothing happens when no PlayerGasInfo
        // exists.
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll == 0) return;
        if (scroll > 0)
        {
            var playerGas = FindObjectOfType<PlayerGasInfo>();
            if (playerGas != null)
                playerGas.ChooseNextGas();
        }
        else
        {
            var playerGas = FindObjectOfType<PlayerGasInfo>();
            if (playerGas != null)
                playerGas.ChooseLastGas();
        }
   
        Debug.Log(scroll);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Item contact only plays the pickup feedback. Ground contact emits the ground event,
        // which OnPlayerEnterGround answers through the listener added in Start.
        if (collision.tag.Equals("Item"))
        {
            pickFeedBack.PlayFeedbacks();
        }
        if (collision.tag.Equals("Ground"))
        {
            TigerForge.EventManager.EmitEvent(EventDefines.Event_PlayerEnterGround);
        
        }
    }

    /// <summary>
    /// Eases the sprite toward the move direction. It then drives the rigidbody along the sprite's
    /// current facing rather than straight along the input, so the body curves while turning.
    /// </summary>
    public void Move()
    {
        // Euler z is read back on each call, so any overshoot of _curForward outside 0..360 from
        // the last lerp is renormalized here.
        _curForward = (sprite.localEulerAngles.z + 360) % 360;

        if (input.move == Vector2.zero)
        {
            // With no input, atan2(1,0) is 90°; adding 270 gives 0 after the modulo, and adding
            // 360 gives 360. That is the rest heading of z = 0. The 270 offset maps a math angle
            // to a z rotation whose up axis points that way.
            _targetForward = (Mathf.Atan2(1f, 0f) * Mathf.Rad2Deg + 270f) % 360f + 360;
            //positive clockwise , navigate to correct forward
        }
        else
        {
            // For input to the right, atan2 gives 0°, so the target is 630, which is z = 270 with
            // the up axis pointing right.
            _targetForward = (Mathf.Atan2(input.move.y, input.move.x) * Mathf.Rad2Deg + 270) % 360 + 360;
            //positive clockwise , navigate to correct forward
        }

        float deltaForward = (_targetForward - _curForward) % 360;

        // Example: current 350, target 630. The delta is 280, not under 180, so the turn goes −80,
        // and one lerp at 0.3 reaches 326.
        if (deltaForward < 180)
        {
            _curForward = Mathf.Lerp(_curForward, _curForward + deltaForward, RotateSpeed);
        }
        else
        {
            _curForward = Mathf.Lerp(_curForward, _curForward - (360 - deltaForward), RotateSpeed);
        }

      
        sprite.localEulerAngles = new Vector3(0,0,_curForward);
        // Adding 90 converts the z rotation back to a math angle, so the travel direction is the
        // sprite's up vector.
        float rad = (_curForward + 90) * Mathf.Deg2Rad;
        Vector2 forwardVec = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        // Speed scales with input magnitude, so a partial stick tilt moves slower.
        Vector2 targetVelocity = input.move.magnitude * moveSpeed * forwardVec;

        if (input.dash)
        {
            targetVelocity = input.move.magnitude * dashSpeed * forwardVec;
        }
        // Velocity eases 20% of the way toward the target each frame instead of jumping.
        targetVelocity = Vector2.Lerp(rb.velocity, targetVelocity, 0.2f);
        rb.velocity = targetVelocity;

        //动画设置
        if (rb.velocity.magnitude > 0.1f)
        {
            // Above 0.1 speed, the sprite mirrors by horizontal direction: scale x is 1 when
            // moving left and −1 otherwise. Below that speed, the last facing stays.
            if (rb.velocity.x < 0)
            {
                sprite.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                sprite.localScale = new Vector3(-1, 1, 1);
            }
        }
    }

    public void UpdateDepthText()
    {
        // Reports the world y position to GameManager on each controlled frame.
        GameManager.Instance.SetDepthText(transform.position.y);
    }
    /// <summary>
    /// Keyboard: input.rotate is compared with the pointer's screen position, so the pointer aims
    /// at the mouse. Xbox: it aims along the stick. A zero direction keeps the last rotation, and
    /// the −90 offset makes the pointer's up axis face the aim.
    /// </summary>
    public void LookAt2D() //看向鼠标
    {
        // Any other scheme keeps this (1,1) default, turning the pointer toward up-right.
        Vector2 lookDirection = Vector2.one;
        if (PlayerInput.currentControlScheme == "Keyboard")
        {
            lookDirection = (input.rotate -
            (Vector2)Camera.main.WorldToScreenPoint(pointer.position))
            .normalized;
        }
        else if (PlayerInput.currentControlScheme == "Xbox")
        {
            lookDirection = input.rotate.normalized;
        }



        if (lookDirection.magnitude == 0)
            return;

        //计算角度
        float angle = Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg;
        //应用角度
        pointer.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle - 90));
    }

    /// <summary>
    /// Uses the same direction rules as LookAt2D, but a released stick falls back to the direction
    /// from the player to the pointer's first child. This way, shots follow the last aim.
    /// </summary>
    private Vector3 GetDirection()
    {
        Vector2 shootDirection = Vector2.one;
        if (PlayerInput.currentControlScheme == "Keyboard")
        {
            shootDirection = (input.rotate -
            (Vector2)Camera.main.WorldToScreenPoint(pointer.position))
            .normalized;
        }
        else if (PlayerInput.currentControlScheme == "Xbox")
        {
            shootDirection = (input.rotate).normalized;
            if (shootDirection.magnitude == 0)
            {
                shootDirection = ((Vector2)(pointer.GetChild(0).position - transform.position)).normalized;
            }

        }
        return shootDirection;
    }
    /// <summary>
    /// Runs each frame. While shoot is held after the cooldown, it accumulates charge and, past
    /// chargeThreshold, shows a growing bubble. On the first frame up, it fires a quick shot, fires
    /// a charged shot, or drops the charge, depending on hold time and gas count.
    /// </summary>
    public void Shoot() //按下rt射击，朝鼠标方向发射一个子弹
    {
        LookAt2D();

        //on shootbuttondown
        if (input.shoot)
        {
            // A hold that began inside the cooldown starts charging only once the timer reaches
            // bulletCooldown. A release before that does nothing, because _isCharging is still
            // false.
            if (_curBulletTimer >= bulletCooldown)
            {
                _isCharging = true;
                _chargingTimer += Time.deltaTime;
                if (_chargingTimer > chargeThreshold)
                {
                    // The charging feedback starts only on the frame the bubble is created.
                    if (!chargingFeedBack.IsPlaying && _holdingBullet == null)
                    { 
                        chargingFeedBack.PlayFeedbacks();
                    }
                    if (_holdingBullet == null)
                    {
                        // The held bubble comes from the pool, and on every later frame it is
                        // placed again at the shoot point along the current aim.
                        _holdingBullet = ObjectPool.Instance.GetObject(bulletPrefab);
                        _holdingBullet.GetComponent<BulletBubble>().Initialize(shootPoint.position, GetDirection());
                    }
                    else
                    {
                        _holdingBullet.GetComponent<BulletBubble>().SetPositionDirection(shootPoint.position, GetDirection());

                        // Past maxCargingTime, the bubble stops growing and the charging feedback
                        // stops, but the bubble still follows the aim.
                        if (_chargingTimer >= maxCargingTime)
                        {
                            if (chargingFeedBack.IsPlaying)
                            {
                                chargingFeedBack.StopFeedbacks();
                            }
                        }
                        else
                        {
                            _holdingBullet.GetComponent<BulletBubble>().AddScaleToInitScale(deltaChargingScale * Time.deltaTime);
                        }
                    }
                }
            }
        }
        //on shootbuttonup
        else
        {
            // This is true only on the first frame up after a charging press. The resets below run
            // on every frame the button is up.
            if (_isCharging)
            {
                PlayerGasInfo playerGasInfo = FindObjectOfType<PlayerGasInfo>();
                int curGasPart = playerGasInfo.GetGasNum();
                // A quick shot needs one gas unit. A fresh pooled bubble flies with the current
                // gas's speed, damage and colour, and one unit is spent.
                if (_chargingTimer <= chargeThreshold && curGasPart >= 1)
                {
                    GasType curGasType = playerGasInfo.curGasType;
                    attackFeedBack.PlayFeedbacks();
                    var curgas = GameManager.Instance.GasMap[curGasType];
                    var bullet = ObjectPool.Instance.GetObject(bulletPrefab);
                    bullet.GetComponent<BulletBubble>().Initialize(shootPoint.position, GetDirection());
                    bullet.GetComponent<BulletBubble>().StartFly(curgas.speed,curgas.damage);
                    bullet.GetComponent<BulletBubble>().SetColor(GameManager.Instance.GasMap[curGasType].Color);
                    playerGasInfo.RemoveGas();
                    _curBulletTimer = 0;
                }
                else if (curGasPart >= 3)
                {
                    // A charged release needs three gas units. The held bubble is launched with
                    // extra damage, and three units are spent.
                    var curGasType = playerGasInfo.curGasType;
                    chargingFeedBack.StopFeedbacks();
                    chargingAttackFeedBackSound.PlayFeedbacks();
                    var curgas = GameManager.Instance.GasMap[curGasType];
                    // With defaults, held 1.5 s: (1.5-0.2)/1.5*(50-20) = 26 extra damage; holding longer
                    // adds no more.
                    float extraDamage = ( Mathf.Clamp(_chargingTimer, 0, maxCargingTime) - chargeThreshold) / maxCargingTime * (maxChargingAttackPower - simpleShootPower);
                    _holdingBullet.GetComponent<BulletBubble>().StartFly(curgas.speed, curgas.damage + extraDamage);
                    _holdingBullet.GetComponent<BulletBubble>().SetColor(GameManager.Instance.GasMap[curGasType].Color);
                    playerGasInfo.RemoveGas();
                    playerGasInfo.RemoveGas();
                    playerGasInfo.RemoveGas();
                    _curBulletTimer = 0;
                }
                else{
                    // This covers a charge with fewer than three units or a quick tap with none.
                    // The held bubble, if any, is destroyed, and the cooldown restarts either way.
                    if (_holdingBullet)
                    {
                        Destroy(_holdingBullet);
                        _holdingBullet = null;
                    }
                    _curBulletTimer = 0;
                }
            }
                _chargingTimer = 0;
                _isCharging = false;
                // Clearing the reference after launch leaves the flying bubble alone, and the next
                // charge takes a new one.
                _holdingBullet = null;
        }

    }
    /// <summary>
    /// Ignored outside gaming. Damage is truncated toward zero, so 2.9 costs 2 HP and anything
    /// under 1 costs none, though the hit feedback still plays. At 0 HP or below, rumble is paused
    /// and GameManager's game state is set to false.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (!GameManager.Instance.IsGaming) return;

        hitFeedback.PlayFeedbacks();
        int iDamage = (int)damage;
        curHp -= iDamage;

        //set healthbar
        GameManager.Instance.hpbar.SetCurHp(curHp);
        //震动
        if (PlayerInput.currentControlScheme == "Xbox")
        {
            // Rumble plays only on the Xbox scheme, for 0.15 s.
            GamepadVibrate(0.5f, 1.5f, 0.15f);
        }



        if (curHp <= 0)
        {
            if (Gamepad.current != null)
                Gamepad.current.PauseHaptics();
            GameManager.Instance.SetGameState(false);
        }
    }

    //震动
    public void GamepadVibrate(float low, float high, float time)
    {
        StartCoroutine(IEGamepadVibrate(low, high, time));
    }
    /// <summary>
    /// Sets both motor speeds and keeps haptics resumed every frame until the duration has passed,
    /// then pauses them. The pad is checked again after the wait, since Gamepad.current is read
    /// anew.
    /// </summary>
    public IEnumerator IEGamepadVibrate(float low, float high, float time)
    {
        if (Gamepad.current == null)
            yield break;

        Gamepad.current.PauseHaptics();
        Gamepad.current.SetMotorSpeeds(low, high);

        Gamepad.current.ResumeHaptics();

        float endTime = Time.time + time;
        while (Time.time < endTime)
        {
            Gamepad.current.ResumeHaptics();

            yield return null;
        }
        if (Gamepad.current == null)
            yield break;

        Gamepad.current.PauseHaptics();
    }

    public void SetControl(bool flag)
    {
        canControl = flag;
    }

    public void SetDialo(string t)
    {
        // Only the previous hide timer is stopped; a running rumble or death sequence goes on.
        if (_dialoCoroutine != null) StopCoroutine(_dialoCoroutine);
        dialo.gameObject.SetActive(true);
        // The text goes to dialo's first child, and the bubble hides 1.5 s after the latest call.
        dialo.GetChild(0).GetComponent<Text>().text = t;
        _dialoCoroutine = StartCoroutine(SetDialoIE(1.5f));
    }

    public IEnumerator SetDialoIE(float timer)
    {
        yield return new WaitForSeconds(timer);
        dialo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Created with the component, so Start can add handlers before starting the group.
    /// </summary>
    private EventsGroup _listeners = new EventsGroup();
}
