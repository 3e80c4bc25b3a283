using UnityEngine;

/// <summary>
/// Saved lives: the count under PlayerPrefs "keyHearts" (5 on a new install, as UIUserDatasMgr
/// reads it) and the time the next life comes under "keyHeartsTimeStamp". SaRecovery reads both
/// through GetTimes/GetNextTimeStamp and writes changes back through the two On* handlers.
/// </summary>
public class SaGameData
{
    public const string kHearts = "keyHearts";
    public const string kHeartsTimeStamp = "keyHeartsTimeStamp";

    static SaGameData sInstance = null;

    public static SaGameData ShareInstance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new SaGameData();
            }
            return sInstance;
        }
    }

    public int Hearts
    {
        get { return UIUserDatasMgr.GetHeart(); }
    }

    public int GetTimes()
    {
        return Hearts;
    }

    /// <summary>
    /// 0 when nothing is stored, which SaRecovery takes as "start from now".
    /// </summary>
    public double GetNextTimeStamp()
    {
        double stamp = 0;
        double.TryParse(PlayerPrefs.GetString(kHeartsTimeStamp, "0"), out stamp);
        return stamp;
    }

    public void OnTimesChanged(int to)
    {
        int from = Hearts;
        PlayerPrefs.SetInt(kHearts, to);
        PlayerPrefs.Save();
        // A life regained by the timer shows on the top bars like any other change.
        if (from != to && SaUIMgr.Current != null)
        {
            SaUIMgr.Current.RefreshUI(RefreshUIType.Hearts, to - from);
        }
        UpdateFullNotification();
    }

    public void OnNextTimeStampChanged(double to)
    {
        PlayerPrefs.SetString(kHeartsTimeStamp, to.ToString("R"));
        PlayerPrefs.Save();
        UpdateFullNotification();
    }

    /// <summary>
    /// The "lives full" notification follows the lives: set for the time the last one comes back, cancelled once full.
    /// </summary>
    void UpdateFullNotification()
    {
        SaRecovery recovery = SaRecovery.Current;
        if (recovery.IsFull())
        {
            DDJni.CancelNotification(SaPush.kLivesFullId);
        }
        else
        {
            recovery.SetFullNotification(PushInfo.PushRecover(), string.Empty, SaPush.kLivesFullId);
        }
    }
}
