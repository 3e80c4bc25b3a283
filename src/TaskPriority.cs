/// <summary>
/// Priorities of the map-screen messages. PQueue hands out the highest value first, so the update
/// check runs first and the start panel of the new level runs last.
/// </summary>
public enum TaskPriority
{
    CheckAppUpdate = 100,
    OnGameLaunch = 90,
    MapShowLevelGetStars = 80,
    MapShowNewLevelAppear = 70,
    MapShowGetTool = 60,
    TasksProgressMapLaunch = 50,
    TasksProgressMapAfterNewLevel = 40,
    ShowNextTermlyTask = 30,
    TaskOpenNotification = 20,
    ShowAppLaunchNotificationsRemaining = 10,
    MapShowNewLevelStart = 0,
}
