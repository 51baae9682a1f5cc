/*
 * Shows a video through a RawImage and runs a Feedbacks sequence alongside it. Awake and Update
 * copy the VideoPlayer's texture into the image whenever one exists. InitAlpha sets the image's
 * opacity and rewinds the video, and RawImage fades the image out over the given seconds.
 * DestroyEnemies removes every active object tagged Enemy.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class GenshinCanvas : MonoBehaviour
{
    public MMF_Player genshiFeedback;

    public RawImage rawImage;
    public VideoPlayer videoPlayer;
    public void Awake()
    {
        rawImage.texture = videoPlayer.texture;
    }
    public void Play()
    {

        genshiFeedback.Initialization(false);
        genshiFeedback.PlayFeedbacks();
    }

    public void DestroyEnemies()
    {
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach(var enemy in enemies)
        {
            Destroy(enemy);
        }
    }
    public void InitAlpha(float alpha)
    {
        rawImage.color = new Vector4(rawImage.color.r, rawImage.color.g, rawImage.color.b, alpha);
        videoPlayer.time = 0;
    }

    public void RawImage(float timer)
    {
        StartCoroutine(RawImageIE(timer));
    }
    /// <summary>
    /// Alpha is remaining time over total time. With 2 s, after 0.5 s the alpha is 0.75.
    /// </summary>
    public IEnumerator RawImageIE(float timer)
    {
        float allTime = timer;
        while (timer >= 0)
        {
            yield return null;
            timer -= Time.deltaTime;
            rawImage.color = new Vector4(
                rawImage.color.r,
                rawImage.color.g, rawImage.color.b, timer / allTime);
        }
    }
    private void Update()
    {
        if (videoPlayer.texture == null)
        {
            return;
        }
        rawImage.texture = videoPlayer.texture;
    }

}
