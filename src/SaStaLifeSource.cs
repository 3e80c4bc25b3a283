/// <summary>
/// Ad ids (DGSta.GetToken) of the ways to get lives.
/// </summary>
public static class SaStaLifeSource
{
    public const int VideoLives = 31;
}
