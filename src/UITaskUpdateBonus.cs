/*
 * Shows an update-complete panel once, after the app version rises above the version last stored
 * for this task. OnStart seeds the stored version through GetLastVersion. On app launch the
 * versions are compared, and the new version is saved before the panel opens.
 */
using Ixberex;
using UnityEngine;
/// <summary>
/// 更新奖励.
/// </summary>
public class UITaskUpdateBonus : UIEventTask
{
    public UITaskUpdateBonus()
    {
        taskId = 2010;
        taskName = "UpdateBonus";
        taskMinLevel = 1;
        taskAppLaunchGroup = 1000;
        taskAppLaunchPriority = 1001;
        isAppLaunchForceToShow = true;
    }

    public override void OnStart()
    {
        GetLastVersion();
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            string version = DDJni.GetAppVersion();
            string lastVersion = GetLastVersion();
            // Compares the versions number by number, as SaCheckUpdate does.
            if (DG.Utils.ConvertVersionStringToNumber(version) > DG.Utils.ConvertVersionStringToNumber(lastVersion))
            {
                return true;
            }
            return false;
        }
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        string version = DDJni.GetAppVersion();
        string lastVersion = GetLastVersion();
        // The newer version is stored before the panel is shown, so the panel appears once per
        // version; otherwise the chain continues immediately.
        if (DG.Utils.ConvertVersionStringToNumber(version) > DG.Utils.ConvertVersionStringToNumber(lastVersion))
        {
            SetLastVersion(version);
            SaUIMgr.Current.showUpdateCompletePanel(
                ShowAppLaunchNotificationUIFinished
                );
        }
        else
        {
            finishedCallback();
        }
    }

    private void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    private string GetLastVersion()
    {
        string lastVersion = PlayerPrefs.GetString("Task_" + taskId + "_LastVersion", null);
        // Seeding: a player already past level 1 gets "1.0.0", so any newer build shows the panel.
        // A new player gets the current version, so no panel is shown.
        if (string.IsNullOrEmpty(lastVersion))
        {
            if (UIUserDatasMgr.getMaxStageLevel() > 1)
            {
                lastVersion = "1.0.0";
            }
            else
            {
                lastVersion = DDJni.GetAppVersion();
            }
            SetLastVersion(lastVersion);
        }
        return lastVersion;
    }

    private void SetLastVersion(string version)
    {
        PlayerPrefs.SetString("Task_" + taskId + "_LastVersion", version);
        SaAppMgr.SavePrefs();
    }
}
