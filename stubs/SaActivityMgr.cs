// Stand-in for the activity and ranking server client (SaActivityMgr: star, element and classic leaderboards, activity info, sale offers): a local in-process server keeping its data in a JSON file under Application.persistentDataPath. No network; every leaderboard holds the local player alone.
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Activities are entered with a duration in hours, so their end times follow the current time.
/// Requests answer through their events on a later frame. Star scores are the stars the player won
/// on levels from the one the tournament was entered at on; element scores are the uploaded collections.
/// </summary>
public class SaActivityMgr : SaLocalServer
{
    public delegate void OnEnterActivity(bool succeed, string activityId, SaActivityInfo info);
    public delegate void OnActivityLeaderboard(SaRank[] ranks, string activityId);
    public delegate void OnActivityInfo(Dictionary<string, SaActivityInfo> info);
    public delegate void OnUploadActivityData(bool succeed, string activityId);
    public delegate void OnClassicLeaderboard(SaRank[] ranks, SaClassicModel model, SaRankPeriod period);

    public event OnEnterActivity eventEnterActivity;
    public event OnActivityLeaderboard eventStarLeaderBoard;
    public event OnActivityLeaderboard eventElementLeaderboard;
    public event OnActivityInfo eventActivityInfo;
    public event OnUploadActivityData eventUploadActivityData;
    public event ResultCall eventUploadClassicData;
    public event ResultCall eventEnterClassic;
    public event ResultCall eventOnSale;
    public event OnClassicLeaderboard eventClassicLeaderboard;

    private const string kFileName = "activity_server.json";
    private const string kStar = "star";
    private const string kStar2 = "201";

    private static SaActivityMgr instance = null;

    public static SaActivityMgr Instance
    {
        get
        {
            if (instance == null && !CRUnityMessenger.applicationIsQuitting)
            {
                instance = new SaActivityMgr();
            }
            return instance;
        }
    }

    // { activities: { "<id>": {end, score} },
    //   classic: { signed: "<yyyyMMdd>", "<model>_<period>": {key: "<period start>", best} } }
    private Dictionary<string, SaActivityInfo> info = new Dictionary<string, SaActivityInfo>();
    private SaOnSale onSale;

    private SaActivityMgr() : base(kFileName)
    {
        Section("activities", JsonType.Object);
        Section("classic", JsonType.Object);
    }

    public Dictionary<string, SaActivityInfo> Info
    {
        get { return info; }
    }

    public SaOnSale OnSale
    {
        get { return onSale; }
    }

    /// <summary>
    /// An activity not known yet reads as rank 0 with no end time.
    /// </summary>
    public SaActivityInfo GetInfo(string activityId)
    {
        SaActivityInfo result;
        if (!info.TryGetValue(activityId, out result))
        {
            result = new SaActivityInfo();
        }
        return result;
    }

    #region activities

    /// <summary>
    /// Refreshes the info of every running activity; level is the star tournament's level.
    /// </summary>
    public void QueryInfo(int level)
    {
        long now = Now();
        foreach (string id in store["activities"].Keys)
        {
            JsonData activity = store["activities"][id];
            long end = (long)(double)activity["end"];
            if (end > now)
            {
                info[id] = MakeInfo(end);
            }
        }
        SaServerQueue.Post(delegate ()
        {
            if (null != eventActivityInfo)
            {
                eventActivityInfo(info);
            }
        });
    }

    public void EnterStarActivity(int level, int startDelay = 0)
    {
        Enter(kStar, SaGameConfig.GetStarsLeaderboardDuration(), startDelay);
    }

    public void EnterStarActivity2(int level)
    {
        EnterStarActivity2(level, SaGameConfig.GetStarsLeaderboardDuration(), 0);
    }

    public void EnterStarActivity2(int level, int durationHours, int startDelay)
    {
        Enter(kStar2, durationHours, startDelay);
    }

    public void EnterCollectsActivity(string activityId, int durationHours, int startDelay = 0)
    {
        Enter(activityId, durationHours, startDelay);
    }

    /// <summary>
    /// Uploads the total collected so far; only an entered activity takes it.
    /// </summary>
    public void UploadCollects(string activityId, int total)
    {
        JsonData activities = store["activities"];
        bool succeed = activities.ContainsKey(activityId);
        if (succeed)
        {
            activities[activityId]["score"] = total;
            Save();
        }
        SaServerQueue.Post(delegate ()
        {
            if (null != eventUploadActivityData)
            {
                eventUploadActivityData(succeed, activityId);
            }
        });
    }

