using UnityEngine;

/// <summary>
/// Swells a piece to scale during the first half of time and brings it back to its own scale in
/// the second half (the lift of a swapped piece).
/// </summary>
public class GAniScaleTo : GIAnimate
{
    private Vector3 scale;

    public GAniScaleTo(Vector3 scale, GameObject gameObject, float time)
    {
        this.scale = scale;
        this.gameObject = gameObject;
        this.time = time;
    }

    public override void execute(GameObject target, string callback)
    {
        Vector3 origin = gameObject.transform.localScale;
        float half = time * 0.5f;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", half, "easeType", "linear", "loopType", "none"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", origin, "time", half, "delay", half, "easeType", "linear", "loopType", "none",
            "oncomplete", callback, "oncompletetarget", target));
    }
}
