/// <summary>
/// Steps of the daily tasks, as stored in "Task_&lt;id&gt;_Step" by UIDailyTask.
/// </summary>
public enum Steps
{
    WaitTask = 0,
    InAcceptTask = 1,
    Finished = 3,
}
