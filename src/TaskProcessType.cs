/// <summary>
/// Step values of the coins tasks (stored as ints in "Task_&lt;id&gt;_Step").
/// </summary>
public enum TaskProcessType
{
    IDLE = 0,
    INPROGRESS = 1,
    CANOPEN = 2,
    FINISHED = 3,
    COMPLETED = 4,
}

public static class TaskProcessTypeExt
{
    public static int ToInt(this TaskProcessType type)
    {
        return (int)type;
    }
}
