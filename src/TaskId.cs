/// <summary>
/// Map-screen message ids for the TaskMapLogic queue; the values follow SaMsgType where the names
/// match.
/// </summary>
public enum TaskId
{
    OnGameLaunch = 0,
    MapShowLevelGetStars = 4,
    MapShowNewLevelAppear = 6,
    MapShowGetTool = 7,
    ShowAppLaunchNotificationsRemaining = 8,
    MapShowNewLevelStart = 10,
    CheckUpdate = 11,
    TasksProgressMapLaunch = 100,
    TasksProgressMapAfterNewLevel = 101,
    ShowNextTermlyTask = 102,
    ShowTaskOpenNotification = 200,
}
