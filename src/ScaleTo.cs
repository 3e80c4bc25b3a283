using UnityEngine;

/// <summary>
/// Popup scale animation: grows the object from zero after startDelayTime when it starts, and
/// shrinks it to zero in playEndscaleAnimation. An end requested before Start skips the grow.
/// </summary>
public class ScaleTo : MonoBehaviour
{
    public AnimationFinish finishCall;
    public AnimationFinish enterFinishCall;
    public float startDelayTime;

    private bool ending;

    void Start()
    {
        if (ending)
        {
            return;
        }
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.4f, "delay", startDelayTime,
            "easeType", "easeOutBack", "oncomplete", "StartAnimationFinish", "oncompletetarget", gameObject));
    }

    public void playEndscaleAnimation(float delay)
    {
        ending = true;
        iTween.Stop(gameObject);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "delay", delay,
            "easeType", "easeInBack", "oncomplete", "EndAnimationFinish", "oncompletetarget", gameObject));
    }

    public void stopAnimation()
    {
        iTween.Stop(gameObject);
    }

    void StartAnimationFinish()
    {
        if (enterFinishCall != null)
        {
            enterFinishCall();
        }
    }

    void EndAnimationFinish()
    {
        if (finishCall != null)
        {
            finishCall();
        }
    }
}
