/*
 * Shows an in-game settings popup. Both quit and close play the exit animation on the BgImage
 * child. When that animation finishes, the panel is destroyed, and quitCallback runs first only if
 * quit was chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSettingPanel : MonoBehaviour {

    public delegate void Callback();
    public Callback quitCallback;
    bool isSelectQuit = false;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnQuit()
    {
        // The flag is set before the animation starts, so the shared finish handler can tell which
        // button began the exit.
        isSelectQuit = true;
        PlayExitBgAnimiation();
    }

    public void OnClose()
    {
        PlayExitBgAnimiation();
    }

    void PlayExitBgAnimiation()
    {
        BgAnimation bg = gameObject.transform.Find("BgImage").GetComponent("BgAnimation") as BgAnimation;
        bg.finishCall = this.OnExitFinished ;
        bg.PalyEixtAnimation();
    }
    void OnExitFinished()
    {
        if (isSelectQuit && null != quitCallback)
        {
            quitCallback();
        }

        Destroy(this.gameObject);
    }
}
