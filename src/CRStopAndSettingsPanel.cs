/*
 * Mirrors the bridge's music and sound settings into the toggles, and the toggle handlers write
 * changes back through the same bridge. InitSetting has to run first: its inGame flag decides
 * whether the quit button shows and whether the game manager's pause flag is set. Close clears
 * that flag only in the same case, then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause panel of the game scene: music and sound switches, resume and quit. The game is paused
/// while it is open.
/// </summary>
public class CRStopAndSettingsPanel : MonoBehaviour
{
    public Toggle musicToggle;
    public Toggle soundToggle;
    public GameObject quitButton;

    private bool inGame;

    public void InitSetting(bool inGame)
    {
        this.inGame = inGame;
        if (musicToggle != null)
        {
            musicToggle.isOn = BridgeMgr.Instance.UIBridgeImp.IsMusicOn();
        }
        if (soundToggle != null)
        {
            soundToggle.isOn = BridgeMgr.Instance.UIBridgeImp.IsSoundOn();
        }
        if (quitButton != null)
        {
            quitButton.SetActive(inGame);
        }
        if (inGame && CRMgrGame.Instance != null)
        {
            CRMgrGame.Instance.isGamePause = true;
        }
    }

    public void OnMusic()
    {
        BridgeMgr.Instance.UIBridgeImp.SwitchMusic(musicToggle.isOn);
    }

    public void OnSound()
    {
        BridgeMgr.Instance.UIBridgeImp.SwitchSound(soundToggle.isOn);
    }

    public void OnResume()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
        Close();
    }

    public void OnQuit()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
        // Close runs before the quit event, so the game is unpaused by then. Destroy takes effect
        // only at the end of the frame, so this call still runs.
        Close();
        BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.QuitGame);
    }

    private void Close()
    {
        if (inGame && CRMgrGame.Instance != null)
        {
            CRMgrGame.Instance.isGamePause = false;
        }
        Destroy(gameObject);
    }
}
