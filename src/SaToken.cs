/*
 * Integer ids passed to DGSta.GetToken to look up ad tokens by placement. Values are not in
 * declaration order: RebornVideo is 19 and comes after the 24 and 25 entries. A new id must
 * therefore be checked against every existing value to avoid a duplicate.
 */
using UnityEngine;

public class SaToken
{
    public const int ShowWinGetCrownPanelNative  = 1;
    public const int ClassicEndPanelNative = 2;
    public const int GetPetCoinPanelFullScreen = 3;
    public const int TaskIntroToTaskHBanner = 4;
    public const int PetInfoNative = 5;
    public const int GiveUpPanelNative = 6;
    public const int WinPanelNative = 7;
    public const int GameOverPanelNative = 8;
    public const int NativeExitNative = 9;
    public const int NativePauseNative = 10;

    public const int PetInfoAnimationFullScreen = 11;
    public const int WinButtonFullScreen = 12;
    public const int UlockItemFullScreen = 13;
    public const int MiniGameFullScreen = 14;
    public const int GiveUpPanelToLoadingFullScreen = 15;
    public const int PetGameSceneBoxFullScreen = 16;
    public const int LoadingBoxFullScreen = 17;
    public const int RebornSceneFullScreen = 18;

    public const int StartupFullScreen = 24;
    public const int PauseFullScreen = 25;

    public const int RebornVideo = 19;
}
