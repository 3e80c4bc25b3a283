using UnityEngine;

/// <summary>
/// Flies its object along an arc to a target position (GUtils.RunSlerp), then removes itself.
/// </summary>
public class CRSlerpCtrl : MonoBehaviour
{
    private Vector3 startPos;
    private Vector3 endPos;
    private Vector3 center;
    private float moveTime;
    private float timer;
    private bool isMove;

    public void InitSlerp(Vector3 target, float time, bool highArc)
    {
        startPos = transform.position;
        endPos = target;
        moveTime = Mathf.Max(time, 0.01f);
        timer = 0f;
        // The arc bends around a centre below the midpoint; a high arc uses a closer centre.
        center = (startPos + endPos) * 0.5f - new Vector3(0f, highArc ? 0.5f : 2f, 0f);
        isMove = true;
    }

    void Update()
    {
        if (!isMove)
        {
            return;
        }
        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / moveTime);
        Vector3 pos = Vector3.Slerp(startPos - center, endPos - center, t) + center;
        transform.position = pos;
        if (t >= 1f)
        {
            isMove = false;
            transform.position = endPos;
            Destroy(this);
        }
    }
}
