/// <summary>
/// Build switches: the cheat buttons and the FPS counter are off in the shipped game.
/// </summary>
public static class TConst
{
    public const bool OpenCheat = false;
    public const bool DisplayFPS = false;
}
