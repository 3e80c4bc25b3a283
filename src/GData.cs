/// <summary>
/// Board-wide values shared by the board scripts for one level.
/// </summary>
public static class GData
{
    public const int ROWS = 10;
    public const int COLS = 9;

    /// <summary>
    /// World size of one cell, 0.7 times the map scale; set by CRMgrGame.MapScaleSet.
    /// </summary>
    public static float scaledElemSize = 0.7f;

    /// <summary>
    /// Per column, the first row that gravity checks in this pass (CRGTrGravity.Transfer).
    /// </summary>
    public static int[] GravityColumnFlag = new int[COLS];

    /// <summary>
    /// 0 plays the story levels (GuanKa/...), 1 the activity levels (Huodong/...).
    /// </summary>
    public static int activityNO = 0;

    /// <summary>
    /// Levels are played with needStep1 moves instead of needStep.
    /// </summary>
    public static bool gReduceStep = false;

    /// <summary>
    /// PlayerPrefs key prefix; key + levelId is set to 1 once that level's tutorial was won.
    /// </summary>
    public static string tutorialKey = "LevelTutorial_";
}
