/*
 * Shows the player's health as a vertical bar whose mask height scales with CurHp / MaxHp,
 * switching from the green bar to the red one below 30%. It also shows the kill count every frame.
 * Every health change goes through SetCurHpImg, which also emits Event_PlayerDeath.
 */
using TigerForge;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class PlayerHpInfo : MonoBehaviour
{
    public float MaxHp;
    public float CurHp;
    [SerializeField]
    private RectTransform _hpBg;
    [SerializeField]
    private RectTransform _hpMask;
    [SerializeField]
    private RectTransform _hp;

    public GameObject greenBar;
    public GameObject redBar;

    public TMP_Text text;
    private float _initHeight;

    // Start is called before the first frame update
    void Start()
    {
        InitHp();
    }

    // Update is called once per frame
    void Update()
    {
        text.text = Singleton<GameManager>.Instance.KillFishNum.ToString();
    }

    /// <summary>
    /// 初始化血量
    /// </summary>
    public void InitHp()
    {
        CurHp = MaxHp;

        // The full-bar height is fixed here at the starting MaxHp, so later raises to MaxHp change
        // the ratio, not the bar size. With MaxHp 100 and CurHp 25, the mask is 25 high and the
        // bar turns red, since 0.25 < 0.3.
        _initHeight = MaxHp;

        _hpBg.sizeDelta = new Vector2(_hpBg.sizeDelta.x, MaxHp);
        _hpMask.sizeDelta = new Vector2(_hpMask.sizeDelta.x, MaxHp);
        _hp.sizeDelta = new Vector2(_hp.sizeDelta.x, MaxHp);
    }
    /// <summary>
    /// 增加血量
    /// </summary>
    /// <param name="hp"></param>
    public void AddHp(float hp)
    {
        CurHp = Mathf.Clamp(CurHp + hp,0,MaxHp);
        SetCurHpImg(CurHp);
     
    }
    /// <summary>
    /// 减少血量
    /// </summary>
    public void SubHp(float hp)
    {
        CurHp = Mathf.Clamp(CurHp - hp, 0, MaxHp);
        SetCurHpImg(CurHp);
      
    }
    /// <summary>
    /// 增加最大血量
    /// </summary>
    /// <param name="hp"></param>
    public void AddMaxHp(float hp)
    {
        MaxHp += hp;
        // Unlike AddHp and SubHp, this method and SetCurHp do not clamp: with MaxHp 100 and CurHp
        // 40, AddMaxHp(50) gives 90 of 150.
        CurHp += hp;
        SetCurHpImg(CurHp);
    }
    /// <summary>
    /// 设置具体血量
    /// </summary>
    /// <param name="hp"></param>
    public void SetCurHp(float hp)
    {
        CurHp = hp;
        SetCurHpImg(CurHp);
    }

    /// <summary>
    /// 显示具体血量
    /// </summary>
    /// <param name="curHp"></param>
    private void SetCurHpImg(float curHp)
    {
        _hpMask.sizeDelta = new Vector2(_hpMask.sizeDelta.x, curHp / MaxHp * _initHeight);
        if (curHp / MaxHp < 0.3)
        {
            greenBar.SetActive(false);
            redBar.SetActive(true);
        }
        else
        {
            greenBar.SetActive(true);
            redBar.SetActive(false);
        }

        // The event fires on every call that leaves CurHp at zero or below, not just the first
        // one.
        if(CurHp <= 0)
        {
            Debug.Log("死亡事件");
            EventManager.EmitEvent(EventDefines.Event_PlayerDeath);
            
        }
    }
}
