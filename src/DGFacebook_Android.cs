/*
 * Passes Facebook login, graph, request, sharing and event-logging calls to static methods of one
 * Android Java class through Unity's JNI bridge. Each method opens a fresh AndroidJavaClass, makes
 * one CallStatic and disposes the handle, so no state is kept on the C# side. The queries return a
 * Java boolean or string directly. The other calls return nothing here.
 */
using UnityEngine;

public class DGFacebook_Android
{
    /// <summary>
    /// This Java class is resolved again on every call, so a wrong name fails only when a method
    /// runs.
    /// </summary>
    private const string javaClassPath = "com.cocos2d.fendetec.template.UnityFB";

    public static bool IsLogin()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("isLogin");
        }
    }

    public static bool IsMessengerInstalled()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("isMessengerInstalled");
        }
    }
    
    /// <summary>
    /// CallStatic&lt;string&gt; converts the returned Java String to a C# string. The token is not
    /// stored here, so each call asks the Java side again.
    /// </summary>
    public static string GetToken()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<string>("getToken");
        }
    }

    public static string GetPromotionCodes()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<string>("getPromotionCodes");
        }
    }

    /// <summary>
    /// permissions crosses as one string, not a list. Any splitting or parsing of it happens
    /// outside this class.
    /// </summary>
    public static void Login(string permissions)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("login", permissions);
        }
    }

    public static void Logout()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("logout");
        }
    }

    /// <summary>
    /// path and param are both passed as plain strings, with no encoding or validation on the C#
    /// side.
    /// </summary>
    public static void GraphRequest(string path, string param)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("graphRequest", path, param);
        }
    }

    /// <summary>
    /// limits is a C# int, so the Java fetchFriends is resolved with an int first parameter, not a
    /// long.
    /// </summary>
    public static void FetchFriends(int limits, string param)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("fetchFriends", limits, param);
        }
    }

    /// <summary>
    /// recipients goes across as a single string and filter as an int, resolving a (String, String,
    /// String, int) Java signature.
    /// </summary>
    public static void SendRequest(string title, string message, string recipients, int filter)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("sendRequest", title, message, recipients, filter);
        }
    }

    public static void Invite(string appLink, string imageURL, string promotionCode, string promotionText)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("invite", appLink, imageURL, promotionCode, promotionText);
        }
    }

    public static void Share(string title, string content, string image, string link)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("share", title, content, image, link);
        }
    }

    public static void Share2Messenger(string pageId, string title, string content, string image, string link, string button)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("share2Messenger", pageId, title, content, image, link, button);
        }
    }

    /// <summary>
    /// paramsJson is forwarded verbatim. It is not parsed or checked as JSON here.
    /// </summary>
    public static void LogEvent(string eventId, string paramsJson)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("logEvent", eventId, paramsJson);
        }
    } 

    public static void LogEventAchievedLevel(string levelId)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("logEventAchievedLevel", levelId);
        }
    }
 
    /// <summary>
    /// The parameters are bool then string, the reverse of DGFacebook.LogEventCompletedTutorial,
    /// which swaps them before calling. The Java method is looked up as (boolean, String).
    /// </summary>
    public static void LogEventCompletedTutorial(bool success, string contentId)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("logEventCompletedTutorial", success, contentId);
        }
    }
}
