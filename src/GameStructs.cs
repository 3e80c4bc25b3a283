/// <summary>
/// Two plain data structs whose array and string fields start as null.
/// </summary>
public struct ClassicLevelData
{
    public int taskId1;
    public int taskNeedNum1;
    public int[] ratio1;
}

public struct DDBannerData
{
    public int tracker;
    public bool top;
    public bool visible;
    public string token;
}
