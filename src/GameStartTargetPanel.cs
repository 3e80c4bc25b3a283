/*
 * Handles OnNext by playing the exit animation on the child "BgImage". Once that animation reports
 * completion, it calls closeCall if one is set and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStartTargetPanel : MonoBehaviour {

    public Close closeCall;
    // Use this for initialization
    void Start () {
     
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    

    public void OnNext()
    {
        PlayExitBgAnimiation();
    }

    void PlayExitBgAnimiation()
    {
        BgAnimation bg = gameObject.transform.Find("BgImage").GetComponent("BgAnimation") as BgAnimation;
        bg.finishCall = this.OnExitFinished;
        bg.PalyEixtAnimation();
    }
    void OnExitFinished()
    {
        if (null != closeCall)
        {
            closeCall();
        }

        Destroy(this.gameObject);
    }
}
