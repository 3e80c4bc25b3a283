// Stand-in for the native Android side of DDJni: notifications and store pages. Nothing is scheduled or shown.
using UnityEngine;

public static partial class DDJni_Android
{
    // Notifications: not available, so none is scheduled and the setting reads "off".
    public static void GotoRateApp() { }
    public static void QueryNotificationSetting()
    {
        if (Platform.UnityMessenger != null)
        {
            Platform.UnityMessenger.onQueryNotificatonSetting("false");
        }
    }
    public static void DoNotificationAuthorization() { }
    public static void SetNotification(string body, string title, int seconds, int nid) { }
    public static void CancelNotification(int nid) { }

    public static void GotoAppStore(string appId) { }
}
