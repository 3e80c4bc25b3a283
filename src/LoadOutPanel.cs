/*
 * Dialog with two exits, each run after the background panel's closing scale animation. Closing or
 * continuing calls playOnGameCallBack; ending the game calls endGameCallBack and may then show a
 * full-screen ad. Each button sets the finish callback on ScaleTo before starting the animation,
 * so the dialog is destroyed only when the animation finishes.
 */
using EasyMobile;
using UnityEngine;

public class LoadOutPanel : SaDialog
{
    public GameObject bgPannelObj;

    public Callback endGameCallBack;
    public Callback playOnGameCallBack;

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    public void closeFun()
    {
        SaUIMgr.Current.PlayCloseSound();

        ScaleTo dialogScaleTo = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;

        dialogScaleTo.finishCall = closeCallFun;

        dialogScaleTo.playEndscaleAnimation(0.1f);
    }

    void closeCallFun()
    {
        if (playOnGameCallBack != null)
        {
            playOnGameCallBack();
        }

        Destroy(this.gameObject);
    }


    public void endGame()
    {
        SaUIMgr.Current.PlayButtonSound();

        ScaleTo dialogScaleTo = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;

        dialogScaleTo.finishCall = endGameAnimationFun;

        dialogScaleTo.playEndscaleAnimation(0.1f);

    }

   

    void endGameAnimationFun()
    {
        if (endGameCallBack != null)
        {
            endGameCallBack();
        }

        Destroy(this.gameObject);

        // The ad shows only when every gate passes: the reached level is at least the configured
        // start level, the ad switch for the current A/B variant is on, and the build is not the
        // audited one. Unity's Destroy takes effect at end of frame, so these checks still run.
        if (UIUserDatasMgr.getMaxStageLevel() < SaGameConfig.GetPassADStartLevel())
        {
            return;
        }

        if (DGSta.ABVersionHasAd() && !SaGameConfig.GetPassADAdVersionIsOpen())
        {
            return;
        }

        if (!DGSta.ABVersionHasAd() && !SaGameConfig.GetPassADNoAdVersionIsOpen())
        {
            return;
        }

        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }
        SaAdManagers.GetInstance().ShowInnerGameQuitFullAd(65, 0);
    }



    /// <summary>
    /// Same path as closeFun apart from the button sound.
    /// </summary>
    public void playOnGame()
    {
        SaUIMgr.Current.PlayButtonSound();

        ScaleTo dialogScaleTo = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;

        dialogScaleTo.finishCall = closeCallFun;

        dialogScaleTo.playEndscaleAnimation(0.1f);

    }
}
