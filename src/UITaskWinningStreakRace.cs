/*
 * Sets up the level-rush task with id 101, a racing streak whose four WinningCarPack props reward
 * records 1 to 4. WinningStreakRacePanel, below, reads this task through Current for its chances,
 * step, countdown and record, and calls GetPropIdOfRecord to fill each reward cell. Notifications
 * and the end-of-progress view open the race panel through SaUIMgr; the prop-prepare step plays
 * the race animation. ClearData removes the car packs from the potion list and zeroes their user
 * counts when the task ends.
 */
using System.Collections.Generic;
using UnityEngine;

// 挑战一定关卡范围内连续胜利几次
//
public class UITaskWinningStreakRace : UITaskLevelRush
{

    /// <summary>
    /// SetDefaultConfig passes this to SetConfig, while SetTestConfig passes 56 * 10 = 560.
    /// </summary>
    public const int kDefaultConfigTime = 10800;

    public UITaskWinningStreakRace()
    {
        taskId = 101;
        taskName = "WinningStreakRace";
        isCountDown = true;
        streakItem = UITaskItem.WinningStreakRace;
    }

    override public void SetTestConfig()
    {
        SetConfig(56 * 10);
    }

    override public void SetDefaultConfig()
    {
        SetConfig(kDefaultConfigTime);
    }

    static public UITaskWinningStreakRace Current
    {
        get
        {
            // Id 101 matches the constructor; the race panel calls this getter every time it needs
            // the task, and the as-cast gives null if a different type holds that id.
            return UITasksMgr.GetInstance().GetTaskById(101) as UITaskWinningStreakRace;
        }
    }

    // PowUP 相关 spec-36119
    public override bool hasGamePropsPrepareUI
    {
        get
        {
            // True as soon as any car pack is in the in-use potion list; a null list returns
            // false.
            List<BrPropId> potionList = UIDatasMgr.GetInstance().GetUsePotion();
            if (potionList == null)
            {
                return false;
            }
            foreach (BrPropId id in potionList)
            {
                if (id == BrPropId.WinningCarPack1 ||
                    id == BrPropId.WinningCarPack2 ||
                    id == BrPropId.WinningCarPack3 ||
                    id == BrPropId.WinningCarPack4)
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
        // Shows remaining plus one over total chances, e.g. 1 remaining of 4 gives "2/4" and a 0.5
        // fill; the race panel instead shows the remaining count itself.
        iconObject.transform.Find("InfoSide/times").GetComponent<UnityEngine.UI.Text>().text = (GetRemainderChallengeChances() + 1) + "/" + GetChallengeChances(); 
        iconObject.transform.Find("InfoSide/Image").GetComponent<UnityEngine.UI.Image>().fillAmount = ((float)(GetRemainderChallengeChances() + 1) / (float)(GetChallengeChances()));
        return iconObject;
    }

    public override Sprite GetTaskIcon()
    {
        // Only a zero chance count gets the task icon; otherwise the result is null.
        if (GetChallengeChances() == 0)
            return UITasksData.GetInstance().GetTaskIconByTaskName(taskName);

        return null;
    }

    public override Sprite GetTaskProgressItemIcon()
    {
        // With chances the progress item is the TaskLife icon; without them it is the race streak
        // icon.
        if (GetChallengeChances() != 0)
        {
            return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.TaskLife);
        }
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.WinningStreakRace);
    }

    // 显示 Task 开始通知
    public override void ShowStartNotificationUI( UITask.TaskProcessFinishedCallback finishedCallback )
    {
        base.ShowStartNotificationUI(finishedCallback);

        // After the base call, the race panel opens with isEndProgress false, and its close
        // callback passes completion to finishedCallback.
        SaUIMgr.Current.ShowWinningStreakRacePanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */ false);
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        // The app-launch notification opens the same start-mode race panel.
        SaUIMgr.Current.ShowWinningStreakRacePanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */false);
    }

    // PowUP 相关 spec-36119
    override public void ShowGamePropsPrepareUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowGamePropsPrepareUI(finishedCallback);

        // The animation finish goes through ShowGamePropsPrepareUIFinished to
        // showGamePropsPrepareUICallback, after the base call has run.
        SaUIMgr.Current.ShowWinningStreakRaceAnimation(ShowGamePropsPrepareUIFinished);
    }

    void ShowGamePropsPrepareUIFinished()
    {
        showGamePropsPrepareUICallback();
    }

    public override void ShowEndProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        // End-progress mode (true) opens the race panel; its completion goes to
        // showEndProgressUICallback.
        SaUIMgr.Current.ShowWinningStreakRacePanel(ShowEndProgressUIEndCallback, true);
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
        // The base class clears its data first; then each car pack is removed from the potion list
        // and its user count is reset to 0.
        base.ClearData();
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningCarPack1);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningCarPack2);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningCarPack3);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningCarPack4);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningCarPack1, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningCarPack2, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningCarPack3, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningCarPack4, 0);
    }

    public override int GetMaxLimited()
    {
        // Four records, matching the four car packs.
        return 4;
    }

    public override BrPropId GetPropIdOfRecord(int record)
    {
        // Records 1 to 3 get packs 1 to 3; any other value gets Pack4, which is what the race
        // panel's cells receive for records above 3.
        if (record == 1)
        {
            return BrPropId.WinningCarPack1;
        }
        else if (record == 2)
        {
            return BrPropId.WinningCarPack2;
        }
        else if (record == 3)
        {
            return BrPropId.WinningCarPack3;
        }
        else
        {
            return BrPropId.WinningCarPack4;
        }
    }

    public override string GetDisplayName()
    {
        return "Racing Rush";
    }
}
