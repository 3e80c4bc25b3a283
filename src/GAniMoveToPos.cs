using UnityEngine;

/// <summary>
/// Moves a game object to a world position with the given iTween ease type.
/// </summary>
public class GAniMoveToPos : GIAnimate
{
    private Vector3 position;
    private string easeType;

    public GAniMoveToPos(Vector3 position, GameObject gameObject, float time, string easeType)
    {
        this.position = position;
        this.gameObject = gameObject;
        this.time = time;
        this.easeType = easeType;
    }

    public override void execute(GameObject target, string callback)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", time, "easeType", easeType, "loopType", "none",
            "oncomplete", callback, "oncompletetarget", target));
    }
}
