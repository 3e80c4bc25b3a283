/// <summary>
/// Enter animations of the level start dialog (BgAnimation.enterAnimationType).
/// </summary>
public enum eGameStartDialogType
{
    PRO_ONLYMIDDLE = 7,
}
