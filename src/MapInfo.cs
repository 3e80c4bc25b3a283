/// <summary>
/// Data record for a map: ids, stage and upper limit, background and thumbnail names, two heights
/// and an integer IsMask value.
/// </summary>
public class MapInfo
{
    public int id;

    public int stage = 0;

    public int upLimit = 0;

    public string MapBgResName = string.Empty;

    public string thumbnailName = string.Empty;

    public int mapId;

    public int height;

    public int picHeight;

    public int IsMask;
}
