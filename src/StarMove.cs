/*
 * Flies a star sprite along a cubic Bezier curve from p0 to p3. At the end it makes the sprite
 * transparent, stops both particle systems and reports gameItem to cellClicked. Start sets the
 * particle sorting orders, works out the two control points from p0 and schedules destruction
 * after 1.8 seconds. The 0.8-second flight begins only when StarMoveIt is called.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;

public class StarMove : MonoBehaviour
{

    public Vector3 p0;
    private Vector3 p1, p2;
    public Vector3 p3;

    public GameItemModel gameItem;//关卡物体数据

    public CellClicked cellClicked;

    public delegate void CellClicked(GameItemModel item);

    private void Start()
    {
        transform.Find("Particle2").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 110;
        transform.Find("Particle").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 100;
        // With p0 at (0, 0), the control points sit at (-450, -200) and (-500, -450), which bends
        // the path toward the lower left.
        p1 = new Vector3(p0.x - 450, p0.y - 200, 0);//小星星运动的两点控制点
        p2 = new Vector3(p0.x - 500, p0.y - 450, 0);//小星星运动的两点控制点
        Destroy(gameObject, 1.8f);
    }
    public void StarMoveIt()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f, "onupdate", "BezierMove", "onupdatetarget", gameObject, "oncomplete", "ParticleOpen"));
    }

    private void BezierMove(float t)
    {
        transform.localPosition = Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }


    /// <summary>
    /// 淡出和粒子消失
    /// </summary>
    private void ParticleOpen()
    {
        Color t = transform.GetComponent<Image>().color;
        transform.GetComponent<Image>().color = new Color(t.a, t.g, t.b, 0);
        transform.Find("Particle").GetComponent<ParticleSystem>().emissionRate = 0;
        transform.Find("Particle2").GetComponent<ParticleSystem>().emissionRate = 0;

        if (cellClicked != null)
        {
            cellClicked(gameItem);
        }
    }

}
