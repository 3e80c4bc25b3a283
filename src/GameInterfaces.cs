/// <summary>
/// Contracts that let separate parts of the game talk without knowing each other's classes.
/// IBridgeGame and IBridgeUI form a two-way bridge. One side reads score, state and props from the
/// game and sends a BrUIEvent through OnUIEvent. The other side supplies level data, props and
/// audio settings and receives a BrGameEvent through OnGameEvent. The table view pair is split:
/// UITableViewDataSource supplies the cell count and the cells, and UITableViewDelegate supplies
/// heights and scroll position.
/// </summary>
public interface HallItemDelegate
{
    string HallItemName();
    void HallItemStart();
    void HallItemActive(bool b);
}

/// <summary>
/// This has the same three members as HallItemDelegate but is a distinct type, so a class must
/// implement each interface it is used as.
/// </summary>
public interface HallItemDelegateClassicBak
{
    string HallItemName();
    void HallItemStart();
    void HallItemActive(bool b);
}

public interface IBridgeGame
{
    string GetGameSceneName();
    string[] GetPreloadResources();
    BrGameState GetGameState();
    long GetScore();
    uint[] GetScoreArray();
    int GetStars();
    bool IsPass();
    int[] GetCollectedNums();
    int GetCollectedElements();
    bool IsInitOpt();
    bool IsDropOpt();
    int GetMoves();
    int GetRemainMoves();
    BrPropId[] GetInfiProps();
    BrPropId[] GetOpenedProps();
    UnityEngine.GameObject GetCrownGO();
    UnityEngine.GameObject GetPropGO(BrPropId propId);
    void LoadGameScene();
    /// <summary>
    /// param defaults to null, so an event can be sent with no argument.
    /// </summary>
    void OnUIEvent(BrUIEvent uiEvent, string param = null);
}

/// <summary>
/// Members are grouped under the SG_ and SA_ prefixes, and each takes the target
/// UnityEngine.Component first. Only SA_AddAnimation gives delay a default, which is 0f.
/// </summary>
public interface IBridgeSpine
{
    void SG_SetSkin(UnityEngine.Component comp, string skinName);
    void SG_SetAnimation(UnityEngine.Component comp, int trackIndex, string animationName, bool loop);
    void SG_AddAnimation(UnityEngine.Component comp, int trackIndex, string animationName, bool loop, float delay);
    string SG_GetAnimName(UnityEngine.Component comp, int trackIndex);
    void SG_AddEvent(UnityEngine.Component comp, SpineEventDelegate evt);
    void SG_AddComplete(UnityEngine.Component comp, SpineCompleteDelegate complete);
    void SA_SetSkin(UnityEngine.Component comp, string skinName);
    void SA_SetAnimation(UnityEngine.Component comp, int trackIndex, string animationName, bool loop);
    void SA_AddAnimation(UnityEngine.Component comp, int trackIndex, string animationName, bool loop, float delay = 0f);
    void SA_ClearTracks(UnityEngine.Component comp);
    void SA_SetToSetupPose(UnityEngine.Component comp);
    void SA_AddComplete(UnityEngine.Component comp, SpineCompleteDelegate complete);
}

public interface IBridgeUI
{
    string GetCurrentPetHeadSkin();
    BrPlayModel GetCurrentPlayModel();
    int GetCurrentLevelId();
    int GetLevelLoseTimes(int levelId);
    int GetLevelPlayTimes(int levelId);
    bool HasCrown(int levelId);
    UnityEngine.Sprite GetCollectSpr(int taskId);
    BrLevelData GetLevelData(int levelId);
    BrProp[] GetProps();
    BrProp[] GetActivityProps();
    BrProp GetGameProps(BrPropId propId);
    int GetRebornExtraStep();
    double GetExpiredDate(BrPropId propId);
    bool UseProp(BrPropId propId);
    void ShowBuyProp(BrPropId propId, BrVoidCallBack callback);
    void PlayMusic(UnityEngine.AudioClip clip = null);
    void StopMusic();
    /// <summary>
    /// Both parameters are optional: clip defaults to null, as in PlayMusic, and volume defaults to
    /// 1f.
    /// </summary>
    void PlaySound(UnityEngine.AudioClip clip = null, float volume = 1f);
    bool IsMusicOn();
    bool IsSoundOn();
    void SwitchMusic(bool on);
    void SwitchSound(bool on);
    void GotoLobby();
    /// <summary>
    /// This mirrors IBridgeGame.OnUIEvent, and param again defaults to null.
    /// </summary>
    void OnGameEvent(BrGameEvent gEvent, string param = null);
    int GetBannerAppearLevel();
}

public interface ILeaderboard
{
    string CellIdentifier();
    LeaderboardCell InstantiateLeaderboardCell();
    float CellHeightForIndex(UITableView tableview, int index);
    void Retry();
}

public interface LoadingTransitionDelegate
{
    void OnEnter();
}

/// <summary>
/// ToJsonData and SetJsonData form a pair for turning an object into LitJson data and filling it
/// back from that data.
/// </summary>
public interface SaIJson
{
    LitJson.JsonData ToJsonData();
    void SetJsonData(LitJson.JsonData data);
}

public interface SaIModule
{
    int GetCoins();
    void SetCoins(int coins);
    int GetHearts();
    void SetHearts(int hearts);
    int GetMaxHearts();
    int GetMaxHeartsToday();
    void ShowMessageBox(string message);
    void PlaySoundClick();
    void PlaySoundClose();
    void PlaySoundCheck();
}

public interface SaIPlatformAcc
{
    bool IsLogin();
    string GetToken();
    void Login();
    void Logout();
    void FetchFriends(int picWidth, int picHeight);
    void SendRequest(string title, string message, string recipients, SaGameRequestFilter filter);
    void Invite(string appLink, string imageURL);
    void Share(string title, string content, string image, string link);
}

public interface UIIAPDeleteInterface
{
    void ResetData(UITableViewCell cell);
}

public interface UITableViewDataSource
{
    /// <summary>
    /// NumberOfCells returns a uint but CellForIndex takes an int index, so turning a count into an
    /// index needs a cast.
    /// </summary>
    uint NumberOfCells(UITableView tableview);
    UITableViewCell CellForIndex(UITableView tableview, int index);
}

public interface UITableViewDelegate
{
    float HeightForIndex(UITableView tableview, int index);
    void OnScrollChanged(UnityEngine.Vector2 pos);
}
