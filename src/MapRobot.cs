/// <summary>
/// A robot avatar shown on a map level.
/// </summary>
public class MapRobot
{
    public int levelId;
    public string picture;
    public MapRobotType type;
}
