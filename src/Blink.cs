using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blink : MonoBehaviour
{
    /// <summary>
    /// The material is cloned per renderer, so other users of the shared material do not blink.
    /// </summary>
    public  Renderer renderer;
    private Material m;
    private Color c;
    private Color pc;
    public AnimationCurve curve;
    public float duration;

    public void StartBlink()
    {
        // A blink still running is stopped and its original color put back, so the tint is not
        // saved as the original.
        StopAllCoroutines();
        if (m != null) m.color = pc;
        m = renderer.material;
        c = m.color;
        pc = c;
        StartCoroutine(helper(duration));
        
    }

    IEnumerator helper(float duration)
    {
        float timer = 0;
        // Red is held at 1 while green and blue follow the curve, which gives a red tint; the
        // original color is restored at the end.
        c.r = 1;
        while(timer < duration)
        {
            c.g = c.b = curve.Evaluate(timer / duration);
            m.color = c;
            timer += Time.deltaTime;
            yield return null;
        }
        m.color = pc;
    }
}
