using UnityEngine;

/// <summary>
/// Crown that flies from a panel to the game's crown counter along a curve rising above both ends
/// (world positions); flyEndCall runs on arrival, read at that moment, then it is destroyed.
/// </summary>
public class CrowFlyToGame : MonoBehaviour
{
    public CrownFlyEndCallBack flyEndCall;

    private Vector3 p0, p1, p2, p3;

    public void CrownFlyAni(Vector3 startPos, Vector3 endPos)
    {
        float up = Vector3.Distance(startPos, endPos) * 0.3f;
        float top = Mathf.Max(startPos.y, endPos.y) + up;
        p0 = startPos;
        p1 = new Vector3(startPos.x, top, startPos.z);
        p2 = new Vector3(endPos.x, top, endPos.z);
        p3 = endPos;

        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f, "easeType", "easeInOutSine",
            "onupdate", "BezierMove", "onupdatetarget", gameObject,
            "oncomplete", "FlyOver", "oncompletetarget", gameObject));
    }

    void BezierMove(float t)
    {
        transform.position = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    void FlyOver()
    {
        if (flyEndCall != null)
        {
            flyEndCall();
        }
        Destroy(gameObject);
    }
}
