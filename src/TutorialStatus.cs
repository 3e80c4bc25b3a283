/// <summary>
/// Named values of CRMgrGame.tutorialStatus (0 not started, 1 running, 2 ended).
/// T100 is the running tutorial (status 1): swaps then keep the raised sorting order of the
/// highlighted pieces.
/// </summary>
public static class TutorialStatus
{
    public const int T100 = 1;
}
