using UnityEngine;

/// <summary>
/// Wobbles its object around z: count swings in time seconds, then it stands upright again and
/// the component removes itself.
/// </summary>
public class ShakeElem : MonoBehaviour
{
    private const float ANGLE = 12f;
    private int count;
    private float time;
    private float timer;

    public void SetShakeInfo(int count, float time)
    {
        this.count = Mathf.Max(count, 1);
        this.time = Mathf.Max(time, 0.01f);
        timer = 0f;
    }

    void Update()
    {
        if (time <= 0f)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= time)
        {
            transform.localEulerAngles = Vector3.zero;
            Destroy(this);
            return;
        }
        float angle = Mathf.Sin(timer / time * count * Mathf.PI * 2f) * ANGLE;
        transform.localEulerAngles = new Vector3(0f, 0f, angle);
    }
}
