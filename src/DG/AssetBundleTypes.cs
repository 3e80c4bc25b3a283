/*
 * Shared types for loading asset bundles. ABInfo describes one bundle and its dependents, and
 * separate interfaces cover version storage, update queries and downloading. Results come back
 * through delegates: IABDownloader reports each bundle's progress through its OnDownloadStatus
 * Delegate property, and IABQueryUpdates passes an error string and an ABVer array to
 * OnQueryUpdatesDone.
 */
namespace DG
{
    [System.Serializable]
    public struct ABInfo
    {
        public string bundle;
        public Scope scope;
        public bool preload;
        public bool reserved;
        /// <summary>
        /// This is null until assigned, because an array field in a struct defaults to null.
        /// </summary>
        public string[] dependents;
    }

    /// <summary>
    /// None is 3, not 0, so default(DownloadStatus) is Begin.
    /// </summary>
    public enum DownloadStatus
    {
        Begin = 0,
        Failure = 1,
        Done = 2,
        None = 3,
    }

    public interface IABDownloader
    {
        int Timeout { get; set; }
        int Concurrent { get; set; }
        OnDownloadStatus Delegate { get; set; }
        bool Contains(string bundle);
        void Add(ABVer ver);
        void Add(ABVer[] ver);
        void Cancel(string bundle);
        void CancelAll();
    }

    public interface IABMgrVers
    {
        ABVer GetVersion(string bundle);
        ABVer[] GetVersions();
        void SaveVersions(ABVer[] versions);
    }

    public interface IABQueryUpdates
    {
        void QueryVersions(OnQueryUpdatesDone callback);
    }

    public delegate void OnABLauncherDidLaunch();
    public delegate void OnAssetBundleStatusDidChange(bool status);
    public delegate void OnDialogDismiss(UIDialog dialog, string button);
    /// <summary>
    /// Because ver is passed by ref, a handler can assign the caller's ABVer variable.
    /// </summary>
    public delegate void OnDownloadStatus(ref ABVer ver, DownloadStatus status);
    public delegate void OnLoadAssetBundleDidFinish(ABVer ver, UnityEngine.AssetBundle ab);
    public delegate void OnQueryUpdatesDone(string err, ABVer[] versions);

    /// <summary>
    /// Global is 0, so an unset ABInfo.scope reads as Global.
    /// </summary>
    public enum Scope
    {
        Global = 0,
        UI = 1,
        Game = 2,
        Launch = 3,
    }

    public delegate void VoidCallBack();
}
