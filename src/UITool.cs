/// <summary>
/// Tool record naming its icon, start and end animations, frame event and sound.
/// </summary>
public class UITool
{
    public int id;

    public string icon;

    public string startAnimation;

    public string endAnimation;

    public string frameEvent;

    public string sound;
}
