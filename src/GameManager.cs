/*
 * Central game state that stays alive across scene loads. It holds the enemy and item spawn
 * limits, the gas lookup table, the music that follows depth, and the bubble burst effects. Awake
 * builds GasMap from the Gas list, and other scripts read it through
 * Singleton<GameManager>.Instance. Update spawns random items on a timer only while IsGaming and
 * CanGenItem are both true. SetDepthText maps the depth to one of four clips and changes the music
 * only when the band changes, while SetGameState and SetCurPlayer switch the session flags.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using MoreMountains.Feedbacks;
using TigerForge;
using UnityEngine.SceneManagement;
public class GameManager : Singleton<GameManager>
{
    public List<GameObject> enemyList;          // 敌人预制体列表
    public int CurEnemyCount;
    public List<GameObject> itemList;           // 道具预制体列表
    public List<Gas> Gas;
    /// <summary>
    /// Filled in Awake from Gas; if two entries share a GasType, the later one wins.
    /// </summary>
    public Dictionary<GasType, Gas> GasMap;
    /// <summary>
    /// Starts at -1, so the first SetDepthText call always starts a clip; after that it holds 0 to
    /// 3.
    /// </summary>
    public int curClipId;
    public AudioClip[] AudioClips;              // 游戏唯一音源

    // 深度层
    public float depth1;
    public float depth2;
    public float depth3;
    public float maxDis;
    public float generateFre;       //敌人生成速度
    public float curGenTimer;       //计时器(计算敌人生成)
    public Transform enemyPool;
    public int maxEnemyNum;         //敌人最大生成数量

    //道具生成设置
    public float itemGenFre;        //道具生成速度
    private float itemGenTimer;     //计时器(计算道具生成)

    // 是否使用Xbox 控制器
    public bool UseXbox = false;
    // 是否正在进行游戏
    public bool IsGaming = false;
    // 当前玩家
    public string curPlayer = null;
    // 能否生成道具
    public bool CanGenItem = false;

    // 显示观测深度的文本
    public TextMeshProUGUI meterDepthText;
    // 玩家血量血条
    public PlayerHpInfo hpbar;
    // 受击反馈
    public MMF_Player hitFeedBack;
    //杀死的数量
    public int KillFishNum = 0;

    private AudioSource AudioSource;


    //冒泡破裂的破口特效
    public GameObject bubbleBoomObj;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        Screen.SetResolution(1920, 1080, true);
        curGenTimer = generateFre;
        GasMap = new Dictionary<GasType, Gas>();
        foreach (var gas in Gas)
        {
            GasMap[gas.GasType] = gas;
        }
        KillFishNum = 0;
        curClipId = -1;
        AudioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        // The callback runs after a delay of one frame's deltaTime, so listeners set up in other
        // Start methods are in place when Event_GameReady is sent.
        DOVirtual.DelayedCall(Time.deltaTime, () =>
        {
            Debug.Log("所有 Start() 执行完毕后的下一帧，执行逻辑！");
            EventManager.EmitEvent(EventDefines.Event_GameReady);
            Debug.Log("Emit EventDefines.Event_GameReady");
        });
    }

    // 敌人射击速度倍率
    public float GetEnemyShootMul()
    {
        return 1f;
    }
    // 玩家移动速度倍率
    public float GetPlayerSpeedAdd()
    {
        return 0;
    }
    // 敌人数量倍率
    public int GetEnemyNumMul()
    {
        return 1;
    }

    protected void Update()
    {
        if (!IsGaming) return;
        //开始生成道具
        if (itemGenTimer < itemGenFre)
        {
            itemGenTimer += Time.deltaTime;
        }
        else
        {
            // While items are blocked the timer stays full, so an item appears on the first frame
            // CanGenItem turns true; after each spawn the timer restarts from zero.
            if (!CanGenItem) return;
            itemGenTimer = 0;
            GenerateItems();
        }

    }
    // 获取当前玩家
    public GameObject GetPlayer()
    {
        return GameObject.FindGameObjectWithTag("Player");
    }
    // 获取摄像机视野大小
    public Vector2 GetCameraSize()
    {
        // Both axes use the orthographic size, which is half the view height, so the area is
        // square: a size of 5 gives (5, 5) whatever the screen aspect.
        return  Camera.main.orthographicSize * Vector2.one;
    }

    /// <summary>
    /// 在指定位置生成敌人
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="pos"></param>
    public void GenerateEnemy(GameObject obj, Vector2 pos)
    {
        // The cap is checked before spawning, so with maxEnemyNum 10 and CurEnemyCount 10 nothing
        // is created; this method only ever raises the count.
        if (CurEnemyCount < maxEnemyNum)
        {
            CurEnemyCount++;
        }
        else
        {
            return;
        }
        var enemy = Instantiate(obj);
        enemy.transform.position = pos;
        
    }


    /// <summary>
    /// 生成随机Item
    /// </summary>
    public void GenerateItems()
    {
        if (itemList.Count == 0)
        {
            Debug.LogWarning("item list 为空");
            return;
        }
        var item = Instantiate(itemList[UnityEngine.Random.Range(0, itemList.Count)]);
        item.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
        // With an orthographic size of 5, the item lands within plus or minus 5 on x and y around
        // the camera, at 2 units further along z than the camera.
        var x = UnityEngine.Random.Range(-GetCameraSize().x, GetCameraSize().x);
        var y = UnityEngine.Random.Range(-GetCameraSize().y, GetCameraSize().y);
        item.transform.position = new Vector3(x, y,2) + Camera.main.transform.position;
    }

    public  void EnemyAct(bool flag)
    {
        for (int i = 0; i < enemyPool.childCount; i++)
        {
            enemyPool.GetChild(i).gameObject.SetActive(flag);
        }
    }
    /// <summary>
    /// 氧气含量更改
    /// </summary>
    public void UpdateGas(int num)
    {
    }

    /// <summary>
    /// 设置使用的控制器
    /// </summary>
    public void SetControlWay(bool flag)
    {
        UseXbox = flag;
    }

    /// <summary>
    /// 开始/暂停游戏
    /// </summary>
    public void SetGameState(bool flag)
    {
        IsGaming = flag;
        //清除子弹对象池中所有子弹
        ObjectPool.Instance.ClearObject();
        if (!IsGaming)
        {
            //游戏暂停则清空场上所有敌人
            var objs = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (var obj in objs)
            {
                Destroy(obj);
            }
        }
    }

    /// <summary>
    /// 设置当前玩家
    /// </summary>
    public void SetCurPlayer(string s)
    {
        curPlayer = s;
        CanGenItem = false;

        EffectNanBeng.isNanBeng = false;
    }

    /// <summary>
    /// 设置显示深度
    /// </summary>
    public void SetDepthText(float depth)
    {
        // A depth that exactly equals depth1, depth2 or depth3 belongs to the deeper band.
        if (depth > depth1)
        {
            // With depth1 10, depth2 5 and depth3 2, a depth of 12 is band 0, 7 is band 1, 3 is
            // band 2, and 1 is band 3. PlayAudio is called only when the band differs from
            // curClipId, so staying within a band does not restart the music.
            if (curClipId != 0)
            {
                curClipId = 0;
                PlayAudio(curClipId);
            }
            
        }
        else if (depth <= depth1 && depth > depth2)
        {
           
            if (curClipId != 1)
            {
                curClipId = 1;
                PlayAudio(curClipId);
            }
        }
        else if (depth <= depth2 && depth > depth3)
        {

            if (curClipId != 2)
            {
                curClipId = 2;
                PlayAudio(curClipId);
            }
        }
        else
        {

            if (curClipId != 3)
            {
                curClipId = 3;
                PlayAudio(curClipId);
            }
        }

        // F1 keeps one decimal place, so 7.26 shows as 7.3.
        this.meterDepthText.text = depth.ToString("F1");
    }

    // 播放指定序号的音乐
    public void PlayAudio(int index)
    {
        StartCoroutine(PlayAudioIE(index));
       

    }

    IEnumerator PlayAudioIE(int index)
    {
        // A local copy of the volume is counted down by 0.05 per wait, so a volume of 1 gives 20
        // waits of one frame's deltaTime before the clip changes.
        float targetVolume = AudioSource.volume;

        while (targetVolume > 0)
        {
            targetVolume -= 0.05f;
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // The old clip's position is read before the swap and written after Play, so the new clip
        // continues from the same time offset instead of from its start.
        var curTime = AudioSource.time;
        AudioSource.clip = AudioClips[index];
        AudioSource.Play();
        AudioSource.time = curTime;

    }
    //冒泡破裂的声音反馈和特效
    public void PlayBubbleBoom(Vector3 pos)
    {
        var obj = ObjectPool.Instance.GetObject(bubbleBoomObj);
        obj.transform.position = pos;
        obj.GetComponent<Animator>().Play("BubbleBoom");
        // The pooled burst object is handed back to ObjectPool one second later.
        StartCoroutine(PushObjectByTimeIE(obj, 1));
    }

    public IEnumerator PushObjectByTimeIE(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        ObjectPool.Instance.PushObject(obj);
    }

}
