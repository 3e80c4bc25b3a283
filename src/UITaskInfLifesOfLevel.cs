/*
 * Level-based infinite-life daily task with id 110 granting InfiLife. Its start and app-launch
 * notifications skip the new-element panel and open the infinity life panel at once with the max
 * stage level. They pass StartTask, so the panel can enter a waiting task, and the matching stored
 * callback to run on close. End progress opens the same panel in its other mode, with one level
 * lower and no start action.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITaskInfLifesOfLevel : UITaskInfPropsOfLevel
{
    //==========================================================================
    public UITaskInfLifesOfLevel()
    {
        // 每日栏显示任务名
        this.taskId = 110;
        this.taskName = "InfiniteLifesLevel";
    }

    public override void SetTestConfig()
    {
        List<int> Levels = new List<int>() { 1, 5, 5 };
        List<int> Bonus = new List<int>() { 30, 45, 60 };
        // 12 becomes 43200 in the base; levels 1,5,5 pair by index with bonuses 30,45,60.
        this.SetConfig(12, 0, Levels, Bonus);
    }

    public static UITaskInfLifesOfLevel Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(110) as UITaskInfLifesOfLevel; }
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiLife;
    }

    /// <summary>
    /// Logs the local position of each child of the scene object named EventTaskPanel.
    /// </summary>
    private void showPos()
    {
        GameObject tempObj = GameObject.Find("EventTaskPanel");
        for (int i = 0; i != tempObj.transform.childCount; i++)
        {
            Debug.Log(tempObj.transform.GetChild(i).localPosition);
        }
    }

    // stat notification
    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 17);
        ShowTaskPanel();
    }

    private void ShowTaskPanel()
    {
        // false selects the notification mode, in contrast to true in ShowEndProgressUI.
        SaUIMgr.Current.ShowInfinityLifePanel(false, UIUserDatasMgr.getMaxStageLevel(), StartTask, ShowStartNotificationUICallback);
    }

    public void StartTask()
    {
        // Enters only from WaitTask, so a repeated StartTask from the panel does nothing once the
        // task is running.
        if (GetTaskStep() == (int)Steps.WaitTask)
        {
            EnterTask();
        }
    }

    void ShowStartNotificationUICallback()
    {
        this.showStartNotificationUICallback();
    }

    // app start notification
    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 17);
        ShowAppLaunchNotificationUICall();
    }

    private void ShowAppLaunchNotificationUICall()
    {
        SaUIMgr.Current.ShowInfinityLifePanel(false, UIUserDatasMgr.getMaxStageLevel(), StartTask, ShowAppLaunchNotificationUIFinished);
    }


    void ShowAppLaunchNotificationUIFinished()
    {
        this.showAppLaunchNotificationUICallback();
    }

    // end process
    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // Passes the max stage level minus one, so 30 becomes 29, and null for the start action.
        SaUIMgr.Current.ShowInfinityLifePanel(true, UIUserDatasMgr.getMaxStageLevel() - 1, null, this.ShowEndProgressUIEndCallback);
    }

    void ShowEndProgressUIEndCallback()
    {
        this.showEndProgressUICallback();
    }
}
