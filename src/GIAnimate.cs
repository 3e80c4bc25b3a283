using UnityEngine;

/// <summary>
/// A board animation of one game object. execute starts it; when it ends the method named
/// callback is sent to target (CRMgrGame queues animations and runs them in LateUpdate with
/// "OnAnimateDone"; elements run theirs at once with their own callbacks).
/// </summary>
public abstract class GIAnimate
{
    protected GameObject gameObject;
    protected float time;

    public abstract void execute(GameObject target, string callback);
}
