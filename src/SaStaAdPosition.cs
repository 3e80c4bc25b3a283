/// <summary>
/// Ad ids (DGSta.GetToken) of the banner positions.
/// </summary>
public static class SaStaAdPosition
{
    public const int Main = 28;
    public const int GameControl = 29;
}
