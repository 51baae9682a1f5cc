/*
 * Shows a video through a RawImage and plays a Feedbacks sequence. Awake and Update copy the
 * VideoPlayer's texture into the image whenever one exists. InitAlpha sets opacity and rewinds the
 * video, and RawImage fades the image out over the given seconds.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class StarFieldCanvas : MonoBehaviour
{
    public MMF_Player starFieldFeedback;

    public RawImage rawImage;
    public VideoPlayer videoPlayer;
    public void Awake()
    {
        rawImage.texture = videoPlayer.texture;
    }
    public void Play()
    {

        starFieldFeedback.Initialization(false);
        starFieldFeedback.PlayFeedbacks();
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
    /// Alpha is remaining over total time. With 4 s, after 1 s it is 0.75.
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
