/// <summary>
/// Settings of this app build, read from the same settings file as SaS3 (keys
/// "CBInterstitialRate", "IsChargingBoost"); absent means off.
/// </summary>
public static class SaAppConfig
{
    /// <summary>
    /// Share of interstitials taken from ChartBoost, 0 to 1.
    /// </summary>
    public static float GetCBInterstitialRate() { return SaS3.ReadFloat("CBInterstitialRate", 0f); }

    public static bool GetIsChargingBoost() { return SaS3.ReadBool("IsChargingBoost", false); }
}
