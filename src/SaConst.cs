/// <summary>
/// Names of the StreamingAssets bundles read through SaResourcesLoader (one folder per bundle,
/// named like "loading", "unimapui", "datas"), and the task ids of activities with extra needs.
/// </summary>
public static class SaConst
{
    public const string kAssetBundlePublicUI = "publicui";
    public const string kAssetBundleMapUI = "mapui";
    public const string kAssetBundleDailyTask = "dailytask";
    public const string kAssetBundleGameUIUniversal = "gameuiuniversal";

    /// <summary>
    /// Activities whose resources are loaded on demand; none in this build.
    /// </summary>
    public static readonly int[] kDynamicResActivities = new int[0];

    /// <summary>
    /// Activities announced as new features; none in this build.
    /// </summary>
    public static readonly int[] kNewFeaturesActivities = new int[0];
}
