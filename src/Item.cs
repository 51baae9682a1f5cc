/*
 * A floating pickup that spells out its m_text as pooled letter objects along its own axis and
 * sizes its bullet collider to the text length. Start lays the letters out once, and Update
 * destroys the item after 15 seconds. OnCollision with the player returns the letters to the pool
 * and passes description to the player's dialogue.
 */
using UnityEngine;

/// <summary>
/// item 碰撞区域: 点位(-1,0)和点位(-6.5,0)为碰撞区域的两端；若预制体的径向朝向和四处标示不一致，可在这里调整
/// </summary>
public class Item : MonoBehaviour
{
    #region  Inspector
    [SerializeField,Header("道具文本")]
    private string m_text;              //道具文本
    [SerializeField, Header("道具文本的父物体")]
    private Transform m_billBoard;      //道具文本的父物体
    [SerializeField, Header("道具文本文字预制体")]
    private GameObject m_itemWordObj;   //道具文字预制体
    [SerializeField, Header("子弹碰撞体的父物体")]
    private Transform m_colliderAnchor; //子弹碰撞体的父物体
    [SerializeField, Header("文字间距离")]
    private float m_textOffset;
    [SerializeField, Header("子弹颜色")]
    private Color m_color;
    public string description;
    #endregion   Inspector
    void Start()
    {
        if (gameObject != null)
        {
            InitToTextBullet();
        }
    }

    void Update()
    {
        if(lifeTime > 0)
        {
            lifeTime -= Time.deltaTime;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// 生成文字气泡
    /// </summary>
    private void InitToTextBullet()
    {
        // The dot product tells whether the item points rightward in world space. If it does not,
        // the letters are placed in reverse order and each is turned 180 degrees, so the text
        // still reads left to right and right side up on screen.
        if(Vector3.Dot(Vector3.right, transform.right) > 0)
        {
            int i = -1;
            foreach(var word in m_text)
            {
                ++i;
                var childObj = ObjectPool.Instance.GetObject(m_itemWordObj);
                childObj.transform.SetParent(m_billBoard);
                childObj.transform.localEulerAngles = Vector3.zero;
                childObj.GetComponent<TextMesh>().text = word.ToString();
                childObj.transform.localPosition = new Vector3(i * m_textOffset, 0f, 0f);
                childObj.GetComponent<TextMesh>().color = m_color;
            }
            ++i;
            // After the loop, i holds the last index, so the extra increment turns it into the
            // letter count. For "ABC" with an offset of 0.5 this gives (3 + 1) * 0.5 = 2, the same
            // width the else branch computes; an empty text gives one offset.
            m_colliderAnchor.localScale = new Vector3((i + 1) * m_textOffset, 1, 1);
        }
        else
        {
            for(var i = m_text.Length - 1; i >= 0; --i)
            {
                var childObj = ObjectPool.Instance.GetObject(m_itemWordObj);
                childObj.transform.SetParent(m_billBoard);
                childObj.GetComponent<TextMesh>().text = m_text[i].ToString();
                childObj.transform.localPosition = new Vector3((m_text.Length - 1 - i) * m_textOffset, 0f, 0f);
                childObj.transform.localEulerAngles = new Vector3(0, 0, 180);
                childObj.GetComponent<TextMesh>().color = m_color;
            }
            m_colliderAnchor.localScale = new Vector3((m_text.Length + 1) * m_textOffset, 1, 1);
        }
        
    }

    /// <summary>
    /// Only Player-tagged colliders trigger the effect. Letters are detached and pooled from the
    /// last child down, because each SetParent(null) removes a child and would shift any indices
    /// still to visit.
    /// </summary>
    public virtual void OnCollision(Collider2D collision)
    {
        if (collision.tag.Equals("Player")){
            Debug.Log($"item效果触发！(同时清除文字:{m_billBoard.childCount})");
            for (int i = m_billBoard.childCount - 1; i >= 0; i--)
            {
                Transform child = m_billBoard.GetChild(i);
                child.SetParent(null);
                ObjectPool.Instance.PushObject(child.gameObject);
            }
            collision.GetComponent<PlayerController>().SetDialo(description);
        }
    }

    /// <summary>
    /// Counted down in Update; when it runs out, the whole item is destroyed whether it was picked
    /// up or not.
    /// </summary>
    private float lifeTime = 15f;
}
