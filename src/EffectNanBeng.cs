/*
 * Bobs the object up and down while a flag shared by all instances is on. F turns the flag on and
 * G turns it off, from any instance. Each instance starts at a random point in the curve.
 */
using UnityEngine;

public class EffectNanBeng : MonoBehaviour
{
    public static bool isNanBeng;
    public AnimationCurve curve;
    public float timer;

    private void OnEnable()
    {
        timer = Random.Range(0f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F))
        {
            isNanBeng = true;
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            isNanBeng = false;
        }
        if (isNanBeng)
        {
            float x = transform.localPosition.x;
            float z = transform.localPosition.z;
            // The curve value is added to the current height, not to a fixed base, so each frame's
            // offset builds on the last.
            float y = transform.localPosition.y + curve.Evaluate(timer % 1) * 0.1f;
            transform.localPosition = new Vector3(x, y , z);
            timer += Time.deltaTime;
        }
    }
}
