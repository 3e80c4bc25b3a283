using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game side of the bridge: reads the running level (CRMgrGame, CRMrgGameTask) for the UI and
/// loads the game scene "GameScene".
/// </summary>
public class SaGameBridgeImp : IBridgeGame
{
    public const string kGameScene = "GameScene";

    // In-game boosters in the order of CRMrgGameTask.PropObj.
    static readonly BrPropId[] sGameProps = { BrPropId.GHammer, BrPropId.GTrain, BrPropId.GRocket, BrPropId.GBombColors, BrPropId.GBombArea };

    static SaGameBridgeImp sInstance = null;

    public static SaGameBridgeImp Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new SaGameBridgeImp();
            }
            return sInstance;
        }
    }

    public string GetGameSceneName()
    {
        return kGameScene;
    }

    /// <summary>
    /// The prefab of the level about to be played.
    /// </summary>
    public string[] GetPreloadResources()
    {
        bool initOpti = false;
        bool dropOpti = false;
        return new string[] { CRMgrGame.GetLevelPath(ref initOpti, ref dropOpti) };
    }

    public BrGameState GetGameState()
    {
        return CRMgrGame.Instance != null ? CRMgrGame.Instance.brGameState : BrGameState.Init;
    }

    public long GetScore()
    {
        return CRMgrGame.Instance.gameScore;
    }

    public uint[] GetScoreArray()
    {
        return CRMrgGameTask.Instance.antiCheatList.ToArray();
    }

    /// <summary>
    /// 1 to 3 by the level's star scores; a passed level has at least 1 star.
    /// </summary>
    public int GetStars()
    {
        BrLevelData data = CRMgrGame.Instance.brLevelData;
        int score = CRMgrGame.Instance.gameScore;
        if (score >= data.threeStarScore)
        {
            return 3;
        }
        if (score >= data.twoStarScore)
        {
            return 2;
        }
        if (score >= data.oneStarScore || IsPass())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Every goal reached; classic rounds have no goals to pass.
    /// </summary>
    public bool IsPass()
    {
        return !GUtils.IsClassicMode() && CRMrgGameTask.Instance.IsTaskCompleteDelay();
    }

    public int[] GetCollectedNums()
    {
        CRMrgGameTask task = CRMrgGameTask.Instance;
        int[] nums = new int[task.needNum.Count];
        Array.Copy(task.getTaskElementNum, nums, nums.Length);
        return nums;
    }

    public int GetCollectedElements()
    {
        return CRMrgGameTask.Instance.collectNum;
    }

    public bool IsInitOpt()
    {
        return CRMgrGame.Instance.isInitOpti;
    }

    public bool IsDropOpt()
    {
        return CRMgrGame.Instance.isDropOpti;
    }

    public int GetMoves()
    {
        return CRMrgGameTask.Instance.moveCount;
    }

    public int GetRemainMoves()
    {
        return CRMrgGameTask.Instance.totleCount;
    }

    /// <summary>
    /// In-game boosters whose unlimited time is running.
    /// </summary>
    public BrPropId[] GetInfiProps()
    {
        List<BrPropId> props = new List<BrPropId>();
        foreach (BrPropId propId in sGameProps)
        {
            if (GUtils.IsPropInfi(propId))
            {
                props.Add(propId);
            }
        }
        return props.ToArray();
    }

    /// <summary>
    /// In-game boosters whose button is shown on this level; outside a level (the pet chest) all of
    /// them, as every level shows all five.
    /// </summary>
    public BrPropId[] GetOpenedProps()
    {
        if (CRMrgGameTask.Instance == null)
        {
            return (BrPropId[])sGameProps.Clone();
        }
        List<BrPropId> props = new List<BrPropId>();
        GameObject[] objs = CRMrgGameTask.Instance.PropObj;
        for (int i = 0; i < sGameProps.Length && i < objs.Length; i++)
        {
            if (objs[i] != null && objs[i].activeInHierarchy)
            {
                props.Add(sGameProps[i]);
            }
        }
        return props.ToArray();
    }

    public GameObject GetCrownGO()
    {
        return CRMrgGameTask.Instance.crownGO;
    }

    public GameObject GetPropGO(BrPropId propId)
    {
        return CRMrgGameTask.Instance.PropObj[Array.IndexOf(sGameProps, propId)];
    }

    public void LoadGameScene()
    {
        SaLoadingTransition.GetInstance().TransitionSceneAsync(kGameScene);
    }

    /// <summary>
    /// Continue: a bought continue on a lost level (param, for classic rounds, names the
    /// BrRebornType). QuitGame: the level is left for the map.
    /// </summary>
    public void OnUIEvent(BrUIEvent uiEvent, string param = null)
    {
        if (uiEvent == BrUIEvent.Continue)
        {
            if (GUtils.IsClassicMode())
            {
                BrRebornType rebornType = string.IsNullOrEmpty(param) ? BrRebornType.NoReborn : (BrRebornType)Enum.Parse(typeof(BrRebornType), param);
                CRMgrGame.Instance.ClassicReborn(rebornType);
            }
            else
            {
                CRMgrGame.Instance.ResurrectionSuccess();
            }
        }
        else if (uiEvent == BrUIEvent.QuitGame)
        {
            BridgeMgr.Instance.UIBridgeImp.GotoLobby();
        }
    }
}
