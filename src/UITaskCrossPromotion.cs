/// <summary>
/// Cross promotion of other apps. Not shown on any level: there is no promotion config.
/// </summary>
public class UITaskCrossPromotion : UIBasicTask
{
    public UITaskCrossPromotion()
    {
        taskId = 1013;
        taskName = "CrossPromotion";
        taskMinLevel = 65535;
    }
}
