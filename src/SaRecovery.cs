/*
 * Regenerates a capped counter, times, by one unit every recorveySecs, up to maxTimes, using Unix
 * timestamps. The host must assign timesDelegate and nextTimeStampDelegate before Start, which
 * reads them once; nowTimeStampDelegate optionally replaces the clock. timeStamp marks when the
 * next unit arrives. Each second, Update calls UpdateTimes, which, once now reaches that point,
 * adds the elapsed units and moves timeStamp forward through the TimeStamp setter. Changes are
 * reported through eventTimesChanged and eventNextTimeStampChanged, and Current refers to the most
 * recently awakened instance.
 */
using System;
using UnityEngine;

public class SaRecovery : MonoBehaviour
{
    static SaRecovery current = null;
    public static SaRecovery Current { get { return current; } }

    public delegate void OnTimesChanged(int to);
    public event OnTimesChanged eventTimesChanged;

    public delegate void OnNextTimeStampChanged(double to);
    public event OnNextTimeStampChanged eventNextTimeStampChanged;

    public delegate int GetTimes();
    public GetTimes timesDelegate;

    public delegate double GetNextTimeStamp();
    public GetNextTimeStamp nextTimeStampDelegate;

    public delegate double GetNowTimeStamp();
    public GetNowTimeStamp nowTimeStampDelegate;

    public int maxTimes = 5;
    public int recorveySecs = 1800; //每隔30分钟(1800s)恢复一体力

    float duration = 0;

    bool bCountdown = false;

    int times = 0;
    public double TimeStamp
    {
        get
        {
            return timeStamp;
        }
        set
        {
            double now = GetNowUnixTimeStamp();
            
            // Clamps the value to at most one interval ahead: with now at 1000 and recorveySecs at
            // 1800, a value of 5000 becomes 2800.
            if (value > now + recorveySecs)
            {
                value = now + recorveySecs;
            }
                
            if (value != timeStamp)
            {
                timeStamp = value;

                // UpdateTimes may set the stamp again through MoveToNextTimeStamp; that nested
                // call finds the new stamp after now and does nothing more.
                UpdateTimes();

                if(eventNextTimeStampChanged != null)
                {
                    eventNextTimeStampChanged(timeStamp);
                }
            }
        }
    }
    double timeStamp = 0; //最近一次开始恢复的时间

    double GetNowUnixTimeStamp()
    {
        if (nowTimeStampDelegate != null)
            return nowTimeStampDelegate();

        return DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
    }

    void Awake()
    {
        current = this;
    }

    void Start () {
        times = timesDelegate();
        
        TimeStamp = nextTimeStampDelegate();
        // A stored value below 1 counts as unset, so recovery starts from the current time.
        if(TimeStamp < 1)
        {
            TimeStamp = GetNowUnixTimeStamp();
        }

        UpdateTimes();

        if (!IsFull())
        {
            StartCountDown();
        }
    }

    private void OnDestroy()
    {
        current = null;

        timesDelegate = null;
        nextTimeStampDelegate = null;
        nowTimeStampDelegate = null;

        eventTimesChanged = null;
        eventNextTimeStampChanged = null;
    }

    //根据当前恢复时间戳，恢复体力
    void UpdateTimes()
    {
        if (!IsFull())
        {
            double now = GetNowUnixTimeStamp();

            if (now >= timeStamp)
            {
                // Example: with recorveySecs 1800, stamp 1000 and now 5000, secs is 4000 and count
                // is 2, so times gains 3 (the units due at 1000, 2800 and 4600).
                float secs = (float)(now - timeStamp);
                int count = Mathf.FloorToInt(secs / recorveySecs);

                Times = times + 1 + count; //+1 == 距离下一次恢复时间超过1个间隔时间（recorveySecs），恢复一格体力

                MoveToNextTimeStamp(); //移动到下一个恢复时间点
            }
        }
    }

    void MoveToNextTimeStamp()
    {
        if (!IsFull())
        {
            double now = GetNowUnixTimeStamp();
            
            float secs = (float)(now - timeStamp);

            if (secs > 0 || Mathf.Approximately(secs, 0f))
            {
                int count = Mathf.FloorToInt(secs / recorveySecs);
                double target = timeStamp + (recorveySecs * count);

                // secs is recomputed from the same values, so this check always repeats the outer
                // one and the target advances one more interval: stamp 1000 and now 5000 give
                // target 1000 + 3600 + 1800 = 6400.
                secs = (float)(now - timeStamp);
                if (secs > 0 || Mathf.Approximately(secs, 0f))
                {
                    target += recorveySecs;
                }

                TimeStamp = target; //整倍数，移动到下一个时间点
            }
        }
    }

    void StartCountDown()
    {
        if (!bCountdown)
        {
            duration = 0f;

            bCountdown = true;

            MoveToNextTimeStamp();
        }
    }

    void StopCountDown()
    {
        if (bCountdown)
        {
            duration = 0f;

            bCountdown = false;
        }
    }

    void Update () {
        if(bCountdown)
        {
            duration += Time.deltaTime;
            if(duration >= 1f) //1s
            {
                // Subtracting 1 instead of resetting keeps the fractional remainder, so the checks
                // stay about one second apart.
                duration -= 1;

                UpdateTimes();
            }
        }
    }

    public bool IsFull()
    {
        return times >= maxTimes;
    }

    public int GetCountDown()
    {
        if (!IsFull())
        {
            double now = GetNowUnixTimeStamp();
            if(timeStamp > now)
            {
                // Returns the seconds until timeStamp, taken modulo one interval; for example,
                // 2500 s away with an interval of 1800 gives 700.
                int passSecs = (int)(timeStamp - now);

                int currentSeconds = passSecs % recorveySecs;
                return currentSeconds;
            }
        }

        return 0;
    }
    
    public int Times
    {
        get
        {
            return times;
        }
        set
        {
            if(value < 0)
            {
                value = 0;
            }
            else if(value > maxTimes)
            {
                value = maxTimes;
            }

            if (value != times)
            {
                if(times >= maxTimes)
                {
                    // This runs before times changes, so the UpdateTimes call inside the setter
                    // still sees the counter as full and adds nothing; StartCountDown then moves
                    // the stamp one interval past now.
                    TimeStamp = GetNowUnixTimeStamp(); //记录即将开始恢复的时间
                }
                times = value;

                if(eventTimesChanged != null)
                {
                    eventTimesChanged(times);
                }
            }

            if (times < maxTimes)
            {
                StartCountDown();
            }
            else
            {
                StopCountDown();
            }
        }
    }

    public void PlusOne()
    {
        Times = times + 1;
    }

    public void MinusOne()
    {
        Times = times - 1;
    }

    public void SetFull()
    {
        Times = maxTimes;
    }
    
    //恢复满的时间戳
    public double FullTimeStamp
    {
        get
        {
            if(!IsFull())
            {
                // The remaining maxTimes - times - 1 units follow the next one at fixed steps: a
                // stamp of 2800, times 2 of 5 and an interval of 1800 give 2800 + 3600 = 6400.
                return timeStamp + (maxTimes - times - 1) * recorveySecs;
            }

            return 0;
        }
        
    }

    public void SetFullNotification(string body, string title, int notificationId)
    {
        if (!IsFull())
        {
            double now = GetNowUnixTimeStamp();
            double full = FullTimeStamp;
            // Schedules only while the full time is still ahead; the delay is truncated to whole
            // seconds.
            if(full > now)
            {
                DDJni.SetNotification(body, title, (int)(full - now), notificationId);
            }
        }
    }
}
