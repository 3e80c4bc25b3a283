using UnityEngine;

/// <summary>
/// Level-won transition shown over the board; after showTime seconds it calls close
/// (CRMgrGame.ExcuseDisappear) and removes itself.
/// </summary>
public class CRTransitionScene : MonoBehaviour
{
    public float showTime = 1.5f;
    [HideInInspector]
    public DG.VoidCallBack close;

    void Start()
    {
        Invoke("Close", showTime);
    }

    void Close()
    {
        if (close != null)
        {
            close();
        }
        Destroy(gameObject);
    }
}
