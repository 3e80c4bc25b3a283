/// <summary>
/// One-time guide to the pet care scene; it ends when the player comes back from there.
/// </summary>
public class UITaskPetChest : UIBasicTask
{
    public UITaskPetChest()
    {
        taskId = 1012;
        taskName = "PetChest";
        taskMinLevel = 2;
        taskStartNotificationPriority = (int)UITaskConst.StartNotificationPriority.PetChestGuide;
    }

    public static UITaskPetChest Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(1012) as UITaskPetChest; }
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            return !SaAppMgr.IsLowEndDevice() && !GetGuideIsFinished();
        }
    }

    /// <summary>
    /// The guide leaves only through the pet button, which changes the scene, so the callback is
    /// not called.
    /// </summary>
    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        TaskMapLogic.Current.GuidPetCare();
    }

    public bool GetGuideIsFinished()
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_GuideIsFinished", 0) == 1;
    }

    public void SetGuideIsFinished(bool finished)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_GuideIsFinished", finished ? 1 : 0);
        SaAppMgr.SavePrefs();
    }
}
