using UnityEngine;

/// <summary>
/// Native platform bridge of the game: owns the "UnityMessenger" object that native code sends its
/// callbacks to (by object name) and answers whether ads are switched off.
/// </summary>
public static class Platform
{
    public static bool isInited = false;

    static UnityMessenger sMessenger = null;

    /// <summary>
    /// The receiver of native callbacks; created by Init on the persistent "UnityMessenger" object.
    /// </summary>
    public static UnityMessenger UnityMessenger
    {
        get { return sMessenger; }
    }

    public static void Init()
    {
        GameObject go = Ixberex.GameObjectHelper.FindGameObject(null, "UnityMessenger", true, true);
        sMessenger = go.GetComponent<UnityMessenger>();
        if (null == sMessenger)
        {
            sMessenger = go.AddComponent<UnityMessenger>();
        }
        isInited = true;
    }

    /// <summary>
    /// Ads are off for players who bought no-ads and on no-ads devices.
    /// </summary>
    public static bool IsNoADs()
    {
        return DDJni.IsIAPNoAD() || BridgeMgr.IsNoAdsDevice();
    }
}
