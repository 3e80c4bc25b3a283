/*
 * A Spine graphic whose Update can advance the animation by a caller-set step instead of frame
 * time; freeze still stops it entirely.
 */
using Spine.Unity;
using UnityEngine;

class SaSkeletonGraphic : SkeletonGraphic
{
    public bool manualControlTime = false;
    public float manualDeltaTime = 0f;

    public override void Update()
    {
        if (freeze)
        {
            return;
        }

        if (manualControlTime)
        {
            Update(manualDeltaTime);
        }
        else
        {
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
