/*
 * Wraps a native statistics bridge and keeps one piece of state of its own: a per-day tally of
 * dollar payments for up to seven recent days, saved to PlayerPrefs as a JSON array. Start must
 * run first. It stores the app id and optional A/B string, loads the saved tally, and calls
 * RecordDayPay(0) so today has a record before the native side starts. OnPay adds dollar amounts
 * to today's record, GetTotalPays sums the kept records, and the ABVersion helpers read
 * dot-separated fields of the string given to Start. Most other methods forward straight to
 * DGSta_Android.
 */
using LitJson;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using DG;

public class DGSta
{
    public enum GameConsume
    {
        Hp = 0,
        Coins = 1,
        Video = 2,
    }

    public enum IapType
    {
        Dollars = 0,
        Coins = 1,
    }

    public enum AdType
    {
        Banner = 0,
        Hbanner = 1,
        Interstitial = 2,
        Rewardedvideo = 3,
        Native = 4,
        Spread = 5,
    }

    public static class AdScenes { public const int RefreshCouponCenter = 35; }

    public enum ActivityOp
    {
        Enter = 1,
        Award = 2,
    }

    public enum NoticeType
    {
        DailyRetain = 1,
        Wakeup = 2,
        DailyReward = 3,
        FBHeartGive = 4,
        SatRetain = 5,
        FBCrossLevel = 6,
        NewVersion = 7,
        FBHeartReq = 8,
        DailyTaskOpen = 9,
        TermlyTaskOpen = 10,
        TermlyTaskGetBonus = 11,
        PetPrizes = 12,
        ClassicOpen = 13,
        Chest7Days = 14,
        DrawCard = 15,
        NORMAL_ACTIVITY = 16,
    }

    /// <summary>
    /// A value type, so an element read from sPay7Day is a copy. RecordDayPay writes it back after
    /// changing it.
    /// </summary>
    public struct PayRecord
    {
        public double time;
        public float value;

        public PayRecord(double time, float value)
        {
            this.time = time;
            this.value = value;
        }

        /// <summary>
        /// Reads the "time" and "value" keys, the same keys toJsonData writes, so saved records
        /// load back with the same fields.
        /// </summary>
        public PayRecord(JsonData data)
        {
            this.time = JsonHelper.GetDouble(data, "time");
            this.value = JsonHelper.GetFloat(data, "value");
        }

        public JsonData toJsonData()
        {
            JsonData data = new JsonData();
            data["time"] = this.time;
            data["value"] = this.value;
            return data;
        }
    }

    /// <summary>
    /// PlayerPrefs key under which Save7DayPay stores the tally and from which Read7DayPay loads
    /// it.
    /// </summary>
    private const string kPay7D = "DGSta_Pay7D";
    /// <summary>
    /// Holds at most seven records in insertion order. Records created by RecordDayPay are timed at
    /// local midnight. Index 0 is the oldest and is the one dropped when an eighth record is added.
    /// </summary>
    private static List<PayRecord> sPay7Day = new List<PayRecord>();

    private static string sAppId;
    private static string sAppVersion;
    private static string sABVersion;
    /// <summary>
    /// Filled only by the five-argument Start. After the one-argument Start it stays null, so the
    /// ABVersion helpers return false or null.
    /// </summary>
    private static string[] sABVersionParts;

