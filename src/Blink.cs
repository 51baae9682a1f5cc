using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blink : MonoBehaviour
{
    /// <summary>
    /// The material is cloned per renderer, so other users of the shared material do not blink.
    /// </summary>
    public  Renderer renderer;
    private Material material;
    private Color color;
    private Color originalColor;
    public AnimationCurve curve;
    public float duration;

    public void StartBlink()
    {
        // A blink still running is stopped and its original color put back, so the tint is not
        // saved as the original.
        StopAllCoroutines();
        if (material != null) material.color = originalColor;
        material = renderer.material;
        color = material.color;
        originalColor = color;
        StartCoroutine(BlinkIE(duration));
        
    }

    IEnumerator BlinkIE(float duration)
    {
        float timer = 0;
        // Red is held at 1 while green and blue follow the curve, which gives a red tint; the
        // original color is restored at the end.
        color.r = 1;
        while(timer < duration)
        {
            color.g = color.b = curve.Evaluate(timer / duration);
            material.color = color;
            timer += Time.deltaTime;
            yield return null;
        }
        material.color = originalColor;
    }
}
