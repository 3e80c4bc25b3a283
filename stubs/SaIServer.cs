// Stand-in for the game server (SaIServer: login, user saves, level saves, leaderboards, ranks, referral rewards, mail, time): a local in-process server keeping its data in a JSON file under Application.persistentDataPath. No network; the other players it knows are the friends listed in that file.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// Every request answers through its event on a later frame with (result, error, postData), where
/// postData is the request body. The answers are computed from the saved data: the player's own
/// levels and profile, and the friends' levels on the friend board.
/// </summary>
public class SaIServer : SaLocalServer
{
    public delegate void OnResponse(JsonData result, string error, JsonData postData);

    public event OnResponse eventLogin;
    public event OnResponse eventUserSaveData;
    public event OnResponse eventLevelData;
    public event OnResponse eventSaveLevelData;
    public event OnResponse eventSaveLevelsData;
    public event OnResponse eventLevelLeaderboard;
    public event OnResponse eventChapterLeaderboard;
    public event OnResponse eventFridendLeaderboard;
    public event OnResponse eventUserRank;
    public event OnResponse eventReferral;
    public event OnResponse eventRemotePush;
    public event OnResponse eventRewardData;
    public event OnResponse eventGetRewards;
    public event OnResponse eventReadMail;
    public event OnResponse eventDeleteMail;
    public event OnResponse eventGetTime;

    private const string kFileName = "game_server.json";

    private static SaIServer sCurrent = null;

    public static SaIServer Current
    {
        get
        {
            if (sCurrent == null && !CRUnityMessenger.applicationIsQuitting)
            {
                sCurrent = new SaIServer();
            }
            return sCurrent;
        }
    }

    // { user: {...}, levels: { "<level>": {level, star, score, first_win} }, referrals: [inviter uids],
    //   rewards: [[id, [{id, num}]]], mails: [], friends: [{fb_id, name, picture, level}] }
    private SaIServer() : base(kFileName)
    {
        Section("user", JsonType.Object);
        Section("levels", JsonType.Object);
        Section("referrals", JsonType.Array);
        Section("rewards", JsonType.Array);
        Section("mails", JsonType.Array);
        Section("friends", JsonType.Array);
    }

    #region requests

    public void Login(string userId)
    {
        JsonData post = NewObject();
        post["fb_id"] = userId;
        store["user"]["fb_id"] = userId;
        Save();
        Answer(() => eventLogin, User(), null, post);
    }

    public void SaveUserData(JsonData data)
    {
        JsonData user = NewObject();
        foreach (string key in data.Keys)
        {
            user[key] = data[key];
        }
        if (store["user"].ContainsKey("fb_id") && !user.ContainsKey("fb_id"))
        {
            user["fb_id"] = store["user"]["fb_id"];
        }
        store["user"] = user;
        Save();
        Answer(() => eventUserSaveData, User(), null, data);
    }

    public void UpdateUserData(JsonData data)
    {
        foreach (string key in data.Keys)
        {
            store["user"][key] = data[key];
        }
        Save();
        Answer(() => eventUserSaveData, User(), null, data);
    }

    public void ReadLevelData(int level)
    {
        JsonData post = NewObject();
        post["level"] = level;
        JsonData levels = store["levels"];
        string key = level.ToString();
        JsonData result = levels.ContainsKey(key) ? levels[key] : null;
        Answer(() => eventLevelData, result, null, post);
    }

    public void SaveLevelData(int level, int star, int score, bool firstWin)
    {
        JsonData post = new SaGameLevel(level, star, score, firstWin).ToJsonData();
        KeepBest(post);
        Save();
        Answer(() => eventSaveLevelData, store["levels"][level.ToString()], null, post);
    }

    public void SaveLevelsData(JsonData levels)
    {
        JsonData post = NewObject();
        post["levels"] = levels;
        for (int i = 0; i < levels.Count; i++)
        {
            KeepBest(levels[i]);
        }
        Save();
        Answer(() => eventSaveLevelsData, NewObject(), null, post);
    }

    /// <summary>
    /// Scores of the level: the player's best, if the player has played it.
    /// </summary>
    public void LevelLeaderboard(int level)
    {
        JsonData post = NewObject();
        post["level"] = level;
        JsonData result = NewArray();
        string key = level.ToString();
        if (store["levels"].ContainsKey(key))
        {
            result.Add(Row("fb_id", JsonHelper.GetInt(store["levels"][key], "score")));
        }
        Answer(() => eventLevelLeaderboard, result, null, post);
    }

    /// <summary>
    /// Chapter board by total stars of the player's levels.
    /// </summary>
    public void ChapterLeaderboard(int chapterId)
    {
        JsonData post = NewObject();
        post["cid"] = chapterId;
        JsonData result = NewArray();
        result.Add(Row("uid", TotalStars()));
        Answer(() => eventChapterLeaderboard, result, null, post);
    }

    /// <summary>
    /// The player and the friends by level reached, highest first, for a logged-in player.
    /// </summary>
    public void FriendLeaderboard()
    {
        if (!SaFBData.Current.IsAuth())
        {
            Answer(() => eventFridendLeaderboard, null, "not logged in", NewObject());
            return;
        }
        int level = store["levels"].Count + 1;
        JsonData row = Row("fb_id", 0);
        row["level"] = level;
        List<JsonData> rows = new List<JsonData> { row };
        for (int i = 0; i < Friends().Count; i++)
        {
            rows.Add(Friends()[i]);
        }
        // Friends' rows are ranked by their place (SaRank.ParseRank); the player goes before friends on the same level.
        row["rank"] = rows.Count(r => JsonHelper.GetInt(r, "level") > level) + 1;
        JsonData result = NewArray();
        foreach (JsonData each in rows.OrderByDescending(r => JsonHelper.GetInt(r, "level")))
        {
            result.Add(each);
        }
        Answer(() => eventFridendLeaderboard, result, null, NewObject());
    }