    /// <summary>
    /// timeout is the request time limit in seconds; a local answer never runs into it.
    /// </summary>
    public void StarLeaderboard(int level, int timeout = 0)
    {
        AnswerLeaderboard(true, kStar, StarsFrom(level));
    }

    /// <summary>
    /// Counts from the level the tournament was entered at, whatever level is passed (the game passes its opening level).
    /// </summary>
    public void StarLeaderboard2(int level, int timeout = 0)
    {
        AnswerLeaderboard(true, kStar2, StarsFrom(UITaskStarsRanking.Current.GetAcceptedLevel()));
    }

    public void ElementLeaderboard(string activityId, int timeout = 0)
    {
        JsonData activities = store["activities"];
        long score = activities.ContainsKey(activityId) ? JsonHelper.GetInt(activities[activityId], "score") : 0;
        AnswerLeaderboard(false, activityId, score);
    }

    #endregion

    #region caches

    public SaRank[] GetStarLeaderboardCache()
    {
        return SaCache.Instance.GetCacheRanks(CachePath(kStar));
    }

    public void SetStarLeaderboardCache(SaRank[] ranks)
    {
        SaCache.Instance.SetCacheRanks(CachePath(kStar), ranks);
    }

    public SaRank[] GetStarLeaderboard2Cache()
    {
        return SaCache.Instance.GetCacheRanks(CachePath(kStar2));
    }

    public void SetStarLeaderboard2Cache(SaRank[] ranks)
    {
        SaCache.Instance.SetCacheRanks(CachePath(kStar2), ranks);
    }

    public SaRank[] GetElementLeaderboardCache(string activityId)
    {
        return SaCache.Instance.GetCacheRanks(CachePath(activityId));
    }

    public void SetElementLeaderboardCache(string activityId, SaRank[] ranks)
    {
        SaCache.Instance.SetCacheRanks(CachePath(activityId), ranks);
    }

    public SaRank[] GetClassicLeaderboardCache(SaClassicModel model, SaRankPeriod period)
    {
        return SaCache.Instance.GetCacheRanks(CachePath("classic/" + (int)model + "/" + (int)period));
    }

    public void SetClassicLeaderboardCache(SaClassicModel model, SaRankPeriod period, SaRank[] ranks)
    {
        SaCache.Instance.SetCacheRanks(CachePath("classic/" + (int)model + "/" + (int)period), ranks);
    }

    /// <summary>
    /// After a level the player's row in the cached star board takes the new star count at once.
    /// </summary>
    public void UpdateCachedStarLeaderboard()
    {
        UpdateCachedStars(GetStarLeaderboardCache(), UITaskStarsRanking.Current.GetAcceptedLevel());
    }

    public void UpdateCachedStarLeaderboard2()
    {
        UpdateCachedStars(GetStarLeaderboard2Cache(), UITaskStarsRanking.Current.GetAcceptedLevel());
    }

    #endregion

    #region classic

    public bool GetClassicIsSigned()
    {
        return Today() == JsonHelper.GetString(store["classic"], "signed");
    }

    /// <summary>
    /// Signs up for today's classic leaderboards.
    /// </summary>
    public void EnterClassic(int count)
    {
        store["classic"]["signed"] = Today();
        Save();
        SaServerQueue.Post(delegate ()
        {
            if (null != eventEnterClassic)
            {
                eventEnterClassic(true);
            }
        });
    }

    /// <summary>
    /// The player's best game score in the current day, week or month.
    /// </summary>
    public void ClassicLeaderboard(SaClassicModel model, SaRankPeriod period)
    {
        JsonData best = ClassicBest(model, period);
        long score = (long)(double)best["best"];
        SaRank[] ranks = new SaRank[] { PlayerRank(score) };
        SaServerQueue.Post(delegate ()
        {
            if (null != eventClassicLeaderboard)
            {
                eventClassicLeaderboard(ranks, model, period);
            }
        });
    }

    /// <summary>
    /// A game's score is the sum of its score array; each period keeps its best game.
    /// </summary>
    public void SaveClassicData(SaClassicModel model, uint[] scores)
    {
        double score = 0;
        for (int i = 0; i < scores.Length; i++)
        {
            score += scores[i];
        }
        foreach (SaRankPeriod period in new SaRankPeriod[] { SaRankPeriod.Day, SaRankPeriod.Week, SaRankPeriod.Month })
        {
            JsonData best = ClassicBest(model, period);
            if (score > (double)best["best"])
            {
                best["best"] = score;
            }
        }
        Save();
        SaServerQueue.Post(delegate ()
        {
            if (null != eventUploadClassicData)
            {
                eventUploadClassicData(true);
            }
        });
    }

