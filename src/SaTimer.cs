/*
 * Accumulates the time passed to Update and calls timeoutDelegate once the interval is reached,
 * then subtracts the interval if repeated or removes itself through SaTimerMgr.Current if not.
 */
using UnityEngine;

public class SaTimer {
    public float interval = 0;
    public bool repeated = true;
    public delegate void OnTimeOut(SaTimer timer);
    
    public OnTimeOut timeoutDelegate = null;

    private float duration = 0;

    public SaTimer(float interval, OnTimeOut timeout, bool repeated = true)
    {
        this.interval = interval;
        this.repeated = repeated;
        this.timeoutDelegate = timeout;
    }

    public void Invalid()
    {
        this.timeoutDelegate = null;

        SaTimerMgr.Current.RemoveTimer(this);
    }

    public void Update(float dt)
    {
        duration += dt;
        if (duration >= interval)
        {
            if (timeoutDelegate != null)
            {
                timeoutDelegate(this);
            }

            if (repeated)
            {
                // Subtracting keeps the overshoot: an interval of 1 with 1.3 accumulated leaves
                // 0.3, but at most one timeout fires per Update.
                duration -= interval;
            }
            else
            {
                Invalid();
            }
        }
    }
}
