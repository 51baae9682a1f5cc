/*
 * Scrolls two stacked background sprites upward for an endless scroll. Once a sprite has left the
 * camera's view, it moves below the other one. Start measures both sprites and the orthographic
 * view height. It then lines the first sprite's bottom up with the view's bottom and places the
 * second sprite just below the view. Scrolling runs until Event_GameStart arrives or Stop is
 * called, and Roll turns it back on.
 */
using UnityEngine;

/// <summary>
/// 循环背景图片滚动
/// </summary>
public class LoopBackground : MonoBehaviour
{
    /// <summary>
    /// 背景图片1
    /// </summary>
    public Transform background1;
    /// <summary>
    /// 背景图片2
    /// </summary>
    public Transform background2;
    /// <summary>
    /// 滚动速度
    /// </summary>
    public float scrollSpeed = 10f;

    bool playing = true;

    private float cameraHeight;     // 相机的视野高度
    private float backgroundHeight1; // 背景图片1的高度
    private float backgroundHeight2; // 背景图片2的高度

    void Start()
    {
        playing = true;
        backgroundHeight1 = background1.GetComponent<SpriteRenderer>().bounds.size.y;
        backgroundHeight2 = background2.GetComponent<SpriteRenderer>().bounds.size.y;
        // 获取相机的视野高度
        cameraHeight = Camera.main.orthographicSize * 2f;
        // 初始化背景图片的位置
        background1.position = transform.position + Vector3.up * (backgroundHeight1 - cameraHeight) / 2f;
        // With an orthographic size of 5, the view is 10 units tall. A 20-unit second sprite is
        // then centred 15 units below this object, so its top sits at the view's bottom.
        background2.position = transform.position + Vector3.down * (backgroundHeight2 + cameraHeight) / 2f;
        // A sprite shorter than the view would leave a gap. This only logs an error, and scrolling
        // still goes on.
        if (backgroundHeight1 < cameraHeight)
        {
            Debug.LogError("背景图片1的高度必须大于相机的视野高度");
        }
        if (backgroundHeight2 < cameraHeight)
        {
            Debug.LogError("背景图片2的高度必须大于相机的视野高度");
        }
        // The game-start event stops the scroll.
        TigerForge.EventManager.StartListening(EventDefines.Event_GameStart, OnGameStart, "");
    }

    void OnGameStart()
    {
        playing = false;
    }

    void Update()
    {
        if (playing)
        {
            // 向上移动背景图片
            background1.position += Vector3.up * scrollSpeed * Time.deltaTime;
            background2.position += Vector3.up * scrollSpeed * Time.deltaTime;

            // 如果背景图片1完全离开相机视野，则将其重新放置在背景图片2的下方
            if (background1.position.y - transform.position.y >= (backgroundHeight1 + cameraHeight) / 2f)
            {
                // A sprite has left the top of the view when its centre is half its height plus
                // half the view above this object. A 20-unit sprite with a 10-unit view leaves at
                // 15. Its centre is then set half of each height below the other sprite, so the
                // two stay touching.
                background1.position = new Vector3(transform.position.x, background2.position.y - (backgroundHeight2 + backgroundHeight1) / 2f, transform.position.z);
                Debug.Log("移动场景1");
            }
            // 如果背景图片2完全离开相机视野，则将其重新放置在背景图片1的下方
            if (background2.position.y - transform.position.y >= (backgroundHeight2 + cameraHeight) / 2f)
            {
                background2.position = new Vector3(transform.position.x, background1.position.y - (backgroundHeight2 + backgroundHeight1) / 2f, transform.position.z);
                Debug.Log("移动场景2");
            }
        }
    }
    public void Stop()
    {
        playing = false;
    }

    public void Roll()
    {
        playing = true;
    }
}
