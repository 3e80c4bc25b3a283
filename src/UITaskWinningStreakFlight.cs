/*
 * Sets up the level-rush task with id 102, whose streak rewards are the four WinningPlanePack
 * props, one per record from 1 to 4. UITaskLevelRush drives the task flow; this subclass adds the
 * plane panel and animation through SaUIMgr and hands completion back through the base class's
 * stored callbacks. The challenge-chance count picks the icons: with zero chances the task icon is
 * used, otherwise the TaskLife progress icon. When the task ends, ClearData removes the four packs
 * from both the potion list and the user's potion counts.
 */
using System.Collections.Generic;
using UnityEngine;

// 挑战一定关卡范围内连续胜利几次
//
public class UITaskWinningStreakFlight : UITaskLevelRush
{
    public UITaskWinningStreakFlight()
    {
        taskId = 102;
        taskName = "WinningStreakFlight";
        taskMinLevel = 65535;
        isCountDown = true;
        streakItem = UITaskItem.WinningStreakFlight;
    }

    override public void SetTestConfig()
    {
        // 60 * 11 evaluates to 660, which is passed to SetConfig for test runs.
        SetConfig(60 * 11);
    }

    static public UITaskWinningStreakFlight Current
    {
        get
        {
            // Looks up the same id 102 that the constructor assigns; the as-cast yields null if
            // the task registered under 102 is not of this type.
            return UITasksMgr.GetInstance().GetTaskById(102) as UITaskWinningStreakFlight;
        }
    }

    // PowUP 相关 spec-36119
    public override bool hasGamePropsPrepareUI
    {
        get
        {
            // True only when at least one of the four plane packs is in the in-use potion list; a
            // null list counts as none.
            List<BrPropId> potionList = UIDatasMgr.GetInstance().GetUsePotion();
            if (potionList == null)
            {
                return false;
            }
            foreach (BrPropId id in potionList)
            {
                if (id == BrPropId.WinningPlanePack1 ||
                    id == BrPropId.WinningPlanePack2 ||
                    id == BrPropId.WinningPlanePack3 ||
                    id == BrPropId.WinningPlanePack4)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override GameObject GetTaskIconObject()
    {
        GameObject iconObject = UITasksData.GetInstance().GenDetainmentObjByTaskName(taskName);
        // Shows remaining chances plus one over the total, so 2 remaining of 4 reads "3/4", and
        // the bar below fills to 0.75.
        iconObject.transform.Find("InfoSide/times").GetComponent<UnityEngine.UI.Text>().text = (GetRemainderChallengeChances() + 1) + "/" + GetChallengeChances();
        iconObject.transform.Find("InfoSide/Image").GetComponent<UnityEngine.UI.Image>().fillAmount = ((float)(GetRemainderChallengeChances() + 1) / (float)(GetChallengeChances()));
        return iconObject;
    }

    public override Sprite GetTaskIcon()
    {
        // The task icon is returned only when there are no challenge chances; otherwise this
        // returns null.
        if (GetChallengeChances() == 0)
            return UITasksData.GetInstance().GetTaskIconByTaskName(taskName);

        return null;
    }

    public override Sprite GetTaskProgressItemIcon()
    {
        // Any nonzero chance count switches the progress item to the TaskLife icon instead of the
        // plane streak icon.
        if (GetChallengeChances() != 0)
        {
            return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.TaskLife);
        }
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.WinningStreakFlight);
    }
    
    // 显示 Task 开始通知
    public override void ShowStartNotificationUI( UITask.TaskProcessFinishedCallback finishedCallback )
    {
        base.ShowStartNotificationUI(finishedCallback);
        // The base call runs first, then the plane panel opens in start mode (isEndProgress
        // false), and the lambda passes the panel's completion on to the caller.
        SaUIMgr.Current.ShowWinningStreakFlightPanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */false);
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        SaUIMgr.Current.ShowWinningStreakFlightPanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */false);
    }


    // PowUP 相关 spec-36119
    override public void ShowGamePropsPrepareUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowGamePropsPrepareUI(finishedCallback);

        // The animation's completion is sent through ShowGamePropsPrepareUIFinished to the base
        // class's showGamePropsPrepareUICallback, not to finishedCallback directly.
        SaUIMgr.Current.ShowWinningStreakFlightAnimation(ShowGamePropsPrepareUIFinished);
    }

    void ShowGamePropsPrepareUIFinished()
    {
        showGamePropsPrepareUICallback();
    }

    public override void ShowEndProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        // The same panel is opened with isEndProgress true, and its completion goes to
        // showEndProgressUICallback.
        SaUIMgr.Current.ShowWinningStreakFlightPanel(ShowEndProgressUIEndCallback, true);
    }

    void ShowEndProgressUIEndCallback()
    {
        showEndProgressUICallback();
    }

	/// <summary>
	/// 任务进行完成后需要清除的数据
	/// </summary>
    override protected void ClearData()
    {
        // The base cleanup runs first; then each plane pack is removed from the potion list and
        // its user count is set to 0, so hasGamePropsPrepareUI has no pack to find there.
        base.ClearData();
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningPlanePack1);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningPlanePack2);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningPlanePack3);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningPlanePack4);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningPlanePack1, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningPlanePack2, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningPlanePack3, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningPlanePack4, 0);
    }

    public override int GetMaxLimited()
    {
        // Four records, matching the four packs GetPropIdOfRecord hands out.
        return 4;
    }

    public override BrPropId GetPropIdOfRecord(int record)
    {
        // Records 1 to 3 map to packs 1 to 3; every other value, including 0, negatives and
        // anything above 4, falls through to Pack4.
        if (record == 1)
        {
            return BrPropId.WinningPlanePack1;
        }
        else if (record == 2)
        {
            return BrPropId.WinningPlanePack2;
        }
        else if (record == 3)
        {
            return BrPropId.WinningPlanePack3;
        }
        else
        {
            return BrPropId.WinningPlanePack4;
        }
    }

    public override string GetDisplayName()
    {
        return "Pup Pilot";
    }
}
