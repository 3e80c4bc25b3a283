using UnityEngine;

/// <summary>
/// Sends its object to a point and back: after delay it goes there and returns roundCount times,
/// each round taking time seconds. roundCount counts down; at 0 the object is home again.
/// </summary>
public class Patrol : MonoBehaviour
{
    [HideInInspector]
    public int roundCount;
    private Vector3 homePos;
    private Vector3 targetPos;
    private float time;
    private float delay;
    private float timer;

    public void SetPatrolInfo(Vector3 pos, int roundCount, float time, float delay)
    {
        homePos = transform.position;
        targetPos = pos;
        this.roundCount = roundCount;
        this.time = time;
        this.delay = delay;
        timer = 0f;
    }

    void Update()
    {
        if (roundCount <= 0)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer < delay)
        {
            return;
        }
        float t = time > 0f ? (timer - delay) / time : 1f;
        if (t >= 1f)
        {
            transform.position = homePos;
            roundCount--;
            timer = delay;
            return;
        }
        // Out during the first half of the round, back during the second.
        float k = t < 0.5f ? t * 2f : (1f - t) * 2f;
        transform.position = Vector3.Lerp(homePos, targetPos, k);
    }
}
