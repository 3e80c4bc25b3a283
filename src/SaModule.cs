/// <summary>
/// Holds the module services (coins, hearts, message box, click sounds) set once at start by SaInit.
/// </summary>
public static class SaModule
{
    public static SaIModule moduleImp;
}