    public void UserRanks(int level, int chapter)
    {
        JsonData post = NewObject();
        post["level"] = level;
        post["cid"] = chapter;
        JsonData result = NewObject();
        result["chapter"] = 1;
        result["friend"] = 1;
        Answer(() => eventUserRank, result, null, post);
    }

    /// <summary>
    /// Each inviter rewards the player once. A null uid is the reward for sharing.
    /// </summary>
    public void RewardReferral(string inviterUid)
    {
        JsonData post = NewObject();
        string key = "share";
        if (null != inviterUid)
        {
            post["inviter_uid"] = inviterUid;
            key = inviterUid;
        }
        JsonData referrals = store["referrals"];
        for (int i = 0; i < referrals.Count; i++)
        {
            if (key == (string)referrals[i])
            {
                Answer(() => eventReferral, null, "referral already rewarded", post);
                return;
            }
        }
        referrals.Add(key);
        Save();
        Answer(() => eventReferral, NewObject(), null, post);
    }

    /// <summary>
    /// Pushes go to the player's friends.
    /// </summary>
    public void RemotePush(JsonData data)
    {
        string target = JsonHelper.GetString(data, "target_fb_id");
        if (Array.IndexOf(FriendIds(), target) >= 0)
        {
            Answer(() => eventRemotePush, NewObject(), null, data);
            return;
        }
        Answer(() => eventRemotePush, null, "unknown user " + target, data);
    }

    public void QueryRewards()
    {
        Answer(() => eventRewardData, store["rewards"], null, NewObject());
    }

    public void GetRewards(int rewardId)
    {
        JsonData post = NewObject();
        post["id"] = rewardId;
        JsonData rewards = store["rewards"];
        JsonData left = NewArray();
        bool found = false;
        for (int i = 0; i < rewards.Count; i++)
        {
            if ((int)rewards[i][0] == rewardId)
            {
                found = true;
            }
            else
            {
                left.Add(rewards[i]);
            }
        }
        if (!found)
        {
            Answer(() => eventGetRewards, null, "no reward " + rewardId, post);
            return;
        }
        store["rewards"] = left;
        Save();
        Answer(() => eventGetRewards, NewObject(), null, post);
    }

    public void ReadMail()
    {
        Answer(() => eventReadMail, store["mails"], null, NewObject());
    }

    /// <summary>
    /// Mails are put in by other players (or the operator) as {id, type, system_type, from, attachment_type, attachment_num}.
    /// </summary>
    public void DeleteMail(string id)
    {
        JsonData post = NewObject();
        post["id"] = id;
        JsonData mails = store["mails"];
        JsonData left = NewArray();
        for (int i = 0; i < mails.Count; i++)
        {
            if (JsonHelper.GetString(mails[i], "id") != id)
            {
                left.Add(mails[i]);
            }
        }
        if (left.Count == mails.Count)
        {
            Answer(() => eventDeleteMail, null, "no mail " + id, post);
            return;
        }
        store["mails"] = left;
        Save();
        Answer(() => eventDeleteMail, NewObject(), null, post);
    }

    public void GetTime()
    {
        JsonData result = NewObject();
        result["time"] = (double)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Answer(() => eventGetTime, result, null, NewObject());
    }

    #endregion

    #region data

    /// <summary>
    /// The event is read when the answer is delivered, so handlers added right after the request
    /// are called.
    /// </summary>
    private void Answer(Func<OnResponse> channel, JsonData result, string error, JsonData post)
    {
        SaServerQueue.Post(delegate ()
        {
            OnResponse handler = channel();
            if (null != handler)
            {
                handler(result, error, post);
            }
        });
    }

    private void KeepBest(JsonData level)
    {
        SaGameLevel gl = SaGameLevel.Build(level);
        string key = gl.level.ToString();
        JsonData levels = store["levels"];
        if (levels.ContainsKey(key))
        {
            SaGameLevel old = SaGameLevel.Build(levels[key]);
            gl.star = Math.Max(gl.star, old.star);
            gl.score = Math.Max(gl.score, old.score);
            gl.firstWin = gl.firstWin || old.firstWin;
        }
        levels[key] = gl.ToJsonData();
    }

    private int TotalStars()
    {
        int total = 0;
        foreach (string key in store["levels"].Keys)
        {
            total += JsonHelper.GetInt(store["levels"][key], "star");
        }
        return total;
    }

    private JsonData User()
    {
        return store["user"];
    }

    /// <summary>
    /// The player's friends, who are the Facebook stand-in's friends too.
    /// </summary>
    public JsonData Friends()
    {
        return store["friends"];
    }

    public string[] FriendIds()
    {
        JsonData friends = Friends();
        string[] ids = new string[friends.Count];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = JsonHelper.GetString(friends[i], "fb_id");
        }
        return ids;
    }

    /// <summary>
    /// The player's leaderboard row, named by the saved profile.
    /// </summary>
    private JsonData Row(string uidKey, long score)
    {
        JsonData user = store["user"];
        JsonData row = NewObject();
        row["rank"] = 1;
        row[uidKey] = JsonHelper.GetString(user, uidKey);
        row["name"] = JsonHelper.GetString(user, "name");
        row["picture"] = JsonHelper.GetString(user, "picture");
        row["score"] = score;
        return row;
    }

    #endregion
}
