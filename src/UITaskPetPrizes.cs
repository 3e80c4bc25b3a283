/// <summary>
/// Pet prize wheel: after the pet levels up, the wheel opens when its cooldown (minutes, from the
/// pet level-up config) has run out. Step 0 no wheel yet, 1 cooldown running, 3 wheel ready.
/// </summary>
public class UITaskPetPrizes : UIBasicTask
{
    public delegate void EventDelegate();
    public event EventDelegate eventRefreshCountDown;

    private int currentStep = -1;

    public UITaskPetPrizes()
    {
        taskId = 1011;
        taskName = "PetPrizes";
        taskMinLevel = 1;
        isRepeat = true;
        isCountDown = true;
    }

    public static UITaskPetPrizes Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(1011) as UITaskPetPrizes; }
    }

    public static bool HasPetPrizes()
    {
        return Current != null && Current.GetTaskStep() != 0;
    }

    public override void OnStart()
    {
        currentStep = -1;
        eventRefreshCountDown = null;
        OnUpdateTime();
    }

    public override void OnUpdateTime()
    {
        if (GetTaskStep() == 1)
        {
            if (GetCountDown() == 0)
            {
                SetTaskStep(3);
            }
            if (eventRefreshCountDown != null)
            {
                eventRefreshCountDown();
            }
        }
    }

    /// <summary>
    /// The new level's cooldown applies from the next round; the first level-up starts the wheel.
    /// </summary>
    public void OnPetLevelUp(int coolDown)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_CoolDown", coolDown);
        SaAppMgr.SavePrefs();
        if (GetTaskStep() == 0)
        {
            StartCoolDown();
        }
    }

    public void SetRewardIsCollect()
    {
        StartCoolDown();
    }

    public float GetCountDown()
    {
        return UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true);
    }

    public int GetTaskStep()
    {
        if (currentStep == -1)
        {
            currentStep = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);
        }
        return currentStep;
    }

    private void StartCoolDown()
    {
        int minutes = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_CoolDown", 0);
        UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, minutes * 60);
        SetTaskStep(1);
        if (eventRefreshCountDown != null)
        {
            eventRefreshCountDown();
        }
    }

    private void SetTaskStep(int step)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);
        SaAppMgr.SavePrefs();
        currentStep = step;
    }
}
