/// <summary>
/// Board size in cells, the same as GData.ROWS and GData.COLS.
/// </summary>
public static class Const
{
    public const int mapRow = 10;
    public const int mapColumn = 9;
}
