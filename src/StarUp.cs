/*
 * A self-running star flight. Start puts both particle renderers on the "element" sorting layer at
 * order 140, works out control points above and to the right of p0, and starts a 0.8-second Bezier
 * tween to p3 straight away. It also destroys the object after 1.4 seconds. When the tween
 * completes, the image becomes transparent and particle emission stops.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;

public class StarUp : MonoBehaviour
{
    public Vector3 p0;
    private Vector3 p1, p2;
    public Vector3 p3;
    // Use this for initialization

    void Start()
    {
        transform.Find("Particle2").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "element";
        transform.Find("Particle").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "element";
        transform.Find("Particle2").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 140;
        transform.Find("Particle").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 140;
        // From p0 at (0, 0), the control points are (200, 250) and (350, 400).
        p1 = new Vector3(p0.x + 200, p0.y + 250, 0);
        p2 = new Vector3(p0.x + 350, p0.y + 400, 0);
        StarFlyUp();
        Destroy(gameObject, 1.4f);

    }
    private void StarFlyUp()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f, "onupdate", "BezierMove", "onupdatetarget", gameObject, "oncomplete", "ParticleOpen"));
    }

    private void BezierMove(float t)
    {
        transform.localPosition = Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    private void ParticleOpen()
    {
        Color t = transform.GetComponent<Image>().color;
        transform.GetComponent<Image>().color = new Color(t.a, t.g, t.b, 0);
        transform.Find("Particle").GetComponent<ParticleSystem>().emissionRate = 0;
        transform.Find("Particle2").GetComponent<ParticleSystem>().emissionRate = 0;
    }
}
