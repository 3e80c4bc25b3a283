/*
 * Defines the motorbike winning-streak task, a level-rush task registered under id 111 that runs
 * as a countdown. Its time limit is set through SetConfig, and icons and progress images are
 * chosen from the number of challenge chances. Four WinningMotobikePack potion ids tie the class
 * together: their presence in the in-use list turns on the prepare UI, streak records 1 to 4 map
 * onto them, and ClearData removes them at the end. Each notification hands off to a SaUIMgr panel
 * or animation, whose completion calls the caller's callback or an inherited callback field.
 */
using System.Collections.Generic;
using UnityEngine;

// 挑战一定关卡范围内连续胜利几次
//
public class UITaskWinningStreakMotorbike : UITaskLevelRush
{
    public const int kDefaultConfigTime = 10800;

    public UITaskWinningStreakMotorbike()
    {
        // This id must stay equal to the 111 that Current looks up, or Current will not find this
        // task.
        taskId = 111;
        taskName = "WinningStreakMotorbike";
        isCountDown = true;
        streakItem = UITaskItem.WinningStreakMotorbike;
    }

    override public void SetTestConfig()
    {
        // 56 * 10 gives 560, a much shorter limit than the 10800 default, for test runs.
        SetConfig(56 * 10);
    }

    override public void SetDefaultConfig()
    {
        SetConfig(kDefaultConfigTime);
    }

    static public UITaskWinningStreakMotorbike Current
    {
        get
        {
            // The as cast yields null when no task is registered under 111 or when that task is of
            // another type.
            return UITasksMgr.GetInstance().GetTaskById(111) as UITaskWinningStreakMotorbike;
        }
    }

    // PowUP 相关 spec-36119
    public override bool hasGamePropsPrepareUI
    {
        get
        {
            List<BrPropId> potionList = UIDatasMgr.GetInstance().GetUsePotion();
            // A missing potion list is treated as having no motorbike pack, so the prepare UI is
            // skipped.
            if (potionList == null)
            {
                return false;
            }
            foreach (BrPropId id in potionList)
            {
                // Any one of the four pack ids in the in-use list is enough to show the prepare
                // UI.
                if (id == BrPropId.WinningMotobikePack1 ||
                    id == BrPropId.WinningMotobikePack2 ||
                    id == BrPropId.WinningMotobikePack3 ||
                    id == BrPropId.WinningMotobikePack4)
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
        // The label shows the remaining chances plus one over the total, for example 2 remaining
        // of 4 gives "3/4", and the next line fills the image to 3/4 = 0.75.
        iconObject.transform.Find("InfoSide/times").GetComponent<UnityEngine.UI.Text>().text = (GetRemainderChallengeChances() + 1) + "/" + GetChallengeChances();
        iconObject.transform.Find("InfoSide/Image").GetComponent<UnityEngine.UI.Image>().fillAmount = ((float)(GetRemainderChallengeChances() + 1) / (float)(GetChallengeChances()));
        return iconObject;
    }

    public override Sprite GetTaskIcon()
    {
        // A plain sprite is returned only when there are no challenge chances, otherwise null.
        if (GetChallengeChances() == 0)
            return UITasksData.GetInstance().GetTaskIconByTaskName(taskName);

        return null;
    }

    public override Sprite GetTaskProgressItemIcon()
    {
        // While challenge chances exist, the life item icon is shown in place of the streak item
        // icon.
        if (GetChallengeChances() != 0)
        {
            return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.TaskLife);
        }
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.WinningStreakMotorbike);
    }

    // 显示 Task 开始通知
    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        // The base step runs first, then the panel opens as a start notice (isEndProgress false)
        // and calls finishedCallback when it closes.
        SaUIMgr.Current.ShowWinningStreakMotorbikePanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */ false);
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        SaUIMgr.Current.ShowWinningStreakMotorbikePanel(() =>
        {
            finishedCallback();
        }, /* isEndProgress */ false);
    }

    // PowUP 相关 spec-36119
    override public void ShowGamePropsPrepareUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowGamePropsPrepareUI(finishedCallback);

        // When the animation ends, control returns through ShowGamePropsPrepareUIFinished to the
        // inherited prepare callback.
        SaUIMgr.Current.ShowWinningStreakMotorbikeAnimation(ShowGamePropsPrepareUIFinished);
    }

    void ShowGamePropsPrepareUIFinished()
    {
        showGamePropsPrepareUICallback();
    }

    public override void ShowEndProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        // The same panel is opened here in end-progress mode, and its close calls the inherited
        // end-progress callback.
        SaUIMgr.Current.ShowWinningStreakMotorbikePanel(ShowEndProgressUIEndCallback, true);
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
        base.ClearData();
        // For each of the four pack ids, the in-use entry is deleted and the user's stored count
        // is set to zero.
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningMotobikePack1);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningMotobikePack2);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningMotobikePack3);
        UIDatasMgr.GetInstance().DeletePotionById(BrPropId.WinningMotobikePack4);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningMotobikePack1, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningMotobikePack2, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningMotobikePack3, 0);
        UIUserDatasMgr.GetInstance().SetPotionCountById(BrPropId.WinningMotobikePack4, 0);
    }

    public override int GetMaxLimited()
    {
        // The limit of 4 matches the four pack ids that GetPropIdOfRecord returns.
        return 4;
    }

    public override BrPropId GetPropIdOfRecord(int record)
    {
        // Records 1 to 3 map to packs 1 to 3, and any other value, including 0, negative numbers
        // or numbers above 4, falls through to pack 4.
        if (record == 1)
        {
            return BrPropId.WinningMotobikePack1;
        }
        else if (record == 2)
        {
            return BrPropId.WinningMotobikePack2;
        }
        else if (record == 3)
        {
            return BrPropId.WinningMotobikePack3;
        }
        else
        {
            return BrPropId.WinningMotobikePack4;
        }
    }

    public override string GetDisplayName()
    {
        // The shown name is fixed and does not depend on taskName.
        return "Courier Rush";
    }
}
