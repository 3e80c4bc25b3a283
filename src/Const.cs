/// <summary>
/// Board size in cells, the same as GData.ROWS and GData.COLS.
/// </summary>
public static class Const
{
    public const int mapRow = GData.ROWS;
    public const int mapColumn = GData.COLS;
}
