/*
 * Defines the shop task, whose map button and app-launch sale panel appear while the new-player
 * sale or the top sale task has an offer; the launch check also counts the VIP card offer.
 * OnUpdateTime runs at start, after purchases and on return to the map. It raises
 * eventRefreshCountDown while an offer remains, and otherwise raises eventTaskFinished once and
 * clears it. The audited version turns off the map button, the launch panel and these updates.
 */
using Ixberex;
using UnityEngine;

//Button of IAP SCENE
public class UITaskIAPShop : UIBasicTask 
{
    public delegate void EventDelegate();
    public event EventDelegate eventRefreshCountDown;
    public event EventDelegate eventTaskFinished;

    int todayLoadedStatus = -1;

    public UITaskIAPShop()
    {
        taskId = (int)eTaskId.IAPShop;
        taskName = "IAPShop";
        taskMinLevel = 1;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.IAP;
        taskAppLaunchPriority = 701;
        isRepeat = false;
        isCountDown = true;
        isAppLaunchForceToShow = true;
    }

    new public static UITaskIAPShop Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById((int)eTaskId.IAPShop) as UITaskIAPShop; }
    }

    public override bool hasTaskButtonInMap
    {
        get
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            return HasIAPToShow();
		}
	}

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            // The launch panel is shown at most once a day for this task, and the manager tracks
            // this by task id.
            if (UITasksMgr.GetInstance().GetAppLaunchSingleTodayIsShowed(taskId))
                return false;

            return HasIAPToShow(false);
        }
    }

    public override void OnPurchaseSuccessed()
    {
        OnUpdateTime();
    }

    public override void OnStart()
    {
        eventRefreshCountDown = null;
        eventTaskFinished = null;
        OnUpdateTime();
    }

    public override void OnUpdateTime()
    {
        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }
        if (HasIAPToShow())
        {
            if(eventRefreshCountDown != null)
                eventRefreshCountDown();
        }
        else
        {
            if (eventTaskFinished != null)
                eventTaskFinished();
            // Clearing the event after raising it makes the finished notice fire once; later
            // updates find no subscribers until OnStart runs or a new button subscribes.
            eventTaskFinished = null;
        }
    }

    public override void DoBackToMapInit()
    {
        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }
        OnUpdateTime();
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        UITasksMgr.GetInstance().SetAppLaunchSingleTodayIsShowed(taskId);

        SaUIMgr.Current.showSalePanel(ShowAppLaunchNotificationUIFinished, SaStaIapPageId.PromoteDialog);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    /// <summary>
    /// The VIP card counts only when ingoreVipCard is false, as in the launch check; the map button
    /// uses the default and ignores it.
    /// </summary>
    bool HasIAPToShow(bool ingoreVipCard = true)
    {
        if (UITaskIAPSale.Current.GetHasIAPSale())
            return true;
        if (UITaskIAPTop.Current.GetHasIAPSale())
            return true;
        if (!ingoreVipCard && UIVIPCard.Current.GetHasIAPSale())
            return true;

        return false;
    }

    /// <summary>
    /// 获取倒计时
    /// </summary>
    /// <returns></returns>
    public float GetCountDown()
    {
        // Takes the longer of the active countdowns; when neither offer is active the result stays
        // 0.
        float countDown = 0;

        if (UITaskIAPSale.Current.GetHasIAPSale())
            countDown = Mathf.Max(countDown, UITaskIAPSale.Current.GetCountDown());
        if (UITaskIAPTop.Current.GetHasIAPSale())
            countDown = Mathf.Max(countDown, UITaskIAPTop.Current.GetCountDown());

        return countDown;
    }
}
