/*
 * Scene-wide holder for badge sprites, reached through Current, which is set on Awake and cleared
 * on destroy.
 */
using UnityEngine;

public class LeaderboardRes : MonoBehaviour {

    static LeaderboardRes instance;

    public Sprite[] badges;

    public static LeaderboardRes Current
    {
        get { return instance; }
    }

    #region Mono
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
    #endregion
}
