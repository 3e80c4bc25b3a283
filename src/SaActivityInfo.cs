/// <summary>
/// State of one activity as the activity server reports it: the player's rank and the end time
/// (Unix seconds).
/// </summary>
public class SaActivityInfo
{
    public int rank;
    public long endTime;
}
