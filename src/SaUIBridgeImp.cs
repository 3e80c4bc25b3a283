using System.Collections.Generic;
using UnityEngine;
using DG;

/// <summary>
/// The UI side of the bridge: answers the level with the player's data (UIUserDatasMgr, UIDatasMgr,
/// SaUiRewardMgr), plays sounds through SaSFX and, on the game's events, runs the panels around a
/// level through SaUIMgr: the goal panel at the start, the continue offer when moves or time run
/// out, the win and result panels, the quit confirmation, and the way back to the map.
/// </summary>
public class SaUIBridgeImp : IBridgeUI
{
    static SaUIBridgeImp sInstance = null;

    public static SaUIBridgeImp Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new SaUIBridgeImp();
            }
            return sInstance;
        }
    }

    // The level was being played for the first time when it started.
    bool bFirstPlay;

    #region data
    public string GetCurrentPetHeadSkin()
    {
        return UIUserDatasMgr.GetCurrentPetHeadSkin();
    }

    public BrPlayModel GetCurrentPlayModel()
    {
        return UIUserDatasMgr.GetInstance().GetPlayMode();
    }

    public int GetCurrentLevelId()
    {
        return UIUserDatasMgr.GetCurrentStageLevel();
    }

    public int GetLevelLoseTimes(int levelId)
    {
        return UIUserDatasMgr.GetLevelLoseTimes(levelId);
    }

    public int GetLevelPlayTimes(int levelId)
    {
        return UIUserDatasMgr.getLevelPlayTimes(levelId);
    }

    /// <summary>
    /// A crown is won on a level's first play.
    /// </summary>
    public bool HasCrown(int levelId)
    {
        return UIUserDatasMgr.GetLevelIsFirstPlay(levelId);
    }

    /// <summary>
    /// CRBridgeData.collects[taskId] names the icon of goal taskId.
    /// </summary>
    public Sprite GetCollectSpr(int taskId)
    {
        return CRBridgeData.Current.GetCollectSpr(taskId);
    }

    public BrLevelData GetLevelData(int levelId)
    {
        return UIDatasMgr.GetInstance().GetUILevelById(levelId);
    }

    /// <summary>
    /// The start boosters chosen for this level, one entry per booster with its count (an event
    /// pack as the boosters it holds, and the booster the start panel's full-screen ad won); null
    /// when none is chosen.
    /// </summary>
    public BrProp[] GetProps()
    {
        List<BrPropId> ids = new List<BrPropId>();
        foreach (BrPropId id in UIDatasMgr.GetInstance().GetUsePotion() ?? ids)
        {
            if (id.IsEventProp()) ids.AddRange(id.Contents().ConvertAll(p => p.propId));
            else ids.Add(id);
        }
        bool hasTool = false;
        BrPropId tool = UITaskStartGameTools.Current.GetGameStartAdTool(ref hasTool);
        if (hasTool) ids.Add(tool);
        return Group(ids);
    }

    /// <summary>
    /// Unlimited boosters won in events whose time is still running.
    /// </summary>
    public BrProp[] GetActivityProps()
    {
        List<BrPropId> ids = new List<BrPropId>();
        foreach (PropSaveInfo info in SaUiRewardMgr.Current.localProps)
        {
            if (info.bActivity && !GUtils.IsExpired(GetExpiredDate(info.propId)))
            {
                ids.Add(info.propId);
            }
        }
        return Group(ids);
    }

    public BrProp GetGameProps(BrPropId propId)
    {
        return new BrProp(propId, SaUiRewardMgr.Current.getCountByPropId(propId));
    }

    public int GetRebornExtraStep()
    {
        return UIDatasMgr.GetInstance().GetRebornStep();
    }

    /// <summary>
    /// End of the prop's unlimited time as a local timestamp; 0 when it has none.
    /// </summary>
    public double GetExpiredDate(BrPropId propId)
    {
        double date = 0;
        double.TryParse(SaUiRewardMgr.Current.GetEndTimeByPropId(propId), out date);
        return date;
    }

    /// <summary>
    /// Takes one from the player's stock of the prop.
    /// </summary>
    public bool UseProp(BrPropId propId)
    {
        int count = SaUiRewardMgr.Current.getCountByPropId(propId);
        if (count <= 0)
        {
            return false;
        }
        SaUiRewardMgr.Current.SetCountByPropId(propId, count - 1);
        DGSta.OnConsumeProp((int)propId, 1, GetCurrentLevelId());
        return true;
    }

    /// <summary>
    /// Offers the prop for coins (BuyToolPanel); callback runs after a purchase.
    /// </summary>
    public void ShowBuyProp(BrPropId propId, BrVoidCallBack callback)
    {
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>(SaConst.kAssetBundlePublicUI, "BuyToolPanel");
        BuyToolPanel panel = UIDialog.NewInstance(prefab, null, true).GetComponent<BuyToolPanel>();
        panel.pageId = SaStaIapPageId.Game;
        panel.buyCallBack = callback;
        panel.SetDataId((int)propId);
    }

    public int GetBannerAppearLevel()
    {
        return SaGameConfig.IsBannerGame() ? 0 : int.MaxValue;
    }

    static BrProp[] Group(List<BrPropId> ids)
    {
        if (ids == null || ids.Count == 0)
        {
            return null;
        }
        List<BrProp> props = new List<BrProp>();
        foreach (BrPropId id in ids)
        {
            int index = props.FindIndex(p => p.propId == id);
            if (index < 0)
            {
                props.Add(new BrProp(id, 1));
            }
            else
            {
                props[index] = new BrProp(id, props[index].propNum + 1);
            }
        }
        return props.ToArray();
    }
    #endregion

    #region sound
    public void PlayMusic(AudioClip clip = null)
    {
        SaSFX.Current.PlayMusic(clip);
    }

    public void StopMusic()
    {
        SaSFX.Current.StopMusic();
    }

    public void PlaySound(AudioClip clip = null, float volume = 1f)
    {
        SaSFX.Current.PlaySound(clip, volume);
    }

    public bool IsMusicOn()
    {
        return SaSFX.IsMusicOn();
    }

    public bool IsSoundOn()
    {
        return SaSFX.IsSoundOn();
    }

    public void SwitchMusic(bool on)
    {
        PlayerPrefs.SetInt("keyAudio", on ? 1 : 0);
        if (on)
        {
            SaSFX.Current.PlayMusic();
        }
        else
        {
            SaSFX.Current.StopMusic();
        }
    }

    public void SwitchSound(bool on)
    {
        PlayerPrefs.SetInt("keySound", on ? 1 : 0);
        if (!on)
        {
            SaSFX.Current.StopSound();
        }
    }
    #endregion

    #region flow
    public void GotoLobby()
    {
        // The map's music again, as the pet scene's way back plays it.
        SaSFX.Current.PlayBGM();
        SaLoadingTransition.GetInstance().TransitionSceneAsync(SaAppMgr.kMapScene);
    }

    public void OnGameEvent(BrGameEvent gEvent, string param = null)
    {
        if (gEvent == BrGameEvent.QuitGame)
        {
            ShowQuit();
            return;
        }
        if (gEvent == BrGameEvent.ProcessProps)
        {
            // The chosen start boosters go onto the board, then play begins.
            CRMgrGame.Instance.shouldSetPotion = true;
            return;
        }
        if (gEvent != BrGameEvent.StateChanged)
        {
            return;
        }
        IBridgeGame game = BridgeMgr.Instance.GameBridgeImp;
        switch (game.GetGameState())
        {
            case BrGameState.Prepare:
                OnPrepare();
                break;
            case BrGameState.Over:
                ShowFail();
                break;
            case BrGameState.Balance:
                if (IsClassic() || game.IsPass())
                {
                    ShowSuccess();
                }
                else
                {
                    RetainGiveUp();
                }
                break;
        }
    }

    bool IsClassic()
    {
        BrPlayModel mode = GetCurrentPlayModel();
        return mode == BrPlayModel.TimeScore || mode == BrPlayModel.DropCollect;
    }

    /// <summary>
    /// Level loaded: a life is spent, the tasks get their start, the goals are shown, then the
    /// board starts.
    /// </summary>
    void OnPrepare()
    {
        int level = GetCurrentLevelId();
        bFirstPlay = UIUserDatasMgr.GetLevelIsFirstPlay(level);
        UIUserDatasMgr.setLevelPlayTimes(level, UIUserDatasMgr.getLevelPlayTimes(level) + 1);
        UITasksMgr.GetInstance().DoGameStartInit();
        UIUserDatasMgr.GetInstance().ReduceOneHeart();
        SaUIMgr.Current.ShowGameTargetPannel(ShowTaskPreIntro);
    }

    void ShowTaskPreIntro()
    {
        UITasksMgr.GetInstance().ShowTaskPreIntro(EnterGame);
    }

    void EnterGame()
    {
        UIUserDatasMgr.SetLevelIsFirstPlay(GetCurrentLevelId(), false);
        CRMgrGame.Instance.ShowTaskDisappear();
    }

    void ShowQuit()
    {
        SaUIMgr.Current.showLoadOutPanel(OnQuitConfirm, null);
    }

    void OnQuitConfirm()
    {
        int level = GetCurrentLevelId();
        UIUserDatasMgr.SetLevelIsFirstPlay(level, false);
        AddLoseTime(level);
        SaUIMgr.Current.ShowGameRetryPannel(ReplayPlayOn, ReplayGiveUp, true);
    }

    void ShowFail()
    {
        if (IsClassic())
        {
            SaUIMgr.Current.ShowContinueClassicPanel(
                () => BridgeMgr.Instance.GameBridgeImp.OnUIEvent(BrUIEvent.Continue, BrRebornType.NoReborn.ToString()),
                (BrRebornType val) => BridgeMgr.Instance.GameBridgeImp.OnUIEvent(BrUIEvent.Continue, val.ToString()));
        }
        else
        {
            UIDatasMgr.GetInstance().SetRebornStep(0);
            UIDatasMgr.GetInstance().ClearUsePotion();
            SaUIMgr.Current.SetContinueSuccedPanel(FailedPlayOn, FailedGiveUp);
        }
    }

    /// <summary>
    /// A continue was bought: the game adds the moves and boosters.
    /// </summary>
    void FailedPlayOn()
    {
        BridgeMgr.Instance.GameBridgeImp.OnUIEvent(BrUIEvent.Continue);
    }

    void FailedGiveUp()
    {
        if (UIUserDatasMgr.GetInstance().HasExitConfirmPannel())
        {
            SaUIMgr.Current.ShowExitConfirmPanel(RetainPlayOn, RetainGiveUp);
        }
        else
        {
            RetainGiveUp();
        }
    }

    void RetainPlayOn()
    {
        SaUIMgr.Current.SetContinueSuccedPanel(FailedPlayOn, FailedGiveUp);
    }

    void RetainGiveUp()
    {
        int level = GetCurrentLevelId();
        UITasksMgr.GetInstance().LevelFailedProcess();
        UIUserDatasMgr.SetLevelIsFirstPlay(level, false);
        AddLoseTime(level);
        DGSta.OnLevelEnd(level, false, BridgeMgr.Instance.GameBridgeImp.GetMoves(), string.Empty);
        SaUIMgr.Current.ShowGameRetryPannel(ReplayPlayOn, ReplayGiveUp, false);
    }

    static void AddLoseTime(int level)
    {
        UIUserDatasMgr.SetLevelLoseTimes(level, UIUserDatasMgr.GetLevelLoseTimes(level) + 1);
    }

    void ReplayGiveUp()
    {
        GotoLobby();
    }

    void ReplayPlayOn()
    {
        SaUIMgr.Current.SetGameTaskFBPanel(ReplayGiveUp, GetCurrentLevelId());
    }

    void ShowSuccess()
    {
        IBridgeGame game = BridgeMgr.Instance.GameBridgeImp;
        if (IsClassic())
        {
            BrPlayModel mode = GetCurrentPlayModel();
            UIUserDatasMgr.SaveClassicScore(mode, (int)game.GetScore(), game.GetScoreArray());
            SaUIMgr.Current.ShowClassicEndPanel(GotoLobby, game.LoadGameScene);
            return;
        }

        UIUserDatasMgr.GetInstance().WinAddOneHeart();
        int level = GetCurrentLevelId();
        int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();
        if (bFirstPlay)
        {
            UIUserDatasMgr.setGoldByLevel(level, true);
        }
        // The saved win fetches the chapter's board, whose cache the crown board after the win shows.
        SaFBData.Current.eventLevelDataUpdate -= OnLevelDataUpdate;
        SaFBData.Current.eventLevelDataUpdate += OnLevelDataUpdate;
        UIUserDatasMgr.SaveGameLevelData(level, game.GetStars(), (int)game.GetScore(), bFirstPlay);
        DGSta.OnLevelEnd(level, true, game.GetMoves(), string.Empty);
        UITasksMgr.GetInstance().LevelCompletedProcess();
        if (level == maxStageLevel)
        {
            UITasksMgr.GetInstance().OnLevelUp();
        }
        // The win panel plays the win full-screen ad when the remote config asks for one.
        UIUserDatasMgr.showFullAtGameEnd = SaGameConfig.IsFullAdWin();
        SaUIMgr.Current.showWinGetCrownPanel(ShowTaskMajorBonus, false);
    }

    void OnLevelDataUpdate(bool success)
    {
        SaFBData.Current.eventLevelDataUpdate -= OnLevelDataUpdate;
        if (success)
        {
            SaFBData.Current.ChapterLeaderBoard(UIUserDatasMgr.GetStageIdByLevel(GetCurrentLevelId()));
        }
    }

    void ShowTaskMajorBonus()
    {
        UITasksMgr.GetInstance().ShowTaskMajorBonus(ShowGameRecord);
    }

    void ShowGameRecord()
    {
        IBridgeGame game = BridgeMgr.Instance.GameBridgeImp;
        SaUIMgr.Current.showGameAccountFBPanel(game.GetStars(), (int)game.GetScore(), bFirstPlay, ShowTaskMinorBonus, GotoLobby);
    }

    void ShowTaskMinorBonus()
    {
        UITasksMgr.GetInstance().ShowTaskMinorBonus(ShowTasksRecord);
    }

    void ShowTasksRecord()
    {
        UITasksMgr.GetInstance().ShowTaskRecord(BackToGame);
    }

    /// <summary>
    /// Up to level 4 (the tutorial levels) a win goes straight on to the next level; later wins
    /// return to the map.
    /// </summary>
    void BackToGame()
    {
        if (UIUserDatasMgr.getMaxStageLevel() > 4)
        {
            GotoLobby();
        }
        else
        {
            UIUserDatasMgr.SetCurrentStageLevel(GetCurrentLevelId() + 1);
            UIUserDatasMgr.SetLastMaxStageLevel(UIUserDatasMgr.getMaxStageLevel());
            BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
        }
    }
    #endregion
}
