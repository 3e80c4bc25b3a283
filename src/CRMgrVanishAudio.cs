using UnityEngine;

/// <summary>
/// Plays the vanish sound (gameSound[1]) of a broken piece, at most once per short interval, so a big clear
/// does not stack the same clip.
/// </summary>
public class CRMgrVanishAudio
{
    public static CRMgrVanishAudio Instance = new CRMgrVanishAudio();

    private const float INTERVAL = 0.1f;
    private float lastTime = -1f;

    public void PlayVanishAudio()
    {
        if (lastTime >= 0f && Time.time - lastTime < INTERVAL)
        {
            return;
        }
        lastTime = Time.time;
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[1], 1f);
    }
}
