/// <summary>
/// Ids under which tasks are reported to analytics.
/// </summary>
public class DGTop
{
    public enum Taskid
    {
        StarsRanking = 201,
    }
}
