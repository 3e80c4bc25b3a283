/// <summary>
/// Record that pairs an id and a name with a picture id.
/// </summary>
public class RobotModel
{
    public int id;

    public string name = string.Empty;

    public int pictureId;
}
