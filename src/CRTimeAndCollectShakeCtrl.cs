/*
 * Pulses the object to 1.2 times its scale and back with two chained iTween tweens, each lasting
 * half of time. isShaking ignores calls until the second tween's oncomplete calls EndShake, so a
 * mid-pulse scale is not taken as the origin.
 */
using UnityEngine;

/// <summary>
/// Pulse of a task icon (on CRMrgGameTask.taskImages) when a collected piece arrives.
/// </summary>
public class CRTimeAndCollectShakeCtrl : MonoBehaviour
{
    public float time = 0.2f;
    private bool isShaking;

    public void Shake()
    {
        if (isShaking)
        {
            return;
        }
        isShaking = true;
        Vector3 origin = transform.localScale;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", origin * 1.2f, "time", time * 0.5f, "easeType", "linear", "loopType", "none"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", origin, "time", time * 0.5f, "delay", time * 0.5f, "easeType", "linear", "loopType", "none",
            "oncomplete", "EndShake", "oncompletetarget", gameObject));
    }

    void EndShake()
    {
        isShaking = false;
    }
}
