using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon that flies along a curve from one point to another (world positions), scaling to scaleF on
/// the way, and is destroyed on arrival. iconindex 0 keeps the prefab's coin sprite; any other
/// value shows the sprite of that BrPropId.
/// </summary>
public class CoinFlyAniTopBar : MonoBehaviour
{
    public int iconindex;
    public float scaleF = 1f;

    private Vector3 p0, p1, p2, p3;

    public void SetCoinsFly(Vector3 from, Vector3 to)
    {
        if (iconindex != 0)
        {
            GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId((BrPropId)iconindex);
        }

        // The control points bend the path out sideways from the start and in from below the end.
        float d = Vector3.Distance(from, to) * 0.3f;
        p0 = from;
        p1 = new Vector3(from.x - d, from.y, from.z);
        p2 = new Vector3(to.x, to.y - d, to.z);
        p3 = to;

        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(scaleF, scaleF, scaleF), "time", 0.8f, "easeType", "linear"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f, "easeType", "easeInSine",
            "onupdate", "BezierMove", "onupdatetarget", gameObject, "oncomplete", "FlyOver", "oncompletetarget", gameObject));
    }

    void BezierMove(float t)
    {
        transform.position = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    void FlyOver()
    {
        Destroy(gameObject);
    }
}
