// Stand-in for the native Android side of DDJni: local notifications and store pages. Nothing is shown: the device keeps
// the scheduled notifications (id, title, text, delay in seconds; a cancelled one is dropped), whether the player allowed
// notifications (asked by DoNotificationAuthorization, which the player here accepts) and the store calls made, in
// native-device.json in the save folder, as a device keeps them across app restarts.
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

public static partial class DDJni_Android
{
    static string DeviceFile { get { return Path.Combine(Application.persistentDataPath, "native-device.json"); } }

    /// <summary>What the device keeps for the app: "allowed", "notifications" by id, "storeCalls".</summary>
    public static JsonObject Device()
    {
        JsonObject device = File.Exists(DeviceFile) ? JsonNode.Parse(File.ReadAllText(DeviceFile)).AsObject() : new JsonObject();
        if (device["notifications"] == null) device["notifications"] = new JsonObject();
        if (device["storeCalls"] == null) device["storeCalls"] = new JsonArray();
        return device;
    }

    static void Save(JsonObject device)
    {
        File.WriteAllText(DeviceFile, device.ToJsonString());
    }

    public static void GotoRateApp()
    {
        JsonObject device = Device();
        device["storeCalls"].AsArray().Add("rate");
        Save(device);
    }

    public static void GotoAppStore(string appId)
    {
        JsonObject device = Device();
        device["storeCalls"].AsArray().Add("store " + appId);
        Save(device);
    }

    public static void QueryNotificationSetting()
    {
        if (Platform.UnityMessenger != null)
        {
            Platform.UnityMessenger.StartCoroutine(NotificationSettingAnswered());
        }
    }

    // The device answers on a later frame, as its messages reach Unity.
    static System.Collections.IEnumerator NotificationSettingAnswered()
    {
        yield return null;
        Platform.UnityMessenger.onQueryNotificatonSetting(Device()["allowed"]?.GetValue<bool>() == true ? "true" : "false");
    }

    public static void DoNotificationAuthorization()
    {
        JsonObject device = Device();
        device["allowed"] = true;
        Save(device);
    }

    public static void SetNotification(string body, string title, int seconds, int nid)
    {
        JsonObject device = Device();
        device["notifications"][nid.ToString()] = new JsonObject { ["title"] = title, ["text"] = body, ["delay"] = seconds };
        Save(device);
    }

    public static void CancelNotification(int nid)
    {
        JsonObject device = Device();
        device["notifications"].AsObject().Remove(nid.ToString());
        Save(device);
    }
}
