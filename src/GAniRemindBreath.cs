using UnityEngine;

/// <summary>
/// Hint pulse: the piece swells and shrinks twice (0.3 s each way); the callback then restores
/// its scale.
/// </summary>
public class GAniRemindBreath : GIAnimate
{
    public GAniRemindBreath(GameObject gameObject)
    {
        this.gameObject = gameObject;
        this.time = 0.3f;
    }

    public override void execute(GameObject target, string callback)
    {
        // Scales are absolute, so the piece ends at Vector3.one whatever its scale was before.
        Vector3 big = Vector3.one * 1.15f;
        // There are four 0.3 s steps chained by delay: up until 0.3 s, down until 0.6 s, up until
        // 0.9 s, down until 1.2 s.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", big, "time", time, "easeType", "easeInOutSine", "loopType", "none"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", time, "easeType", "easeInOutSine", "loopType", "none"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", big, "time", time, "delay", time * 2, "easeType", "easeInOutSine", "loopType", "none"));
        // Only the last step reports, so callback reaches target once, after 1.2 s.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", time * 3, "easeType", "easeInOutSine", "loopType", "none",
            "oncomplete", callback, "oncompletetarget", target));
    }
}
