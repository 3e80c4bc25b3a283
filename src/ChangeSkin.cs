using UnityEngine;
using Spine.Unity;

/// <summary>
/// Map balloon that carries a pet item: change shows the item's skin on the balloon spine, and
/// BoomMove flies it along the Bezier p0..p3 (parent-local), then calls overCall and removes it.
/// </summary>
public class ChangeSkin : MonoBehaviour
{
    public AnimationFinish overCall;

    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    public void change(string skinName)
    {
        SkeletonGraphic spine = GetComponent<SkeletonGraphic>();
        spine.Skeleton.SetSkin(skinName);
        spine.Skeleton.SetToSetupPose();
    }

    public void BoomMove()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "easeType", "easeInOutSine",
            "onupdate", "BezierMove", "onupdatetarget", gameObject,
            "oncomplete", "MoveOver", "oncompletetarget", gameObject));
    }

    void BezierMove(float t)
    {
        transform.localPosition = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    void MoveOver()
    {
        if (overCall != null)
        {
            overCall();
        }
        Destroy(gameObject);
    }
}
