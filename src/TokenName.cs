/// <summary>
/// Ad ids (DGSta.GetToken) named by feature.
/// </summary>
public static class TokenName
{
    public const int DailyBonus = 33;
}
