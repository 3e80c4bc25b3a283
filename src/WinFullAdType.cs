/// <summary>
/// Ad ids of the full-screen ads after a ranking panel (the other ranking panels pass 68).
/// </summary>
public static class WinFullAdType
{
    public const int ElementWin = 68;
}
