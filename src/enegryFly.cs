/*
 * Moves an object along a curve from a start point to an end point over 0.8 s, then calls over and
 * destroys itself. EnergyStartFly builds four points that Utils.CalculateBezierPoint uses with a
 * progress value t going from 0 to 1.
 */
using UnityEngine;
using DG;

public class enegryFly : MonoBehaviour
{
    public delegate void AniOver();
    public AniOver over;
    public Vector3 p0, p1, p2, p3;

	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void EnergyStartFly(Vector3 startPos, Vector3 endPos)
    {
        p0 = startPos;
        p3 = new Vector3(endPos.x, endPos.y, endPos.z);
        float differentX = p3.x - p0.x;
        float differentY = p3.y - p0.y;
        float zongy = differentY * 0.25f;
        // p0.x + differentX equals p3.x, so p1 sits 1.5 right of the end and 2 above the start;
        // start (0,0,0) and end (4,8,0) give p1 = (5.5,2,0).
        p1 = new Vector3(p0.x + differentX + 1.5f, p0.y + 2, 0);
        // p2 sits 2.5 right of the end and a quarter of the height change below it; the same
        // example gives (6.5,6,0). Both middle points have z = 0.
        p2 = new Vector3(p3.x + 2.5f, p3.y - zongy, 0);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f, "onupdate", "BezierMove", "onupdatetarget", gameObject,"oncomplete","FlyOver"));
    }
    void BezierMove(float t)
    {
        // Each tween update places the object at progress t along the curve.
        transform.position = Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }
    void FlyOver()
    {
        if (over != null)
        {
            over();
        }
        Destroy(gameObject);
    }
}
