/// <summary>
/// "type" values of the NewGainData table.
/// </summary>
public static class NewGainType
{
    public const string FEATURE = "feature";
}
