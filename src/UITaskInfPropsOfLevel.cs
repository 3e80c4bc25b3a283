/*
 * Base for daily tasks that grant an infinite prop per level reached. SetConfig stores the
 * duration as hours times 3600 and saves the level list and bonus amounts as comma-joined
 * PlayerPrefs strings. After a restart, GetBonusNeededLevels and GetBonus rebuild these lists from
 * the strings on first use and cache them. EnterTask records the accept level and sets the next
 * target to one above the max stage level. LevelCompletedProcess then moves that target up by one
 * each time it is reached and flags the end progress UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日任务： 限时 无限道具 （如锤子） 按关卡发
/// </summary>
public class UITaskInfPropsOfLevel : UIDailyTask
{
    /// <summary>
    /// Set by LevelCompletedProcess and returned by hasEndProgressUI.
    /// </summary>
    protected bool _hasEndProgressUI;
    protected List<int> _bonusLevels;
    /// <summary>
    /// Bonus amounts wrapped as BrProp using this object's GetBonusId.
    /// </summary>
    protected List<BrProp> _bonusTimes;

    //==========================================================================
    public UITaskInfPropsOfLevel()
    {
        this.isCountDown = true;
        this.isRepeat = true;
    }

    public override bool hasEndProgressUI
    {
        get { return _hasEndProgressUI; }
    }

    public override void LevelCompletedProcess()
    {
        var tempLevel = UIUserDatasMgr.getMaxStageLevel();
        // Example: entering at max level 20 gives target 21. When the max reaches 21, the target
        // becomes 22 and the flag is set. Any other max level, lower or skipped past, clears the
        // flag and leaves the target unchanged.
        if (this.GetTaskNextTargetLevel() == tempLevel)
        {
            this.SetTaskNextTargetLevel(tempLevel + 1);
            this._hasEndProgressUI = true;
        }
        else
        {
            this._hasEndProgressUI = false;
        }
    }

    public override void SetConfig(int time, int chances, List<int> arg1 = null, List<int> arg2 = null)
    {
        base.SetConfig(time, chances, arg1, arg2);
        // time is in hours here: 12 is stored as 43200.
        PlayerPrefs.SetInt("Task_" + this.taskId + "_Time", time * 3600);
        this._taskTime = time * 3600;

        var sTemp = string.Empty;
        foreach (int i in arg1)
        {
            sTemp = sTemp + i.ToString() + ",";
        }
        // Levels {1,5,5} build "1,5,5,", and the Substring drops the trailing comma before saving.
        PlayerPrefs.SetString("Task_" + this.taskId + "_Levels", sTemp.Substring(0, sTemp.Length - 1));
        this._bonusLevels = arg1;

        string sTemp2 = string.Empty;
        foreach (int i in arg2)
        {
            sTemp2 = sTemp2 + i.ToString() + ",";
        }
        PlayerPrefs.SetString("Task_" + this.taskId + "_Bonus", sTemp2.Substring(0, sTemp2.Length - 1));
        this._bonusTimes = new List<BrProp>();
        foreach (int i in arg2)
        {
            var prop = new BrProp();
            // Built with the overriding GetBonusId, so each subclass gets its own prop.
            prop.propId = this.GetBonusId();
            prop.propNum = i;
            this._bonusTimes.Add(prop);
        }
        SaAppMgr.SavePrefs();
    }

    public override bool EnterTask()
    {
        var hasEntered = base.EnterTask();
        if (hasEntered)
        {
            this.SetTaskAcceptLevel(UIUserDatasMgr.getMaxStageLevel());
            this.SetTaskNextTargetLevel(UIUserDatasMgr.getMaxStageLevel() + 1);
        }
        return hasEntered;
    }

    private void SetTaskNextTargetLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + this.taskId + "_NextTargetLevel", level);
        SaAppMgr.SavePrefs();
    }

    private int GetTaskNextTargetLevel()
    {
        // Returns 0 until EnterTask has stored a target.
        return PlayerPrefs.GetInt("Task_" + this.taskId + "_NextTargetLevel", 0);
    }

    private void SetTaskAcceptLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + this.taskId + "_AcceptLevel", level);
        SaAppMgr.SavePrefs();
    }

    public int GetTaskAcceptLevel()
    {
        return PlayerPrefs.GetInt("Task_" + this.taskId + "_AcceptLevel", 0);
    }

    public virtual List<int> GetBonusNeededLevels()
    {
        // Parses only when no list is cached; with nothing stored the result stays null.
        if (this._bonusLevels == null)
        {
            string strBonusLevel = PlayerPrefs.GetString("Task_" + this.taskId + "_Levels", string.Empty);
            if (!string.IsNullOrEmpty(strBonusLevel))
            {
                string[] LevelArray = strBonusLevel.Split(',');
                this._bonusLevels = new List<int>();
                foreach (var levelstr in LevelArray)
                {
                    this._bonusLevels.Add(int.Parse(levelstr));
                }
            }
        }

        return this._bonusLevels;
    }

    public virtual BrPropId GetBonusId()
    {
        // Default prop; the subclasses return their own.
        return BrPropId.GHammer;
    }

    public virtual List<BrProp> GetBonus()
    {
        // Same lazy rebuild as GetBonusNeededLevels; each stored amount becomes one prop of
        // GetBonusId.
        if (this._bonusTimes == null)
        {
            string strBonus = PlayerPrefs.GetString("Task_" + this.taskId + "_Bonus", string.Empty);
            if (!string.IsNullOrEmpty(strBonus))
            {
                string[] BonusArray = strBonus.Split(',');
                this._bonusTimes = new List<BrProp>();
                foreach (var bonusstr in BonusArray)
                {
                    var prop = new BrProp();
                    prop.propId = this.GetBonusId();
                    prop.propNum = int.Parse(bonusstr);
                    this._bonusTimes.Add(prop);
                }
            }
        }
        return this._bonusTimes; 
    }
}
