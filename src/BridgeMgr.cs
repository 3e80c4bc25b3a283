/*
 * A lazily created singleton that holds the UI, game and Spine bridge implementations, which other
 * code assigns through its properties. It also offers static device checks and scene-name
 * matching. IsGameScene returns false until a game implementation is set. GetStaLevelId needs the
 * UI bridge only for non-classic modes.
 */
using UnityEngine;

public class BridgeMgr {

  private static BridgeMgr instance;
  private IBridgeUI uiImp;
    private IBridgeGame gameImp;
    private IBridgeSpine spineImp;

    public BridgeMgr ()
    {
        
    }

    public static BridgeMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BridgeMgr();
            }
            return instance;
        }
    }

    /// <summary>
    /// The comparison ignores case, so "Game" matches "game"; a null scene matches only a null
    /// name.
    /// </summary>
    public static bool IsGameScene (string scene)
    {
        if (Instance.GameBridgeImp != null) {
            var gameScene = Instance.GameBridgeImp.GetGameSceneName ();
            return string.Equals (scene, gameScene, System.StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    /// <summary>
    /// False: the device is not treated as low-end, so BrLevelData keeps the levels' tool and nextToolLevel.
    /// </summary>
    public static bool IsLowEndDevice ()
    {
        return false;
    }

    /// <summary>
    /// Constant false: no device is treated as ad-free.
    /// </summary>
    public static bool IsNoAdsDevice ()
    {
        return false;
    }

    /// <summary>
    /// Classic modes get fixed ids instead of a real level: DropCollect gives -11 and TimeScore
    /// gives -12. Any other mode asks UIBridgeImp, which must already be assigned.
    /// </summary>
    public int GetStaLevelId ()
    {
        var mode = UIUserDatasMgr.GetInstance ().GetPlayMode ();
        if (mode.IsClassicModel ()) {
            if (mode == BrPlayModel.DropCollect) {
                return -11;
            }
            return -12;
        } else {
            return UIBridgeImp.GetCurrentLevelId ();
        }
    }
    public IBridgeUI UIBridgeImp {
        get { return uiImp; }
        set { uiImp = value; }
    }

    public IBridgeGame GameBridgeImp {
        get { return gameImp; }
        set { gameImp = value; }
    }

    public IBridgeSpine SpineBridgeImp {
        get { return spineImp; }
        set { spineImp = value; }
    }
}
