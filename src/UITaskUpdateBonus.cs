using Ixberex;
using UnityEngine;
/// <summary>
/// 更新奖励.
/// </summary>
public class UITaskUpdateBonus : UIEventTask
{
    /// <summary>
    /// One-time notice shown at launch after the app version changes; it is forced to show at
    /// launch.
    /// </summary>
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
        // Called here so the first run stores a baseline version before any check.
        GetLastVersion();
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            string version = DDJni.GetAppVersion();
            string lastVersion = GetLastVersion();
            // Compares the version strings number by number.
            if (CompareVersions(version, lastVersion) > 0)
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
        if (CompareVersions(version, lastVersion) > 0)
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

    private static int CompareVersions(string a, string b)
    {
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        int n = Mathf.Max(pa.Length, pb.Length);
        for (int i = 0; i < n; i++)
        {
            string sa = i < pa.Length ? pa[i] : "0";
            string sb = i < pb.Length ? pb[i] : "0";
            int na, nb;
            int c = (int.TryParse(sa, out na) && int.TryParse(sb, out nb)) ? na.CompareTo(nb) : sa.CompareTo(sb);
            if (c != 0)
            {
                return c;
            }
        }
        return 0;
    }

    private void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    private string GetLastVersion()
    {
        string lastVersion = PlayerPrefs.GetString("Task_" + taskId + "_LastVersion", null);
        if (string.IsNullOrEmpty(lastVersion))
        {
            // Players already past stage 1 get "1.0.0" as the baseline, so they see the notice.
            // New players get the current version, so they do not.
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
