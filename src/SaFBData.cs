/*
 * Keeps the player's social account, progress and ranks on one scene object, reached through
 * Current. It stores them locally in PlayerPrefs and pushes them to the game server in the
 * background. A sync coroutine waits a back-off delay, then uploads the user data (in full the
 * first time, then only changed keys) and batches of dirty level records; a failed reply raises
 * the delay and schedules another pass. Platform and server calls work by subscribing a handler
 * just before the request, and most one-shot handlers remove themselves on reply. Results reach
 * the UI through the public events, and level, leaderboard and rank replies also update the cached
 * previous and current rankings.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class SaFBData : MonoBehaviour
{
    public delegate void OnBoolResult(bool succeed);
	public delegate void OnFBLogoutAccount();
	public delegate void OnFBFriendsUpdate(SaAccount account);
	public delegate void OnFBGameRequest(string[] users);
	public delegate void OnJsonResult(JsonData result);
    public delegate void OnLeaderBoardResult(SaRank[] ranks);
    /// <summary>
    /// Listeners receive the parsed ranks plus the chapter id echoed back from the request's post
    /// data.
    /// </summary>
    public delegate void OnChapterLeaderBoard(SaRank[] ranks, int chapterId);
    /// <summary>
    /// Raised with the ranking before and after a change; the user-ranks fetch also raises it
    /// unchanged and on error.
    /// </summary>
    public delegate void OnUserRanks(SaRanking pre, SaRanking now);

    public event OnBoolResult eventRemotePush;
	public event OnFBLogoutAccount eventLogoutAccount;
	public event OnBoolResult eventLoginAccount;
	public event OnFBFriendsUpdate eventFriendsUpdate;
	public event OnBoolResult eventShare;
	public event OnBoolResult eventAppInvite;
	public event OnFBGameRequest eventGameRequest;
	public event OnJsonResult eventGraphRequest;


	public event OnJsonResult eventLevelData;
    public event OnBoolResult eventLevelDataUpdate;
    public event OnLeaderBoardResult eventLevelLeaderBoard;
    public event OnLeaderBoardResult eventFriendLeaderBoard;
    public event OnChapterLeaderBoard eventChapterLeaderBoard;
    public event OnUserRanks eventUserRanks;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null before the object wakes and after
    /// it is destroyed.
    /// </summary>
    private static SaFBData sCurrent = null;

    public static SaFBData Current
    {
        get
        {
            return sCurrent;
        }
    }

    private SaAccountFB account = new SaAccountFB("SaFBData1");
    public SaAccountFB Account
    {
        get
        {
            return account;
        }
    }

    /// <summary>
    /// Holds the ranking as it was before the last detected change; saved under kPreRank with
    /// curRanking.
    /// </summary>
    private SaRanking preRanking;
    public SaRanking RankingPre
    {
        get
        {
            return preRanking;
        }
    }

    private SaRanking curRanking;
    public SaRanking RankingNow
    {
        get
        {
            return curRanking;
        }
    }

    private const string kReferral = "SaFBData_referral";
    private const string kFirbaseShortUrl = "SaFBData_firShort";
    private const string kPreRank = "SaFBData_preRank";
    private const string kCurRank = "SaFBData_curRank";

    private string firLongUrl;

    /// <summary>
    /// Prefers the short link stored by OnFirShortUrl and falls back to the long link built in
    /// Start, which stays null until BuidFirbaseLinkUrl has built it.
    /// </summary>
    public string InviteUrl
    {
        get
        {
            string shortUrl = PlayerPrefs.GetString(kFirbaseShortUrl);
            if (string.IsNullOrEmpty(shortUrl))
            {
                return firLongUrl;
            }
            return shortUrl;
        }
    }

    /// <summary>
    /// Loading local data here, before Start, means the stored rankings are in place before
    /// OnRestart fetches fresh ranks.
    /// </summary>
    private void Awake()
    {
        sCurrent = this;
        ReadOnLocal();
    }

    /// <summary>
    /// Clearing every event drops the references to outside listeners, and unregistering stops the
    /// server and messenger from calling back into the destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        sCurrent = null;

        eventRemotePush = null;
		eventLogoutAccount = null;
		eventLoginAccount = null;
		eventFriendsUpdate = null;
		eventShare = null;
		eventAppInvite = null;
		eventGameRequest = null;
		eventGraphRequest = null;


		eventLevelData = null;
		eventLevelDataUpdate = null;
		eventLevelLeaderBoard = null;
		eventFriendLeaderBoard = null;
		eventFriendLeaderBoard = null;
		eventChapterLeaderBoard = null;
		eventUserRanks = null;

        UnRegisterEvents();
    }

    /// <summary>
    /// Only handlers that stay subscribed across requests are removed here; the null checks allow
    /// either service to be gone at shutdown.
    /// </summary>
    private void UnRegisterEvents()
	{
        if (null != SaIServer.Current)
        {
            SaIServer.Current.eventReferral -= OnReferral;
			SaIServer.Current.eventUserSaveData -= OnUserDataSync;

			SaIServer.Current.eventLevelData -= OnLevelDataResult;
			SaIServer.Current.eventSaveLevelData -= OnSaveLevelData;
			SaIServer.Current.eventLevelLeaderboard -= OnLevelLeaderBoardResult;
			SaIServer.Current.eventChapterLeaderboard -= OnChapterLeaderBoardResult;
            SaIServer.Current.eventFridendLeaderboard -= OnFridendLeaderBoardResult;
            SaIServer.Current.eventUserRank -= OnFetchUserRanks;
            SaIServer.Current.eventSaveLevelsData -= OnSaveLevelsData;
        }

        if (null != Platform.UnityMessenger)
        {
            Platform.UnityMessenger.eventFirebaseDynamicLink -= OnFirDynamicLink;
        }
    }

    /// <summary>
    /// OnRestart runs first so sync and rank fetches start before the invite link and any pending
    /// dynamic links are handled.
    /// </summary>
    void Start()
    {
        OnRestart();
        BuidFirbaseLinkUrl();
        ProcessFirDynamicLink();

        if (IsLogin())
        {
            UpdatePicture();
        }
    }

    #region DG.Firebase

    /// <summary>
    /// Builds a long link only while no short link is stored; the short-link event fires later and
    /// OnFirShortUrl stores its result.
    /// </summary>
    private void BuidFirbaseLinkUrl()
    {
        // build link
        string shortUrl = PlayerPrefs.GetString(kFirbaseShortUrl);
        if (string.IsNullOrEmpty(shortUrl))
        {
            string invitedby = string.Format("https://game.example/op/reward_referral?invitedby={0}"
                , account.UserId);
            Platform.UnityMessenger.eventFirebaseShortUrl += OnFirShortUrl;
            firLongUrl = DGFirebase.BuildLink(invitedby, 
                "links.example", 
                "YOUR_APP_STORE_ID", 
                "YOUR_PACKAGE_NAME",
                true);
        }
    }

    /// <summary>
    /// Unsubscribes first so the handler runs once per build; an empty URL is not stored, so the
    /// next Start builds again.
    /// </summary>
    private void OnFirShortUrl(string url)
    {
        Platform.UnityMessenger.eventFirebaseShortUrl -= OnFirShortUrl;
        if (!string.IsNullOrEmpty(url))
        {
            PlayerPrefs.SetString(kFirbaseShortUrl, url);
            SaAppMgr.SavePrefs();
        }
    }

    /// <summary>
    /// Removing before adding keeps a single subscription if this runs more than once.
    /// </summary>
    private void ProcessFirDynamicLink()
    {
        SaIServer.Current.eventReferral -= OnReferral;
        SaIServer.Current.eventReferral += OnReferral;

        Platform.UnityMessenger.eventFirebaseDynamicLink -= OnFirDynamicLink;
        Platform.UnityMessenger.eventFirebaseDynamicLink += OnFirDynamicLink;

        // Parser link from Firebase
        string jsonDls = DGFirebase.GetDynamicLinks();
        // The stored links are a JSON object mapping each link to its match type as an integer;
        // the length check skips strings too short to hold an entry, such as "{}".
        if (null != jsonDls && jsonDls.Length > 2)
        {
            JsonData jd = JsonMapper.ToObject(jsonDls);
            if (null != jd && jd.IsObject)
            {
                foreach (KeyValuePair<String, JsonData> part in jd)
                {
                    int match = (int)part.Value;
                    OnFirDynamicLink((DGFirebase.MatchType)match, part.Key);
                }
            }
        }
    }

    /// <summary>
    /// A non-weak link with a non-empty invitedby value is kept and remembered by inviter uid until
    /// the server confirms the reward in OnReferral; every other link is removed at once.
    /// </summary>
    private void OnFirDynamicLink(DGFirebase.MatchType matchType, string url)
    {
        if (DGFirebase.MatchType.Weak != matchType)
        {
            IDictionary<string, string> query = DG.Utils.ParseQuery(url);
            if (query.ContainsKey("invitedby"))
            {
                string uid = query["invitedby"];
                if (null != uid && uid.Length > 0)
                {
                    if (null == referralUrl)
                    {
                        referralUrl = new Dictionary<string, string>();
                    }
                    referralUrl[uid] = url;
                    SaIServer.Current.RewardReferral(uid);
                    return;
                }
            }
        }
        // remove invalid link
        DGFirebase.RemoveDynamicLink(url);
    }

    /// <summary>
    /// Maps an inviter uid to the dynamic link that carried it; created lazily and emptied as
    /// rewards are confirmed.
    /// </summary>
    private Dictionary<string, string> referralUrl;

    /// <summary>
    /// A confirmed reply that names an inviter removes that inviter's link; a reply without one
    /// marks the referral flag as 1, which stops OnShare from asking for the reward again. Errors
    /// change nothing, so the link stays for a retry on a later run.
    /// </summary>
    private void OnReferral(JsonData result, string error, JsonData postData)
    {
        if (null == error)
        {
            if (postData.ContainsKey("inviter_uid"))
            {
                // remove Firebase's link that we has build it
                string uid = JsonHelper.GetString(postData, "inviter_uid");
                if (null != referralUrl && referralUrl.ContainsKey(uid))
                {
                    string url = referralUrl[uid];
                    DGFirebase.RemoveDynamicLink(url);
                    referralUrl.Remove(uid);
                }
            }
            else if (0 == PlayerPrefs.GetInt(kReferral, 0))
            {
                PlayerPrefs.SetInt(kReferral, 1);
                SaAppMgr.SavePrefs();
            }
        }
    }


    #endregion

    #region Override

    /// <summary>
    /// Pausing flushes state to PlayerPrefs; resuming reruns the restart logic, which the
    /// two-second guard in OnRestart can skip.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveOnLocal();
        }
        else
        {
            OnRestart();
        }
    }

    void OnApplicationQuit()
    {
        SaveOnLocal();
    }

    /// <summary>
    /// lastRestart starts at 0, so the first call always proceeds. Each run refreshes friends when
    /// stale, makes sure the sync and mail coroutines are running, refetches user ranks, and
    /// queries the accepted star-ranking task when its level is above zero.
    /// </summary>
    void OnRestart()
    {
        double timestamp = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        if (0 < lastRestart && timestamp - lastRestart < 2)
        {
            // 小于2秒认为是假进入
            return;
        }
        lastRestart = timestamp;

        if (IsLogin() && IsFriendExpired())
        {
            UpdateFriends();
        }

        StartSyncUserData();
        StartSyncMail();

        FetchUserRanks();
        if (UITaskStarsRanking.Current.GetAcceptedLevel() > 0)
        {
            SaActivityMgr.Instance.QueryInfo(UITaskStarsRanking.Current.GetAcceptedLevel());
        }
    }

    /// <summary>
    /// The null check keeps a single mail loop alive; OnReadMailTime replaces mailCo with each new
    /// instance it starts.
    /// </summary>
    private void StartSyncMail()
    {
        if (null == mailCo)
        {
            mailCo = StartCoroutine(OnReadMailTime());
        }
    }

    private void StopSyncMail()
    {
        if (null != mailCo)
        {
            StopCoroutine(mailCo);
            mailCo = null;
        }
    }

    /// <summary>
    /// At most one sync coroutine runs; OnSyncUserData clears the handle when it fires so a later
    /// call can start the next one.
    /// </summary>
    private void StartSyncUserData()
    {
        if (null == userDataSyncCo)
        {
            userDataSyncCo = StartCoroutine(OnSyncUserData());
        }
    }

    private void StopSyncUserData()
    {
        if (null != userDataSyncCo)
        {
            StopCoroutine(userDataSyncCo);
            userDataSyncCo = null;
        }
    }

    Coroutine mailCo;

    // 1->10, sync network
    const int minDelaySyncUserData = 1;
    /// <summary>
    /// dtSyncUserData grows by one second per failed user-data upload, from 1 up to 10, and resets
    /// to 1 on success.
    /// </summary>
    const int maxDelaySyncUserData = 10;
    int dtSyncUserData = minDelaySyncUserData;
    /// <summary>
    /// Separate delay for level uploads, raised in steps of 10 seconds on failure and capped at 60.
    /// </summary>
    int dtUploadLevels = minDelaySyncUserData;
    // 100 levels one time
    const int maxUploadLevels = 100;
    /// <summary>
    /// Guards Login against re-entry until the login flow ends in success or failure.
    /// </summary>
    bool bLogin = false;
    bool bSyncUserData = false;
    bool bUploadingLevels = false;
    double lastRestart = 0;
    /// <summary>
    /// Handle of the pending OnSyncUserData coroutine, or null when none is scheduled.
    /// </summary>
    Coroutine userDataSyncCo;

    // fb
    JsonData authToken;

    /// <summary>
    /// syncUserData is the snapshot being uploaded; inSyncUserData is the last snapshot the server
    /// accepted, used as the base for DiffData.
    /// </summary>
    JsonData syncUserData;
    JsonData inSyncUserData;

    /// <summary>
    /// Called after each account read or write made through this class; any change the account
    /// flags as dirty is saved locally and queued for upload.
    /// </summary>
    private void CheckDirty()
    {
        if (account.Dirty)
            Save();
    }

    /// <summary>
    /// The getter also runs CheckDirty, so reading the value saves if the account has become dirty.
    /// </summary>
    public bool ShareRewards
    {
        get
        {
            bool ret = account.ShareRewards;
            CheckDirty();
            return ret;
        }
        set
        {
            account.ShareRewards = value;
            CheckDirty();
        }
    }

    private const string kTotalStars = "SaFBData_totalStars";
    int totalStars = -1;


    public SaAccount[] FriendsReq
    {
        get
        {
            SaAccount[] ret = account.FriendsReq;
            CheckDirty();
            return ret;
        }
    }

    public SaAccount[] FriendsGive
    {
        get
        {
            SaAccount[] ret = account.FriendsGive;
            CheckDirty();
            return ret;
        }
    }

    public void SetLastBuyGift(int off, int price)
    {
        account.SetLastBuyGift(off, price);
        CheckDirty();
    }

    public bool ContainPromotionCode(string code)
    {
        return account.ContainPromotionCode(code);
    }


    public void AddPromotionCode(string code)
    {
        account.AddPromotionCode(code);
        CheckDirty();
    }

    public void AddReqs(string[] uids)
    {
        account.AddReqs(uids);
        CheckDirty();
    }

    public void AddGives(string[] uids)
    {
        account.AddGives(uids);
        CheckDirty();
    }

    /// <summary>
    /// Ranking strings are only parsed when longer than two characters, which skips missing keys
    /// and empty JSON.
    /// </summary>
    void ReadOnLocal()
    {
        account.ReadOnLocal();
        // ranking
        string jsonPreRank = PlayerPrefs.GetString(kPreRank);
        string jsonCurRank = PlayerPrefs.GetString(kCurRank);
        if (null != jsonPreRank && jsonPreRank.Length > 2)
        {
            preRanking.SetJson(JsonMapper.ToObject(jsonPreRank));
        }
        if (null != jsonCurRank && jsonCurRank.Length > 2)
        {
            curRanking.SetJson(JsonMapper.ToObject(jsonCurRank));
        }
    }

    /// <summary>
    /// Writes to PlayerPrefs only and starts no network sync; Save adds the sync.
    /// </summary>
    public void SaveOnLocal()
    {
        PlayerPrefs.SetString(kPreRank, preRanking.toJson().ToJson() );
        PlayerPrefs.SetString(kCurRank, curRanking.toJson().ToJson());
        account.SaveOnLocal();
    }

    public void Save()
    {
        SaveOnLocal();
        StartSyncUserData();
    }

    public void TestClearCache()
    {
        account.TestClearCache();
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so star is 1 or 2 and score runs from
    /// 540 to 9999; about 70 percent of levels get a first win. Levels that already have data are
    /// left alone.
    /// </summary>
    public void TestRandLevelData( int startLevelId, int endLevelId )
    {
        for (int i = startLevelId; i <= endLevelId; i++)
        {
            if (!HasLevelData(i))
            {
                int star = UnityEngine.Random.Range(1, 3);
                int score = UnityEngine.Random.Range(540, 10000);
                bool firstWin = UnityEngine.Random.Range(0f, 1f) < 0.7f;
                SaveLevelData(new SaGameLevel(i, star, score, firstWin));
            }
        }
    }

    /// <summary>
    /// The bSyncUserData flag allows one upload at a time. With no accepted snapshot yet the whole
    /// account goes up; after that only changed top-level keys are sent, and an empty diff is
    /// treated as an immediate success without a request.
    /// </summary>
    public void SaveUserData()
    {
        if (!bSyncUserData)
        {
            bSyncUserData = true;
            account.Dirty = false;
            // 重置为脏数据,如果有数据变化会再次触发 上次的数据一定提交,新数据等返回在重试
            SaIServer.Current.eventUserSaveData -= OnUserDataSync;
            SaIServer.Current.eventUserSaveData += OnUserDataSync;
            this.syncUserData = account.ToJsonData();
            if (null == this.inSyncUserData)
            {
                SaIServer.Current.SaveUserData(this.syncUserData);
            }
            else
            {
                JsonData diffData = DiffData();
                if (diffData.Count > 0)
                {
                    SaIServer.Current.UpdateUserData(diffData);
                }
                else
                {
                    OnUserDataSync(diffData, null, null);
                }
            }
        }
    }

    /// <summary>
    /// Success records the uploaded snapshot as the new diff base and resets the delay. Failure
    /// re-marks the account dirty and lengthens the delay, e.g. 1 second becomes 2, then 3,
    /// stopping at 10. Any dirty state, including changes made during the request, schedules
    /// another pass.
    /// </summary>
    protected void OnUserDataSync(JsonData result, string error, JsonData postData)
    {
        bSyncUserData = false;
        if (null == error)
        {
            this.dtSyncUserData = minDelaySyncUserData;
            this.inSyncUserData = syncUserData;
        }
        else
        {
            account.Dirty = true;
            if (dtSyncUserData < maxDelaySyncUserData)
            {
                dtSyncUserData ++;
            }
        }

        if (account.Dirty)
        {
            StartSyncUserData();
        }
    }


    #endregion

    #region Login

    /// <summary>
    /// Authenticated only means a server uid is set; IsLogin also requires the platform session to
    /// be active.
    /// </summary>
    public bool IsAuth()
    {
        return null != account.uid;
    }

    public bool IsLogin()
    {
        if (null != account.uid)
        {
            return account.IsLogin();
        }
        return false;
    }

    /// <summary>
    /// A live platform session skips the login dialog and goes straight to Auth with the saved
    /// token; otherwise OnLogin continues once the platform answers.
    /// </summary>
    public void Login()
    {
        if (bLogin) 
        {
            return;
        }
        bLogin = true;

        if (account.IsLogin())
        {
            string jsonToken = account.GetToken();
            JsonData jd = JsonMapper.ToObject(jsonToken);
            Auth(jd);
        }
        else
        {
            Platform.UnityMessenger.eventPlatformLogin += OnLogin;
            account.Login();
        }
    }

    /// <summary>
    /// Mail polling stops and mail is cleared before the account logs out; Save then stores and
    /// uploads the logged-out state before listeners are told.
    /// </summary>
    public void Logout()
    {
        DGSta.OnFBLogout();
		StopSyncMail ();
        SaMailData.Instance.ClearMail();
        // The friend board is the account's: the map reads a cached one as the logged-in player's.
        CacheFriendLeaderboard(null);

        account.Logout();
        Save();

        if (null != eventLogoutAccount)
        {
            eventLogoutAccount();
        }
    }

    /// <summary>
    /// Runs after the server accepts the login: it saves, fetches friends and ranks, then reports
    /// success.
    /// </summary>
    protected void OnLoginSucessfully()
    {
        DGSta.OnFBLogin(BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId());

        Save();

        UpdateFriends();
        FetchUserRanks();

        if (null != eventLoginAccount)
        {
            eventLoginAccount(true);
        }
    }

    public void UpdateMe(int picWidth = 120, int picHeight = 120)
    {
        Platform.UnityMessenger.eventPlatformGraphRequest += OnGraphRequest;
        account.GetMe(picWidth, picHeight);
    }

    public void UpdatePicture(int picWidth = 120, int picHeight = 120)
    {
        Platform.UnityMessenger.eventPlatformGraphRequest += OnGraphRequestPicture;
        account.GetMe(picWidth, picHeight);
    }

    /// <summary>
    /// The friend list counts as stale when empty or at least 3 * 24 * 3600 = 259200 seconds (three
    /// days) after the last fetch.
    /// </summary>
    public bool IsFriendExpired()
    {
        if (null == account.friends || account.friends.Length == 0)
        {
            return true;
        }
        double curTimestamp = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        if (curTimestamp - account.timestamp >= 3 * 24 * 3600)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fetches only when the cached list is null or empty; a non-empty list is kept even when old.
    /// </summary>
    public void UpdateFriends(int picWidth = 120, int picHeight = 120)
    {
        if (null == account.friends || account.friends.Length == 0)
        {
            Platform.UnityMessenger.eventPlatformFriends += OnFriends;
            account.FetchFriends(picWidth, picHeight);
        }
    }

    /// <summary>
    /// Recipients are sent as a JSON array of uids, or null when the list is null or empty.
    /// </summary>
    public void SendRequest(string title, string message, SaAccount[] users, SaGameRequestFilter filter = SaGameRequestFilter.SaGameRequestFilterNone)
    {
        Platform.UnityMessenger.eventPlatformGameRequest += OnGameRequest;

        string jsonTos = null;
        if (null != users && users.Length > 0)
        {
            JsonData toArray = new JsonData();
            for (int i = 0; i < users.Length; i++)
            {
                toArray.Add(users[i].uid);
            }
            jsonTos = toArray.ToJson();
        }
        account.SendRequest(title, message, jsonTos, filter);
    }

    public void Share(string title, string content, string image, string link)
    {
        Platform.UnityMessenger.eventPlatformShare += OnShare;
        account.Share(title, content, image, link);
    }

    public void Share2Messenger(string pageId, string title, string content, string image, string button)
    {
        Platform.UnityMessenger.eventPlatformShare += OnShare;
        account.Share2Messenger(pageId, title, content, image, InviteUrl, button);
    }

    public void GraphRequest(string path, string param)
    {
        Platform.UnityMessenger.eventPlatformGraphRequest += OnGraphRequest;

        account.GraphRequest(path, param);
    }

    /// <summary>
    /// The server-response handler is added per request and removed on the first reply; listeners
    /// get true when there was no error.
    /// </summary>
    public void SendCrossFriend(string target_fb_id, int level)
    {
        SaIServer.Current.eventRemotePush += OnRemotePushResponse;
        JsonData requestData = new JsonData();
        requestData["target_fb_id"] = target_fb_id;
        requestData["type"] = 6;
        requestData["level"] = level;
        SaIServer.Current.RemotePush(requestData);
    }

	private void OnRemotePushResponse(JsonData result, string error, JsonData postData)
	{
        SaIServer.Current.eventRemotePush -= OnRemotePushResponse;
		if (null != eventRemotePush) 
		{
			eventRemotePush (null == error);
		}
	}

	#endregion

    #region Priv

    /// <summary>
    /// Called twice per login. The first call stores the token and fetches the profile;
    /// OnGraphRequest then calls again with the stored token, and the second call logs in to the
    /// server with the token's userID.
    /// </summary>
    private void Auth(JsonData token)
    {
        DDJni.ShowProgress("Logging...");
        if (null == authToken)
        {
            authToken = token;
            UpdateMe();
        }
        else
        {
            SaIServer.Current.eventLogin += OnLoginResponse;
            string userId = JsonHelper.GetString(authToken, "userID");
            SaIServer.Current.Login(userId);
        }
    }

    /// <summary>
    /// Sets the uid from the stored token only on success, clears the login guard either way, and
    /// drops the token so the next login starts from the profile fetch again.
    /// </summary>
    private void OnLoginResponse(JsonData result, string error, JsonData postData)
    {
        SaIServer.Current.eventLogin -= OnLoginResponse;
        bLogin = false;

        DDJni.DismissProgress();
        if (null == error)
        {
            account.uid = JsonHelper.GetString(authToken, "userID");
            OnLoginSucessfully();
        }
        else
        {
            if (null != eventLoginAccount)
            {
                eventLoginAccount(false);
            }
        }
        authToken = null;
    }

    /// <summary>
    /// A token without both userID and tokenString ends the login attempt as a failure.
    /// </summary>
    private void OnLogin(string token)
    {
        Platform.UnityMessenger.eventPlatformLogin -= OnLogin;

        JsonData jd = JsonMapper.ToObject(token);
        if (JsonHelper.ContainsKey(jd, "userID") && JsonHelper.ContainsKey(jd, "tokenString"))
        {
            Auth(jd);
        }
        else
        {
            bLogin = false;
            if (null != eventLoginAccount)
            {
                eventLoginAccount(false);
            }
        }
    }

    /// <summary>
    /// Only a non-empty array replaces the cached friends; an empty or invalid reply keeps the old
    /// list and raises no event. The fetch time is stored for IsFriendExpired.
    /// </summary>
    private void OnFriends(string friends)
    {
        Platform.UnityMessenger.eventPlatformFriends -= OnFriends;

        JsonData jd = JsonMapper.ToObject(friends);
        if (null != jd && jd.IsArray)
        {
            if (jd.Count > 0)
            {
                account.friends = new SaAccount[jd.Count];
                for (int i = 0; i < jd.Count; i++)
                {
                    JsonData friendsMap = jd[i];
                    SaAccount info = new SaAccount();
                    info.uid = JsonHelper.GetString(friendsMap, "id");
                    info.name = JsonHelper.GetString(friendsMap, "name");
                    JsonData pic = friendsMap["picture"]["data"];
                    info.picture = JsonHelper.GetString(pic, "url");
                    account.friends[i] = info;
                }

                account.timestamp = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
                Save();

                if (null != eventFriendsUpdate)
                {
                    eventFriendsUpdate(account);
                }
            }
        }
    }

    /// <summary>
    /// The reply is only parsed when someone listens. An "err" key, a missing "to" key or an empty
    /// "to" array all report null; otherwise the recipient ids are passed on.
    /// </summary>
    private void OnGameRequest(string result)
    {
        Platform.UnityMessenger.eventPlatformGameRequest -= OnGameRequest;

        if (null != eventGameRequest)
        {
            JsonData data = JsonMapper.ToObject(result);
            if (JsonHelper.ContainsKey(data, "err"))
            {
                eventGameRequest(null);
            }
            else
            {
                if (JsonHelper.ContainsKey(data, "to"))
                {
                    JsonData to = data["to"];
                    if (to.IsArray && to.Count > 0)
                    {
                        string[] users = new string[to.Count];
                        for (int i = 0; i < to.Count; i++)
                        {
                            users[i] = (string) to[i];
                        }
                        eventGameRequest(users);
                        return;
                    }
                }
                eventGameRequest(null);
            }
        }
    }

    /// <summary>
    /// A didComplete of 1 records the invite statistic and reports true; any other value, or no
    /// key, reports false.
    /// </summary>
    private void OnAppInvite(string result)
    {
        Platform.UnityMessenger.eventPlatformAppInvite -= OnAppInvite;

        JsonData jsonData = JsonMapper.ToObject(result);
        if (JsonHelper.ContainsKey(jsonData, "didComplete"))
        {
            int didComplete = JsonHelper.GetInt(jsonData, "didComplete");
            if (1 == didComplete)
            {
                DGSta.OnFBInvites();
            }

            if (null != eventAppInvite)
            {
                eventAppInvite(1 == didComplete ? true : false);
            }
        }
        else if (null != eventAppInvite)
        {
            eventAppInvite(false);
        }
    }

    /// <summary>
    /// The reply is only parsed when a listener exists, so without one the referral reward request
    /// below is also skipped.
    /// </summary>
    private void OnShare(string result)
    {
        Platform.UnityMessenger.eventPlatformShare -= OnShare;

        if (null != eventShare)
        {
            JsonData jsonData = JsonMapper.ToObject(result);
            if (JsonHelper.ContainsKey(jsonData, "err"))
            {
                eventShare(false);
            }
            else
            {
                eventShare(true);

                if (0 == PlayerPrefs.GetInt(kReferral, 0))
                {
                    // 玩家分享后标记领取奖励.
                    SaIServer.Current.RewardReferral(null);
                }
            }
        }
    }

    /// <summary>
    /// Shared by UpdateMe and GraphRequest. A "me" reply closes the progress dialog, stores the
    /// name and picture when present, and, during login, either continues to the server login or
    /// ends the attempt as failed. Every reply, whatever its path, is then forwarded to
    /// eventGraphRequest.
    /// </summary>
    private void OnGraphRequest(string result)
    {
        Platform.UnityMessenger.eventPlatformGraphRequest -= OnGraphRequest;

        JsonData data = JsonMapper.ToObject(result);
        string path = JsonHelper.GetString(data, "path");

        if ("me" == path)
        {
            DDJni.DismissProgress();
            bool succeed = JsonHelper.ContainsKey(data, "result");
            if (succeed)
            {
                JsonData me = data["result"];
                account.name = JsonHelper.GetString(me, "name");
                JsonData pic = me["picture"]["data"];
                account.picture = JsonHelper.GetString(pic, "url");
                SaveOnLocal();
            }

            if (null != authToken)
            {
                if (succeed)
                {
                    Auth(authToken);
                }
                else
                {
                    bLogin = false;
                    authToken = null;
                    if (null != eventLoginAccount)
                    {
                        eventLoginAccount(false);
                    }
                }
            }
        }

        if (null != eventGraphRequest)
        {
            eventGraphRequest(data);
        }
    }

    /// <summary>
    /// Updates only the picture and uses Save rather than SaveOnLocal, so the change is also queued
    /// for upload.
    /// </summary>
    private void OnGraphRequestPicture(string result)
    {
        Platform.UnityMessenger.eventPlatformGraphRequest -= OnGraphRequestPicture;

        JsonData data = JsonMapper.ToObject(result);
        string path = JsonHelper.GetString(data, "path");

        if ("me" == path)
        {
            bool succeed = JsonHelper.ContainsKey(data, "result");
            if (succeed)
            {
                JsonData me = data["result"];
                JsonData pic = me["picture"]["data"];
                account.picture = JsonHelper.GetString(pic, "url");
                Save();
            }
        }
    }
    #endregion


    #region MailMgr
	/// <summary>
	/// Each run waits 300 seconds and starts the next instance before reading, so mail is polled
	/// every five minutes; reading only happens while fewer than 20 mails are held.
	/// </summary>
	IEnumerator OnReadMailTime()
	{
		yield return new WaitForSeconds (5 * 60);
		mailCo = StartCoroutine(OnReadMailTime ());
        SaMail[] mails = SaMailData.Instance.Mails;
        if ((null == mails) || (mails.Length < 20))
        {
            SaMailData.Instance.ReadMail();
        }
	}

    /// <summary>
    /// The handle is cleared before uploading so the reply handlers can schedule the next pass
    /// through StartSyncUserData.
    /// </summary>
    protected IEnumerator OnSyncUserData()
    {
        yield return new WaitForSeconds((float)dtSyncUserData);
        userDataSyncCo = null;
        SaveUserData();
        SaveLevelsData();
    }

    /// <summary>
    /// Compares top-level keys only: with an accepted snapshot {a:1,b:2} and a new one
    /// {a:1,b:3,c:4} the diff is {b:3,c:4}. Keys that disappear are not reported.
    /// </summary>
    protected JsonData DiffData()
    {
        JsonData diffData = null;
        if (null == inSyncUserData)
        {
            diffData = syncUserData;
        }
        else
        {
            diffData = new JsonData();
            diffData.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<String, JsonData> part in syncUserData)
            {
                if (!JsonHelper.ContainsKey(inSyncUserData, part.Key) || !JsonHelper.Equals(inSyncUserData[part.Key], part.Value))
                {
                    diffData[part.Key] = part.Value;
                }
            }
        }
        return diffData;
    }
    #endregion

    #region Level Data

    public void LevelData(int level)
    {
        SaIServer.Current.eventLevelData -= OnLevelDataResult;
        SaIServer.Current.eventLevelData += OnLevelDataResult;
        SaIServer.Current.ReadLevelData(level);
    }

    /// <summary>
    /// Errors are dropped, so listeners only hear about successful reads.
    /// </summary>
    protected void OnLevelDataResult(JsonData result, string error, JsonData postData)
    {
        if (null == error && null != eventLevelData)
        {
            eventLevelData(result);
        }
    }

    public bool HasLevelData(int levelId)
    {
        string strLevelId = levelId.ToString();
        return JsonHelper.ContainsKey(account.levels, strLevelId);
    }

    public SaGameLevel GetLevelData(int levelId)
    {
        string strLevelId = levelId.ToString();
        if (JsonHelper.ContainsKey(account.levels, strLevelId))
        {
            JsonData jd = account.levels[strLevelId];
            if (null != jd)
            {
                SaGameLevel gl = SaGameLevel.Build( jd );
                return gl;
            }
        }
        return null;
    }

    /// <summary>
    /// Sums stars over level ids 0 through MaxLevel - 1, skipping levels with no record.
    /// </summary>
    public int GetTotalStars()
    {
        int stars = 0;
        for (int i=0;i<Account.MaxLevel;i++)
        {
            SaGameLevel gl = GetLevelData(i);
            if (null != gl)
            {
                stars += gl.star;
            }
        }
        return stars;
    }

    /// <summary>
    /// Only a better score or more stars triggers a save, and the stored record keeps the best of
    /// each field: old 900 points and 3 stars plus new 1200 points and 2 stars saves 1200 points
    /// and 3 stars, and a past first win is kept. The level is marked dirty before upload and
    /// cleared by OnSaveLevelData; a newly cleared level also records the level-passed statistic.
    /// </summary>
    public void SaveLevelData(SaGameLevel level)
    {
        SaGameLevel oldLevel = GetLevelData(level.level);

        if ((null == oldLevel) 
            || oldLevel.score < level.score
            || oldLevel.star < level.star)
        {
            if (null != oldLevel)
            {
                if (oldLevel.score > level.score)
                    level.score = oldLevel.score;
                if (oldLevel.star > level.star)
                    level.star = oldLevel.star;
                if (oldLevel.firstWin && !level.firstWin)
                    level.firstWin = oldLevel.firstWin;
            }

            account.SetLevelIsDirty(level.level, true);
            account.levels[level.level.ToString()] = level.ToJsonData();
            SaveOnLocal();

            SaIServer.Current.eventSaveLevelData -= OnSaveLevelData;
            SaIServer.Current.eventSaveLevelData += OnSaveLevelData;
            SaIServer.Current.SaveLevelData(level.level, level.star, level.score, level.firstWin);
			if (null == oldLevel && level.star > 0)
            {
				SaStaRecord.OnEventLevelPassed( account.MaxLevel - 1 );
            }
        }
    }

    /// <summary>
    /// The level is read back from the request's post data; a missing level or one not stored
    /// locally leaves the dirty flags unchanged but still reports success.
    /// </summary>
    protected void OnSaveLevelData(JsonData result, string error, JsonData postData)
    {
        if (null == error)
        {
            // success
            int level = JsonHelper.GetInt(postData, "level", -1);
            if (-1 != level && JsonHelper.ContainsKey(account.levels, level.ToString()))
            {
                account.SetLevelIsDirty(level, false);
                SaveOnLocal();
            }

            if (null != eventLevelDataUpdate)
            {
                eventLevelDataUpdate(true);
            }
        }
        else if (null != eventLevelDataUpdate)
        {
            eventLevelDataUpdate(false);
        }
    }

    public void UpdateLevelData(SaGameLevel level)
    {
        SaveLevelData(level);
    }

	#endregion

	#region classic Score

    /// <summary>
    /// Scores are kept per play mode under keys built from the mode name; ties also rewrite the
    /// max. Only the timed and drop-collect modes upload their score arrays.
    /// </summary>
    public void SaveClassicScore( BrPlayModel playMode, int scoreNum, uint[] scores )
    {
        PlayerPrefs.SetInt("Classic" + playMode.ToString() + "LastScore" , scoreNum);

		if (scoreNum >= GetClassicMaxScore (playMode)) {
			PlayerPrefs.SetInt ("Classic" + playMode.ToString () + "MaxScore", scoreNum);
		}

		if (playMode == BrPlayModel.TimeScore) {
			UITaskClassicTime.Current.UploadScore (scores);       
		} else if (playMode == BrPlayModel.DropCollect) {
			UITaskClassicCollectDrops.Current.UploadScore (scores);
		}
        SaAppMgr.SavePrefs();
    }

    public int GetClassicLastScore( BrPlayModel playMode )
    {
        int scoreNum = PlayerPrefs.GetInt("Classic" + playMode.ToString() + "LastScore",0);
        return scoreNum;
    }

    public int GetClassicMaxScore( BrPlayModel playMode )
    {
        int scoreNum = PlayerPrefs.GetInt("Classic" + playMode.ToString() + "MaxScore",0);
        return scoreNum;
    }

    #endregion

    #region Level LeaderBoard

    public void LevelLeaderBoard(int level)
    {
        SaIServer.Current.eventLevelLeaderboard -= OnLevelLeaderBoardResult;
        SaIServer.Current.eventLevelLeaderboard += OnLevelLeaderBoardResult;
        SaIServer.Current.LevelLeaderboard(level);
    }

    /// <summary>
    /// A null result without an error gives listeners an empty array, while an error gives them
    /// null, so the two cases can be told apart.
    /// </summary>
    protected void OnLevelLeaderBoardResult(JsonData result, string error, JsonData postData)
    {
        if (null != result && null == error)
        {
            SaRank[] ranks = SaRank.ParseRank(result, "score", "fb_id");

            if (null != eventLevelLeaderBoard)
            {
                eventLevelLeaderBoard(ranks);
            }
        }
        else if (null != eventLevelLeaderBoard)
        {
            eventLevelLeaderBoard(null != error ? null : new SaRank[0]);
        }
        
    }

    #endregion

    #region Chapter LeaderBoard

    public SaRank[] GetChapterLeaderboardCache(int chapterId)
    {
        // The cache key is the leaderboard path followed by the chapter id, e.g. chapter 3 uses
        // "/user/chapter_leaderboard/3".
        string path = string.Format("{0}/{1}", "/user/chapter_leaderboard", chapterId);
        return SaCache.Instance.GetCacheRanks(path);
    }
    public void CacheChapterLeaderboard(int chapterId, SaRank[] ranks)
    {
        string path = string.Format("{0}/{1}", "/user/chapter_leaderboard", chapterId);
        SaCache.Instance.SetCacheRanks(path, ranks);
    }

    public void ChapterLeaderBoard(int chapterId)
    {
        SaIServer.Current.eventChapterLeaderboard -= OnChapterLeaderBoardResult;
        SaIServer.Current.eventChapterLeaderboard += OnChapterLeaderBoardResult;
        SaIServer.Current.ChapterLeaderboard(chapterId);
    }

    /// <summary>
    /// Every successful result is cached. For a chapter at or beyond the stored stage, the player's
    /// row moves the current ranking into the previous one when the chapter is newer or the rank
    /// differs, and eventUserRanks is raised.
    /// </summary>
    protected void OnChapterLeaderBoardResult(JsonData result, string error, JsonData postData)
    {
        int chapterId = JsonHelper.GetInt(postData, "cid");
        if (null != result && null == error)
        {
            SaRank[] ranks = SaRank.ParseRank(result, "score", "uid");
            CacheChapterLeaderboard( chapterId, ranks);

            if (null != ranks && chapterId >= curRanking.stage)
            {
                for (int i = 0; i < ranks.Length; i++)
                {
                    if (account.UserId.Equals( ranks[i].uid ))
                    {
                        if ( chapterId > curRanking.stage || ranks[i].rank != curRanking.chapter)
                        {
                            preRanking.stage = curRanking.stage;
                            preRanking.chapter = curRanking.chapter;

                            curRanking.stage = chapterId;
                            curRanking.chapter = ranks[i].rank;
                            SaveOnLocal();

                            if (null != eventUserRanks)
                            {
                                eventUserRanks(preRanking, curRanking);
                            }
                        }
                        break;
                    }
                }
            }

            if (null != eventChapterLeaderBoard)
            {
                eventChapterLeaderBoard( ranks, chapterId);
            }
        }
        else if (null != eventChapterLeaderBoard)
        {
            eventChapterLeaderBoard(null != error ? null : new SaRank[0], chapterId);
        }
    }

    /// <summary>
    /// 玩家在挑战时。本地实时降低再降低下名次.
    /// </summary>
    public void UpdateCachedChapterLeaderBoard(int chapterId, int num)
    {
        // Works on the cached board. Our score is set to num, and we move to the first earlier row
        // with a lower score while each passed row shifts down one slot and takes the rank of the
        // slot it moves into. With A rank 1 at 500, B rank 2 at 400 and us rank 3 at 300, a new
        // score of 450 gives A 1, us 2, B 3.
        SaRank[] ranks = GetChapterLeaderboardCache(chapterId);
        if (null != ranks)
        {
            string uid = Current.Account.UserId;
            int indexOfUs = -1;
            for (int i = 0; i != ranks.Length; ++i)
            {
                SaRank rank = ranks[i];
                if (rank.uid == uid)
                {
                    indexOfUs = i;
                    break;
                }
            }

            // If we are not on the board, or the new score passes nobody, the method returns
            // before the ranking check below.
            if (indexOfUs == -1)
            {
                return;
            }

            SaRank us = ranks[indexOfUs];
            us.score = num;
            ranks[indexOfUs] = us;

            int newIndexOfUs = -1;
            for (int i = 0; i != indexOfUs; ++i)
            {
                if (ranks[i].score < us.score)
                {
                    newIndexOfUs = i;
                    break;
                }
            }

            if (newIndexOfUs == -1)
            {
                return;
            }

            if (newIndexOfUs >= indexOfUs)
            {
                return;
            }

            us.rank = ranks[newIndexOfUs].rank;
            for (int i = indexOfUs; i > newIndexOfUs; --i)
            {
                SaRank other = ranks[i - 1];
                other.rank = ranks[i].rank;
                ranks[i] = other;
            }
            ranks[newIndexOfUs] = us;
        }

        // Same rank-change rule as OnChapterLeaderBoardResult, applied to the locally reordered
        // board.
        if (null != ranks && chapterId >= curRanking.stage)
        {
            for (int i = 0; i < ranks.Length; i++)
            {
                if (account.UserId.Equals(ranks[i].uid))
                {
                    if (chapterId > curRanking.stage || ranks[i].rank != curRanking.chapter)
                    {
                        preRanking.stage = curRanking.stage;
                        preRanking.chapter = curRanking.chapter;

                        curRanking.stage = chapterId;
                        curRanking.chapter = ranks[i].rank;
                        SaveOnLocal();

                        if (null != eventUserRanks)
                        {
                            eventUserRanks(preRanking, curRanking);
                        }
                    }
                    break;
                }
            }
        }
    }
    #endregion

    #region  Friend LeaderBoard

    /// <summary>
    /// Friend boards are parsed with "level" as the score field and the platform id as the uid.
    /// </summary>
    public SaRank[] GetFriendLeaderboardCache()
    {
        JsonData cachedData = SaCache.Instance.GetCache("/user/friend_leaderboard");
        if (null != cachedData)
        { 
            return SaRank.ParseRank(cachedData, "level", "fb_id");
        }
        return null;
    }

    public void CacheFriendLeaderboard(JsonData result)
    {
        SaCache.Instance.SetCache("/user/friend_leaderboard", result);
    }

    public void FridendLeaderBoard()
    {
        SaIServer.Current.eventFridendLeaderboard -= OnFridendLeaderBoardResult;
        SaIServer.Current.eventFridendLeaderboard += OnFridendLeaderBoardResult;
        SaIServer.Current.FriendLeaderboard();
    }

    /// <summary>
    /// Every successful result is cached. Only the friend rank is compared, by the server uid, and
    /// a change moves the old value into the previous ranking before eventUserRanks is raised.
    /// </summary>
    protected void OnFridendLeaderBoardResult(JsonData result, string error, JsonData postData)
    {
        if (null != result && null == error)
        {
            CacheFriendLeaderboard(result);
            SaRank[] ranks = SaRank.ParseRank(result, "level", "fb_id");

            if (null != ranks)
            {
                for (int i = 0; i < ranks.Length; i++)
                {
                    if (account.uid.Equals(ranks[i].uid))
                    {
                        if (ranks[i].rank != curRanking.friend)
                        {
                            preRanking.friend = curRanking.friend;

                            curRanking.friend = ranks[i].rank;
                            SaveOnLocal();

                            if (null != eventUserRanks)
                            {
                                eventUserRanks(preRanking, curRanking);
                            }
                        }
                        break;
                    }
                }
            }

            if (null != eventFriendLeaderBoard)
            {
                eventFriendLeaderBoard(ranks);
            }
        }
        else if (null != eventFriendLeaderBoard)
        {
            eventFriendLeaderBoard(null != error ? null : new SaRank[0]);
        }
    }
    #endregion

    #region User Ranks

    /// <summary>
    /// Asks for ranks at the highest reached level and the stage that level belongs to.
    /// </summary>
    public void FetchUserRanks()
    {
        int level = Account.MaxLevel;
        int chapter = BridgeMgr.Instance.UIBridgeImp.GetLevelData(level).stage;

        SaIServer.Current.eventUserRank -= OnFetchUserRanks;
        SaIServer.Current.eventUserRank += OnFetchUserRanks;
        SaIServer.Current.UserRanks(level, chapter);
    }

    /// <summary>
    /// When the stage or either rank differs, the whole current ranking becomes the previous one
    /// before the new values are written. Listeners are told in every case, including errors, with
    /// whatever values are held.
    /// </summary>
    protected void OnFetchUserRanks(JsonData result, string error, JsonData postData)
    {
        if (null != result && null == error)
        {
            int chapter = JsonHelper.GetInt(postData, "cid");
            int chapterRank = JsonHelper.GetInt(result, "chapter");
            int friendRank = JsonHelper.GetInt(result, "friend");

            if (curRanking.stage != chapter || curRanking.chapter != chapterRank || curRanking.friend != friendRank)
            {
                preRanking = curRanking;

                curRanking.stage = chapter;
                curRanking.chapter = chapterRank;
                curRanking.friend = friendRank;
            }
            if (null != eventUserRanks)
            {
                eventUserRanks(preRanking, curRanking);
            }
        }
        else if (null != eventUserRanks)
        {
            eventUserRanks(preRanking, curRanking);
        }
    }
    #endregion

    #region Upload Levels

    /// <summary>
    /// Sends at most 100 dirty level records per request and skips when a batch is in flight or
    /// there are no levels. Remaining dirty levels go up in later passes scheduled by
    /// OnSaveLevelsData.
    /// </summary>
    protected void SaveLevelsData()
    {
        if (bUploadingLevels || account.levels.Count == 0)
            return;

        JsonData pendingLevels = new JsonData();
        foreach (KeyValuePair<String, JsonData> part in account.levels)
        {
            if (account.IsLevelDirty(int.Parse(part.Key)))
            {
                pendingLevels.Add(part.Value);
                if (pendingLevels.Count >= maxUploadLevels)
                    break;
            }
        }
        if (pendingLevels.IsArray && pendingLevels.Count > 0)
        {
            bUploadingLevels = true;
            SaIServer.Current.eventSaveLevelsData -= OnSaveLevelsData;
            SaIServer.Current.eventSaveLevelsData += OnSaveLevelsData;
            SaIServer.Current.SaveLevelsData(pendingLevels);
        }
    }

    /// <summary>
    /// Clears the dirty flag for each level echoed back in the post data. A failure adds 10 seconds
    /// to the delay, so 1 becomes 11, 21 and so on, capped at 60. While any level stays dirty,
    /// another sync pass is invoked after that delay.
    /// </summary>
    protected void OnSaveLevelsData(JsonData result, string error, JsonData postData)
    {
        bUploadingLevels = false;
        if (null == error)
        {
            dtUploadLevels = minDelaySyncUserData;
            if (JsonHelper.ContainsKey(postData, "levels"))
            {
                JsonData downloadedLevels = postData["levels"];
                if (downloadedLevels.IsArray && downloadedLevels.Count > 0)
                {
                    for (int i = 0; i < downloadedLevels.Count; i++)
                    {
                        int level = JsonHelper.GetInt(downloadedLevels[i], "level");
                        if (JsonHelper.ContainsKey(account.levels, level.ToString()))
                        {
                            account.SetLevelIsDirty(level, false);
                        }
                    }
                    SaveOnLocal();
                }
            }
        }
        else
        {
            dtUploadLevels += maxDelaySyncUserData;
            if (dtUploadLevels > 60)
            {
                dtUploadLevels = 60;
            }
        }

        if (account.IsLevelsDirty)
        {
            Invoke("StartSyncUserData", dtUploadLevels);
        }
    }
    #endregion
}
