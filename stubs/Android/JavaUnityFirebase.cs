// Stand-in for the native Firebase bridge (Java class com.cocos2d.fendetec.template.UnityFirebase, reached by
// DGFirebase_Android): dynamic links without the network. A built link is the long link itself; no short link comes back
// (shortening is a network call) and no link ever arrives from outside.
using UnityEngine;

[JavaClass("com.cocos2d.fendetec.template.UnityFirebase")]
public static class JavaUnityFirebase
{
    static string buildLink(string link, string domain, string appstoreId, string androidPackage, bool shorten)
    {
        return "https://" + domain + "/?link=" + System.Uri.EscapeDataString(link) + "&apn=" + androidPackage + "&isi=" + appstoreId;
    }

    static string getDynamicLinks()
    {
        return "{}";
    }

    static void removeDynamicLink(string url)
    {
    }
}
