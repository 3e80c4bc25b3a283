/*
 * A scene component that exposes itself through a static Current while it is alive. It loads
 * collect sprites by index on first request and caches them. Awake sizes the cache from the
 * collects paths set in the inspector.
 */
using UnityEngine;
using DG;

public class CRBridgeData : MonoBehaviour
{
    // ui大厅资源桥接
    public string[] collects;
    static CRBridgeData sInstance = null;
    public static CRBridgeData Current
    {
        get { return sInstance; }
    }

    private Sprite[] collectsSpr;

    void Awake()
    {
        sInstance = this;
        // The cache has one slot per path and must be sized before GetCollectSpr is called.
        collectsSpr = new Sprite[collects.Length];
    }

    void OnDestroy()
    {
        sInstance = null;
    }

    /// <summary>
    /// An out-of-range index returns null. A failed load leaves its slot null, so the next call for
    /// that index tries to load again.
    /// </summary>
    public Sprite GetCollectSpr(int index)
    {
        if (index >= 0 && index < collects.Length)
        {
            if (null == collectsSpr[index])
            {
                collectsSpr[index] = DG.ABMgr.Load(collects[index], typeof(Sprite)) as Sprite;
            }
            return collectsSpr[index];
        }

        return null;
    }
}
