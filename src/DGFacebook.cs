#if UNITY_IPHONE
#endif
using LitJson;
using DG;
using UnityEngine;
using UnityEngine.UI;

public class DGFacebook
{
    public static bool IsLogin()
    {
        return DGFacebook_Android.IsLogin();
    }
    
    public static bool IsMessengerInstalled()
    {
        return DGFacebook_Android.IsMessengerInstalled();
    }

    public static string GetToken()
    {
        return DGFacebook_Android.GetToken();
    }

    public static string GetPromotionCodes()
    {
        return DGFacebook_Android.GetPromotionCodes();
    }

    public static void Login(string permissions)
    {
        DGFacebook_Android.Login(permissions);
    }

    public static void Logout()
    {
        DGFacebook_Android.Logout();
    }

    public static void GraphRequest(string path, string param)
    {
        DGFacebook_Android.GraphRequest(path, param);
    }

    public static void FetchFriends(int limits, string param)
    {
        DGFacebook_Android.FetchFriends(limits, param);
    }

    public static void SendRequest(string title, string message, string recipients, int filter)
    {
        DGFacebook_Android.SendRequest(title, message, recipients, filter);
    }

    public static void Invite(string appLink, string imageURL, string promotionCode, string promotionText)
    {
        DGFacebook_Android.Invite(appLink, imageURL, promotionCode, promotionText);
    }

    public static void Share(string title, string content, string image, string link)
    {
        DGFacebook_Android.Share(title, content, image, link);
    }

    public static void Share2Messenger(string pageId, string title, string content, string image, string link, string button = "Play Now")
    {
        DGFacebook_Android.Share2Messenger(pageId, title, content, image, link, button);
    }

    public static void LogEvent(string eventId, string paramsJson = "")
    {
        DGFacebook_Android.LogEvent(eventId, paramsJson);
    } 

    public static void LogEventAchievedLevel(string levelId)
    {
        DGFacebook_Android.LogEventAchievedLevel(levelId);
    }
    
    public static void LogEventCompletedTutorial(string contentId, bool success = true)
    {
        DGFacebook_Android.LogEventCompletedTutorial(success, contentId);
    }
}
