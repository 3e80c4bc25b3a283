/*
 * Passes link-building, dynamic-link and analytics calls to static methods of one Android Java
 * class. Each call opens and disposes a fresh AndroidJavaClass and returns the Java string where
 * one is produced.
 */
using UnityEngine;

public class DGFirebase_Android
{
    private const string javaClassPath = "com.cocos2d.fendetec.template.UnityFirebase";

    /// <summary>
    /// The five arguments, including shorten as a Java boolean, must match the Java buildLink
    /// signature in order and type. The built link comes back as a string.
    /// </summary>
    public static string BuildLink(string link, string domain, string appstoreId, string androidPackage, bool shorten)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<string>("buildLink", link, domain, appstoreId, androidPackage, shorten);
        }
    }

    public static string GetDynamicLinks()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<string>("getDynamicLinks");
        }
    }

    public static void RemoveDynamicLink(string url)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("removeDynamicLink", url);
        }
    }

    public static void AnalyticsLogEvent(string eventId, string paramsJson)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("analyticsLogEvent", eventId, paramsJson);
        }
    }
}