    public static bool ShouldTrackIap()
    {
        // A country code equal to "CN" in any letter case turns IAP tracking off. Any other value,
        // including null, keeps it on, because string.Equals with a null argument returns false.
        string country = DDJni.GetCountryCode();
        if ("CN".Equals(country, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 七日内的总付费额度.
    /// </summary>
    public static float GetTotalPays()
    {
        // Sums every kept record, so the total covers the days held in sPay7Day rather than
        // strictly seven calendar days. For example, records worth 0, 4.99 and 9.99 give about
        // 14.98.
        float result = 0;
        for (int i = 0; i < sPay7Day.Count; ++i)
        {
            result += sPay7Day[i].value;
        }
        return result;
    }

    private static void Read7DayPay()
    {
        // GetString returns an empty string when the key is missing, and length <= 2 skips both
        // that case and an empty array "[]".
        string value = PlayerPrefs.GetString(kPay7D);
        if (value == null || value.Length <= 2)
        {
            return;
        }
        var data = JsonMapper.ToObject(value);
        // A saved value that is not a JSON array is ignored, leaving the list as it was.
        if (data == null || !data.IsArray)
        {
            return;
        }
        for (int i = 0; i < data.Count; ++i)
        {
            sPay7Day.Add(new PayRecord(data[i]));
        }
    }

    private static void Save7DayPay()
    {
        // An empty list writes nothing, so it never overwrites what is already saved.
        if (sPay7Day.Count == 0)
        {
            return;
        }
        var jsonData = new JsonData();
        for (int i = 0; i < sPay7Day.Count; ++i)
        {
            jsonData.Add(sPay7Day[i].toJsonData());
        }
        PlayerPrefs.SetString(kPay7D, jsonData.ToJson());
        // Save writes PlayerPrefs to disk right away, rather than waiting for the app to quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the index of the first record whose time lies less than one day, counted in seconds,
    /// from localstamp in either direction, or -1 if none does. A record at today's midnight with a
    /// call at 15:00 gives delta -54000, under 86400, so it matches. Yesterday's midnight gives
    /// -140400 and does not match.
    /// </summary>
    private static int GetDayPayIndex(double localstamp)
    {
        const int oneday = 24 * 3600;
        for (int i = 0; i < sPay7Day.Count; ++i)
        {
            var cur = sPay7Day[i];
            double delta = cur.time - localstamp;
            // delta is computed in double before the float cast, so the cast only sees a small
            // difference and keeps enough precision for this comparison.
            if (Mathf.Abs((float)delta) < oneday)
            {
                return i;
            }
        }
        return -1;
    }

    private static void RecordDayPay(float value)
    {
        // Current local time as a Unix timestamp, used only to find or start today's record.
        double localstamp = Utils.ConvertToUnixTimestamp(DateTime.Now);
        int index = GetDayPayIndex(localstamp);
        if (index != -1)
        {
            // An existing record changes only for a positive value, so the RecordDayPay(0) call
            // from Start leaves today's record and the saved data untouched.
            if (value > 0)
            {
                // Copy out, add, then store back. Because PayRecord is a struct, editing cur alone
                // would not change the list.
                var cur = sPay7Day[index];
                cur.value += value;
                sPay7Day[index] = cur;
                Save7DayPay();
            }
        }
        else
        {
            // No record lies within a day, so a new one is made for today's local midnight. It is
            // built from year, month and day so the time part is zero, and it takes the given
            // value, which may be 0.
            DateTime localtime = Utils.ConvertFromUnixTimestamp(localstamp);
            DateTime d = new DateTime(localtime.Year, localtime.Month, localtime.Day, 0, 0, 0);
            PayRecord record = new PayRecord();
            record.value = value;
            record.time = Utils.ConvertToUnixTimestamp(d);
            sPay7Day.Add(record);
            // Keeps at most seven records by dropping index 0, the earliest added. This counts
            // days on which Start or a dollar payment ran, not calendar days.
            if (sPay7Day.Count > 7)
            {
                sPay7Day.RemoveAt(0);
            }
            Save7DayPay();
        }
    }

    public static string GetAppId()
    {
        return sAppId;
    }

    public static string GetABVersion()
    {
        return sABVersion;
    }

    /// <summary>
    /// 是否为有广告
    /// </summary>
    public static bool ABVersionHasAd()
    {
        // Needs at least one field and is true only when field 0 is exactly "1". For example,
        // abtest "1.3.0" gives true here, "3" from ABVersionActivity and false from
        // ABVersionIsVideoAdModel.
        if (sABVersionParts == null || sABVersionParts.Length == 0)
        {
            return false;
        }

        return sABVersionParts[0].Equals("1");
    }

    /// <summary>
    /// 是否为视频广告模式.
    /// </summary>
    public static bool ABVersionIsVideoAdModel()
    {
        // Needs at least three fields and is true only when field 2 is exactly "1".
        if (sABVersionParts == null || sABVersionParts.Length < 3)
        {
            return false;
        }

        return sABVersionParts[2].Equals("1");
    }

    public static string ABVersionActivity()
    {
        // Returns field 1 as-is, or null when the A/B string has fewer than two fields.
        if (sABVersionParts == null || sABVersionParts.Length < 2)
        {
            return null;
        }

        return sABVersionParts[1];
    }

    public static bool IsStarted()
    {
        // True once either Start overload has stored a non-empty appId.
        return !String.IsNullOrEmpty(sAppId);
    }

    public static string GetStaAppVersion()
    {
        // Prefers the version passed to the five-argument Start and falls back to asking the
        // native side.
        if (!String.IsNullOrEmpty(sAppVersion))
        {
            return sAppVersion;
        }

        return DGSta_Android.GetStaAppVersion();
    }

    public static string GetPlatform()
    {
        return DGSta_Android.GetPlatform();
    }

    public static bool ShouldTrackAD()
    {
        return DGSta_Android.ShouldTrackAD();
    }

    public static void Start(string appId)
    {
        sAppId = appId;
        // Filter record.
        Read7DayPay();
        // Runs after Read7DayPay so today's saved record is found. With value 0, it only creates
        // today's record when none exists, which may push the oldest record out.
        RecordDayPay(0);

        DGSta_Android.Start(appId);
    }

    public static void Start(string appId, string deviceId, string abtest, string version, string extra = "")
    {
        sAppId = appId;
        sABVersion = abtest;
        sAppVersion = version;
        // Splitting on '.' gives the fields read by the ABVersion helpers. abtest must not be
        // null, because Split is called on it directly.
        sABVersionParts = sABVersion.Split('.');
        // Filter record.
        Read7DayPay();
        // Same order as the one-argument Start: load the tally, then make sure today has a record.
        RecordDayPay(0);

        DGSta_Android.Start(appId, deviceId, abtest, version, extra);
    }

    public static void OnAppDidEnterBackground()
    {
        DGSta_Android.OnAppDidEnterBackground();
    }

    public static void OnAppDidEnterForeground()
    {
        DGSta_Android.OnAppDidEnterForeground();
    }

    /// <summary>
    /// 游戏启动次数.
    /// </summary>
    public static int GetAppOpenTimes()
    {
        return DGSta_Android.GetAppOpenTimes();
    }

    /// <summary>
    /// 打开游戏总天数.
    /// </summary>
    public static int GetAppOpenDays()
    {
        return DGSta_Android.GetAppOpenDays();
    }

    public static string GetRemotePushToken()
    {
        return DGSta_Android.GetRemotePushToken();
    }

    public static void UploadRemotePushToken(string token)
    {
        DGSta_Android.UploadRemotePushToken(token);
    }

    public static string GetLaunchNotification()
    {
        return DGSta_Android.GetLaunchNotification();
    }

    /// <summary>
    /// 记录推送唤起情况
    /// </summary>
    /// <param name="type">推送类型</param>
    /// <param name="time">推送发送时间</param>
    /// <param name="awakeTime">唤起时间</param>
    public static void ClientPushAwoke(NoticeType type, double time, double awakeTime)
    {
        DGSta_Android.ClientPushAwoke(type, time, awakeTime);
    }

    /// <summary>
    /// 玩家付费
    /// </summary>
    public static void SetIsPay(bool isPay = true)
    {
        DGSta_Android.SetIsPay(isPay);
    }

    public static void OnPay(float value, int payId, int levelId = -1, IapType type = IapType.Dollars, string extra = "")
    {
        // Only dollar payments feed the seven-day tally. Coin purchases are still forwarded but
        // are not counted in GetTotalPays.
        if (type == IapType.Dollars)
        {
            RecordDayPay(value);
        }
        DGSta_Android.OnPay(value, payId, levelId, type, extra);
    }

    public static string GetToken(int adId, int levelId = -1)
    {
        return DGSta_Android.GetToken(adId, levelId);
    }

    public static void OnAdShow(string token)
    {
        DGSta_Android.OnAdShow(token);
    }

    public static void OnAdClick(string token)
    {
        DGSta_Android.OnAdClick(token);
    }

    public static void OnAdCompleted(string token)
    {
        DGSta_Android.OnAdCompleted(token);
    }

    /// <summary>
    /// 显示行间广告.
    /// </summary>
    public static bool OnShowBanner(string token, bool isHBanner = false)
    {
        return DGSta_Android.OnShowBanner(token, isHBanner);
    }

    /// <summary>
    /// 行间广告成功
    /// </summary>
    public static bool OnBannerLoaded(string token, bool isHBanner = false)
    {
        return DGSta_Android.OnBannerLoaded(token, isHBanner);
    }

    /// <summary>
    /// 销毁广告事件
    /// </summary>
    public static void OnHideBanner(bool isHBanner = false)
    {
        DGSta_Android.OnHideBanner(isHBanner);
    }

    /// <summary>
    /// 界面上提示信息
    /// </summary>
    public static void OnShowUI(int adId, bool iap, int levelId = -1)
    {
        DGSta_Android.OnShowUI(adId, iap, levelId);
    }

    public static void OnClickUI(int adId, bool iap, int levelId = -1)
    {
        DGSta_Android.OnClickUI(adId, iap, levelId);
    }

    /// <summary>
    /// This overload is keyed by an ad id, and the next by a token string. Both pass adType and
    /// shown straight through.
    /// </summary>
    public static void OnAdPresent(int adId, AdType adType, bool shown)
    {
        DGSta_Android.OnAdPresent(adId, adType, shown);
    }

    public static void OnAdPresent(string token, AdType adType, bool shown)
    {
        DGSta_Android.OnAdPresent(token, adType, shown);
    }

    /// <summary>
    /// 页面统计
    /// </summary>
    /// <param name="pageId">场景名字或标签</param>
    public static void OnPage(string pageId)
    {
        DGSta_Android.OnPage(pageId);
    }

    /// <summary>
    /// 道具消耗，礼包获取等
    /// </summary>
    public static void OnConsume(GameConsume type = GameConsume.Hp, float value = 1, int levelId = -1)
    {
        // The defaults describe one Hp unit with no level. A levelId of -1 is the default used
        // throughout this class.
        DGSta_Android.OnConsume(type, value, levelId);
    }

    /// <summary>
    /// 道具消耗
    /// </summary>
    public static void OnConsumeProp(int propId, int num = 1, int levelId = -1)
    {
        DGSta_Android.OnConsumeProp(propId, num, levelId);
    }

    /// <summary>
    /// 开始玩关卡
    /// </summary>
    public static void OnPlayLevel(int levelId, string extra)
    {
        DGSta_Android.OnPlayLevel(levelId, extra);
    }

    /// <summary>
    /// passed, moves and extra are forwarded unchanged. Nothing about the level is recorded
    /// locally.
    /// </summary>
    public static void OnLevelEnd(int levelId, bool passed, int moves, string extra)
    {
        DGSta_Android.OnLevelEnd(levelId, passed, moves, extra);
    }

    public static void OnQuitLevel(int levelId, string extra)
    {
        DGSta_Android.OnQuitLevel(levelId, extra);
    }

    public static void OnUserReviews(string text, int stars, int levelId)
    {
        DGSta_Android.OnUserReviews(text, stars, levelId);
    }

    /// <summary>
    /// 活动统计
    /// </summary>
    /// <param name="activityId">活动类型</param>
    /// <param name="op">活动操作</param>
    /// <param name="count">次数</param>
    /// <param name="day">天数</param>
    /// <param name="levelId">关卡Id</param>
    /// <param name="extra">额外参数</param>
    public static void OnActivity(int activityId, ActivityOp op, int count, int day, int levelId, string extra)
    {
        // All six values go to the native side in the same order as received, with no local
        // checks.
        DGSta_Android.OnActivity(activityId, op, count, day, levelId, extra);
    }

    public static void OnEvent(int eventId, int levelId, string extra)
    {
        DGSta_Android.OnEvent(eventId, levelId, extra);
    }

    public static void OnUserData(string json)
    {
        DGSta_Android.OnUserData(json);
    }

    public static void OnEventModelEnter(string model, string extra)
    {
        DGSta_Android.OnEventModelEnter(model, extra);
    }

    public static void OnEventModelLeave(string model, string extra)
    {
        DGSta_Android.OnEventModelLeave(model, extra);
    }

    public static void OnEventModelAward(string model, string extra)
    {
        DGSta_Android.OnEventModelAward(model, extra);
    }

    #region Facebook
    /// <summary>
    /// Fbs the login.
    /// </summary>
    /// <param name="levelId">Level identifier.</param>
    public static void OnFBLogin(int levelId)
    {
        // Like every method in this region, this forwards to DGSta_Android with no local state or
        // checks.
        DGSta_Android.OnFBLogin(levelId);
    }

    /// <summary>
    /// Fbs the logout.
    /// </summary>
    public static void OnFBLogout()
    {
        DGSta_Android.OnFBLogout();
    }

    /// <summary>
    /// Fbs the spread.
    /// </summary>
    /// <param name="appVersion">App version.</param>
    public static void OnFBSpread(string appVersion)
    {
        DGSta_Android.OnFBSpread(appVersion);
    }

    /// <summary>
    /// Fbs the send gives.
    /// </summary>
    /// <param name="num">Number.</param>
    /// <param name="levelId">Level identifier.</param>
    public static void OnFBSendGives(int num = 1, int levelId = -1)
    {
        DGSta_Android.OnFBSendGives(num, levelId);
    }

    /// <summary>
    /// Fbs the request hearts.
    /// </summary>
    /// <param name="num">Number.</param>
    /// <param name="levelId">Level identifier.</param>
    public static void OnFBRequestHearts(int num, int levelId = -1)
    {
        DGSta_Android.OnFBRequestHearts(num, levelId);
    }

    /// <summary>
    /// Fbs the accept hearts.
    /// </summary>
    /// <param name="num">Number.</param>
    /// <param name="levelId">Level identifier.</param>
    public static void OnFBAcceptHearts(int num, int levelId = -1)
    {
        DGSta_Android.OnFBAcceptHearts(num, levelId);
    }

    /// <summary>
    /// Fbs the messenger invites.
    /// </summary>
    /// <param name="sourceId">Source identifier.</param>
    /// <param name="completed">If set to <c>true</c> completed.</param>
    /// <param name="levelId">Level identifier.</param>
    public static void OnFBMessengerInvites(int sourceId, bool completed, int levelId = -1)
    {
        DGSta_Android.OnFBMessengerInvites(sourceId, completed, levelId);
    }

    /// <summary>
    /// Fbs the invites.
    /// </summary>
    public static void OnFBInvites()
    {
        DGSta_Android.OnFBInvites();
    }
    #endregion
}
