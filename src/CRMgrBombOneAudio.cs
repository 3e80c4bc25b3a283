using UnityEngine;

/// <summary>
/// Plays the small bomb sound (gameSound[4]), at most once per short interval when several bombs go off
/// together.
/// </summary>
public class CRMgrBombOneAudio
{
    public static CRMgrBombOneAudio Instance = new CRMgrBombOneAudio();

    private const float INTERVAL = 0.1f;
    private float lastTime = -1f;

    public void PlayBombOneAudio()
    {
        if (lastTime >= 0f && Time.time - lastTime < INTERVAL)
        {
            return;
        }
        lastTime = Time.time;
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[4], 1f);
    }
}
