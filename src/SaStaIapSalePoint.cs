/// <summary>
/// Pay ids (SaStaRecord.OnPay) of the coin purchases of lives.
/// </summary>
public static class SaStaIapSalePoint
{
    public const int FullLives = 11;
    public const int UnlimitedLives = 12;
}
