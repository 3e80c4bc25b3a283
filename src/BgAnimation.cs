using System.Collections;
using UnityEngine;

/// <summary>
/// Enter and exit animation of a panel background. enterAnimationType 1 slides the panel down from
/// one canvas height above its place and leaves downwards; every other type pops it in from zero
/// scale and shrinks it away. enterFinishCall runs when an enter (or a PostionYChange) ends,
/// finishCall when PalyEixtAnimation ends; both are read at that moment.
/// </summary>
public class BgAnimation : MonoBehaviour
{
    public AnimationFinish finishCall;
    public AnimationFinish enterFinishCall;
    public int enterAnimationType;
    public float delayTime;

    private bool exiting;
    private Vector3 targetScale = Vector3.one;

    void Start()
    {
        float fromY = 0f;
        if (enterAnimationType == 1)
        {
            Vector3 pos = transform.localPosition;
            fromY = pos.y + CanvasHeight();
            transform.localPosition = new Vector3(pos.x, fromY, pos.z);
        }
        else
        {
            // A panel may have scaled this object to fit the screen; the pop ends at that scale.
            if (transform.localScale != Vector3.zero)
            {
                targetScale = transform.localScale;
            }
            transform.localScale = Vector3.zero;
        }
        StartCoroutine(PlayEnterAnimation(fromY));
    }

    IEnumerator PlayEnterAnimation(float fromY)
    {
        // One frame later, so a delayTime set in the panel's own Start is used.
        yield return null;
        if (exiting)
        {
            yield break;
        }

        if (enterAnimationType == 1)
        {
            PostionYChange(fromY, fromY - CanvasHeight(), "easeOutBack", 0.5f, delayTime, "time");
        }
        else
        {
            if (transform.localScale != Vector3.zero)
            {
                targetScale = transform.localScale;
                transform.localScale = Vector3.zero;
            }
            iTween.ScaleTo(gameObject, iTween.Hash("scale", targetScale, "time", 0.4f, "delay", delayTime,
                "easeType", "easeOutBack", "oncomplete", "EnterAnimationFinish", "oncompletetarget", gameObject));
        }
    }

    float CanvasHeight()
    {
        return CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.height;
    }

    public void PalyEixtAnimation()
    {
        exiting = true;
        iTween.Stop(gameObject);
        if (enterAnimationType == 1)
        {
            float y = transform.localPosition.y;
            iTween.ValueTo(gameObject, iTween.Hash("from", y, "to", y - CanvasHeight(),
                "onupdatetarget", gameObject, "onupdate", "PostionYMove", "easeType", "easeInBack", "time", 0.4f,
                "oncomplete", "ExitAnimationFinish", "oncompletetarget", gameObject));
        }
        else
        {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", "easeInBack",
                "oncomplete", "ExitAnimationFinish", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Same shape as ItweenUI.PostionYChange, but the end calls enterFinishCall.
    /// </summary>
    public void PostionYChange(float from, float to, string easeType, float changeTime, float delay = 0, string timeOrSpeed = "time")
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "onupdatetarget", gameObject,
            "onupdate", "PostionYMove",
            "easeType", easeType,
            timeOrSpeed, changeTime,
            "delay", delay,
            "oncomplete", "EnterAnimationFinish",
            "oncompletetarget", gameObject
            ));
    }

    void PostionYMove(float t)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x, t, pos.z);
    }

    void EnterAnimationFinish()
    {
        if (enterFinishCall != null)
        {
            enterFinishCall();
        }
    }

    void ExitAnimationFinish()
    {
        if (finishCall != null)
        {
            finishCall();
        }
    }
}
