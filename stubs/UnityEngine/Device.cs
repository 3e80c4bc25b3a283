// Stand-in for the Unity engine (UnityEngine.Caching, Handheld): the bundle download cache and the device's activity spinner.
namespace UnityEngine
{
    // The asset bundle download cache. Bundles are read from local files
    // here, so the cache is always empty and clearing it succeeds.
    public static class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool ClearAllCachedVersions(string assetBundleName) { return true; }
    }

    // The native activity spinner; no device here.
    public static class Handheld
    {
        public static void StopActivityIndicator() { }
    }
}
