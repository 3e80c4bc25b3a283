using UnityEngine;

/// <summary>
/// Crown that flies along a cubic Bezier p0..p3 in its parent's local space; flyEndCall runs on
/// arrival, then the crown is destroyed.
/// </summary>
public class CrownFly : MonoBehaviour
{
    public CrownFlyEndCallBack flyEndCall;

    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    public void CrownFlyAni()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f,
            "onupdate", "BezierMove", "onupdatetarget", gameObject,
            "oncomplete", "FlyOver", "oncompletetarget", gameObject));
    }

    void BezierMove(float t)
    {
        transform.localPosition = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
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
