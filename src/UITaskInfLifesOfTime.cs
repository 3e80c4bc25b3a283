/// <summary>
/// Timed infinite lives event. Like the other timed infinite events, not shown on any level.
/// </summary>
public class UITaskInfLifesOfTime : UIEventTask
{
    public UITaskInfLifesOfTime()
    {
        taskId = 109;
        taskName = "InfiniteLifesTime";
        taskMinLevel = 65535;
    }
}
