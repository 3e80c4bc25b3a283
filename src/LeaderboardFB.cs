/*
 * Connect prompt: the coin reward is shown only while the login reward is unclaimed, and the
 * connect button plays a sound and starts login through SaUIMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFB : MonoBehaviour {

    public GameObject coins;
    public Text coinText;
    
    void Start()
    {
        bool loginReward = SaFBData.Current.Account.IsLoginRewards;
        coins.SetActive(!loginReward);
        if (!loginReward)
        {         
            coinText.text = string.Format("x{0}", 500);
        }
    }

    public void OnConnect()
    {
        SaUIMgr.Current.PlayButtonSound();
        SaUIMgr.Current.Login();
    }
}
