using System;
using UnityEngine;
using DG;

/// <summary>
/// Local notifications. Callers schedule with DDJni.SetNotification and note the fire time here
/// (SetAwakenPushTime); when the app is opened after a noted time, CheckRetain reports to analytics
/// that the notification brought the player back and forgets the time.
/// </summary>
public static class SaPush
{
    const string kInformed = "SaPush_Informed";
    const string kAwaken = "SaPush_Awaken_";

    /// <summary>
    /// Notification id of the daily bonus reminder.
    /// </summary>
    public const int kDailyBonusId = (int)DGSta.NoticeType.DailyReward;

    /// <summary>
    /// Notification id of "lives are full again" (SaGameData); no DGSta.NoticeType, so no retain report.
    /// </summary>
    public const int kLivesFullId = 100;

    static bool sIsOpen = false;

    /// <summary>
    /// The player was asked to allow notifications (set from the settings panel); saved.
    /// </summary>
    public static bool IsInformed
    {
        get { return PlayerPrefs.GetInt(kInformed, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(kInformed, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Notifications are allowed by the system, as last answered by native code to
    /// DDJni.QueryNotificationSetting.
    /// </summary>
    public static bool IsOpen
    {
        get { return sIsOpen; }
    }

    /// <summary>
    /// Handler for UnityMessenger.eventQueryNotificatonSetting.
    /// </summary>
    public static void OnQueryNotificationSetting(bool open)
    {
        sIsOpen = open;
    }

    public static void SetAwakenPushTime(int id, double time)
    {
        PlayerPrefs.SetString(kAwaken + id, time.ToString("R"));
        SaAppMgr.SavePrefs();
    }

    public static void CancelAwakenPush(int id)
    {
        PlayerPrefs.DeleteKey(kAwaken + id);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// now is Unix seconds. A noted time already passed means the notification has fired.
    /// </summary>
    public static void CheckRetain(int id, DGSta.NoticeType type, double now)
    {
        string key = kAwaken + id;
        if (!PlayerPrefs.HasKey(key))
        {
            return;
        }
        double time = 0;
        double.TryParse(PlayerPrefs.GetString(key), out time);
        if (time > 0 && time <= now)
        {
            DGSta.ClientPushAwoke(type, time, now);
            CancelAwakenPush(id);
        }
    }

    /// <summary>
    /// Schedules the daily bonus reminder one day from now (replacing an earlier one) when notifications
    /// are open or the player was informed. Both callers schedule it: opening the system push (on) and a
    /// claim (off), whose reminder is for the next day's bonus.
    /// </summary>
    public static void SetDailyBonusPush(bool on)
    {
        DDJni.CancelNotification(kDailyBonusId);
        CancelAwakenPush(kDailyBonusId);
        if (IsOpen || IsInformed)
        {
            int seconds = 24 * 3600;
            double now = Utils.ConvertToUnixTimestamp(DateTime.Now);
            SetAwakenPushTime(kDailyBonusId, now + seconds);
            DDJni.SetNotification(PushInfo.PushDailyBonus(), string.Empty, seconds, kDailyBonusId);
        }
    }
}
