using UnityEngine;

/// <summary>
/// Scales its object from its scale now to toScale in time seconds, count times (an active bomb
/// shrinking away when it fires).
/// </summary>
public class ScaleAction : MonoBehaviour
{
    private Vector3 fromScale;
    private Vector3 toScale;
    private float time;
    private int count;
    private float timer;

    public void SetScaleInfo(float time, float toScale, int count)
    {
        fromScale = transform.localScale;
        this.toScale = Vector3.one * toScale;
        this.time = Mathf.Max(time, 0.01f);
        this.count = count;
        timer = 0f;
    }

    void Update()
    {
        if (count <= 0)
        {
            return;
        }
        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / time);
        transform.localScale = Vector3.Lerp(fromScale, toScale, t);
        if (t >= 1f)
        {
            count--;
            timer = 0f;
            if (count > 0)
            {
                transform.localScale = fromScale;
            }
        }
    }
}
