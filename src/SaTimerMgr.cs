using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ticks every added SaTimer once per frame with the frame time. Added to "Global" by SaInit.
/// </summary>
public class SaTimerMgr : MonoBehaviour
{
    static SaTimerMgr sCurrent = null;

    public static SaTimerMgr Current
    {
        get { return sCurrent; }
    }

    List<SaTimer> timers = new List<SaTimer>();

    void Awake()
    {
        sCurrent = this;
    }

    void OnDestroy()
    {
        if (sCurrent == this)
        {
            sCurrent = null;
        }
        timers.Clear();
    }

    public void AddTimer(SaTimer timer)
    {
        if (!timers.Contains(timer))
        {
            timers.Add(timer);
        }
    }

    public void RemoveTimer(SaTimer timer)
    {
        timers.Remove(timer);
    }

    void Update()
    {
        // A timer may remove itself (Invalid) while it runs, so the frame works on a copy.
        SaTimer[] current = timers.ToArray();
        float dt = Time.deltaTime;
        for (int i = 0; i < current.Length; i++)
        {
            if (timers.Contains(current[i]))
            {
                current[i].Update(dt);
            }
        }
    }
}
