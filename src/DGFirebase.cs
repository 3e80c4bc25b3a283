#if UNITY_IPHONE
#endif
using LitJson;
using DG;
using UnityEngine;
using UnityEngine.UI;

public class DGFirebase
{
    public enum MatchType
    {
        None = 0,
        Weak = 1,
        Default = 2,
        Unique = 3,
    }

    public static string BuildLink(string link, string domain, string appstoreId, string androidPackage, bool shorten = true)
    {
        return DGFirebase_Android.BuildLink(link, domain, appstoreId, androidPackage, shorten);
    }

    public static string GetDynamicLinks()
    {
        return DGFirebase_Android.GetDynamicLinks();
    }

    public static void RemoveDynamicLink(string url)
    {
        DGFirebase_Android.RemoveDynamicLink(url);
    }

    public static void AnalyticsLogEvent(string eventId, string paramsJson = "")
    {
        DGFirebase_Android.AnalyticsLogEvent(eventId, paramsJson);
    }
}