    /// <summary>
    /// {key, best} of the model's period; a new period starts again from 0.
    /// </summary>
    private JsonData ClassicBest(SaClassicModel model, SaRankPeriod period)
    {
        DateTime now = DateTime.Now;
        string key;
        if (period == SaRankPeriod.Day)
            key = now.ToString("yyyyMMdd");
        else if (period == SaRankPeriod.Week)
            key = now.AddDays(-(((int)now.DayOfWeek + 6) % 7)).ToString("yyyyMMdd");
        else
            key = now.ToString("yyyyMM");
        string name = (int)model + "_" + (int)period;
        JsonData classic = store["classic"];
        if (!classic.ContainsKey(name) || JsonHelper.GetString(classic[name], "key") != key)
        {
            JsonData best = NewObject();
            best["key"] = key;
            best["best"] = 0.0;
            classic[name] = best;
        }
        return classic[name];
    }

    #endregion

    #region sale

    /// <summary>
    /// The offer is the configured starter offer, as this server holds no offer list of its own.
    /// </summary>
    public void RefreshOnSale()
    {
        List<int> items;
        List<int> nums;
        SaGameConfig.GetIAPNewContents(out items, out nums);
        bool succeed = null != items && null != nums;
        if (succeed)
        {
            SaOnSale sale = new SaOnSale();
            sale.off = SaGameConfig.GetIAPNewOffSale();
            sale.priceIndex = SaGameConfig.GetIAPNewPrice();
            sale.props = new BrProp[Math.Min(items.Count, nums.Count)];
            for (int i = 0; i < sale.props.Length; i++)
            {
                sale.props[i] = new BrProp((BrPropId)items[i], nums[i]);
            }
            onSale = sale;
        }
        SaServerQueue.Post(delegate ()
        {
            if (null != eventOnSale)
            {
                eventOnSale(succeed);
            }
        });
    }

    /// <summary>
    /// The last bought offer is kept with the player's account.
    /// </summary>
    public void SetLastBuyGift(int off, int price)
    {
        SaFBData.Current.SetLastBuyGift(off, price);
    }

    #endregion

    #region data

    private void Enter(string activityId, int durationHours, int startDelay)
    {
        long end = Now() + startDelay + (long)durationHours * 3600;
        JsonData activity = NewObject();
        activity["end"] = (double)end;
        activity["score"] = 0;
        store["activities"][activityId] = activity;
        Save();
        SaActivityInfo entered = MakeInfo(end);
        info[activityId] = entered;
        SaServerQueue.Post(delegate ()
        {
            if (null != eventEnterActivity)
            {
                eventEnterActivity(true, activityId, entered);
            }
        });
    }

    private void AnswerLeaderboard(bool star, string activityId, long score)
    {
        SaRank[] ranks = new SaRank[] { PlayerRank(score) };
        SaServerQueue.Post(delegate ()
        {
            OnActivityLeaderboard handler = star ? eventStarLeaderBoard : eventElementLeaderboard;
            if (null != handler)
            {
                handler(ranks, activityId);
            }
        });
    }

    private void UpdateCachedStars(SaRank[] ranks, int level)
    {
        if (null == ranks)
        {
            return;
        }
        string uid = SaFBData.Current.Account.UserId;
        for (int i = 0; i < ranks.Length; i++)
        {
            if (uid == ranks[i].uid)
            {
                ranks[i].score = StarsFrom(level);
            }
        }
    }

    /// <summary>
    /// Stars won on the levels from level up to the highest one reached.
    /// </summary>
    private static long StarsFrom(int level)
    {
        long stars = 0;
        int maxLevel = SaFBData.Current.Account.MaxLevel;
        for (int i = Math.Max(level, 1); i < maxLevel; i++)
        {
            SaGameLevel gl = SaFBData.Current.GetLevelData(i);
            if (null != gl)
            {
                stars += gl.star;
            }
        }
        return stars;
    }

    private static SaRank PlayerRank(long score)
    {
        SaAccountFB account = SaFBData.Current.Account;
        SaRank rank = new SaRank();
        rank.rank = 1;
        rank.uid = account.UserId;
        rank.name = account.name;
        rank.picture = account.picture;
        rank.score = score;
        return rank;
    }

    private static SaActivityInfo MakeInfo(long end)
    {
        SaActivityInfo result = new SaActivityInfo();
        result.rank = 1;
        result.endTime = end;
        return result;
    }

    private static string CachePath(string activityId)
    {
        return "/activity/leaderboard/" + activityId;
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static string Today()
    {
        return DateTime.Now.ToString("yyyyMMdd");
    }

    #endregion
}
