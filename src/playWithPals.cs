/*
 * Invites the player to connect Facebook. Start loads the poster and shows the coin panel while
 * the account's IsLoginRewards is false. OnFacebook starts a login only when the player is not
 * logged in. A successful result plays the exit animation, after which okObj refreshes the coin
 * panel and destroys the dialog; a failure re-enables the button. Both close paths unsubscribe the
 * login handler and call closeCall before destroying the dialog: noClickCallBack does so at once,
 * and closeFun does so after the exit animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class playWithPals : SaDialog
{
	public Succeed succeed;

	public CloseCallBack closeCall;

    public GameObject bgPannelObj;

    public GameObject connectObj;
	public Image posterImage;


	/// <summary>
	/// Blocks repeated taps while a login is pending; it is reset on a failed login or on close.
	/// </summary>
	private bool connectEnable = true;
	
    protected void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();

		posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>( SaConst.kAssetBundlePublicUI, "ui_qidongtankuang_fenxiang" );

        updateFbBubbbonStatus();

    }

    private void Update()
    {

    }

    public void noClickCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
		// Unsubscribing here keeps a pending login result from reaching the destroyed dialog.
		SaFBData.Current.eventLoginAccount -= this.OnLoginResult;

		if ( null != closeCall ) closeCall();

        GameObject.Destroy(this.gameObject);
    }

	public void OnFacebook()
	{
		if ( !connectEnable )
		{
			return;
		}
        SaUIMgr.Current.PlayButtonSound();
		connectEnable = false;
		
        if (!SaFBData.Current.IsLogin())
        {
            SaFBData.Current.eventLoginAccount += this.OnLoginResult;
            SaUIMgr.Current.Login();
        }
    }

	private void OnLoginResult(bool success)
	{
		SaFBData.Current.eventLoginAccount -= this.OnLoginResult;
		
		if ( success )
		{
			BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
			bgPannelPanelAnimation.finishCall = this.okObj;
			// enterAnimationType is set to 0 before the exit animation plays on success.
			bgPannelPanelAnimation.enterAnimationType = 0;
			bgPannelPanelAnimation.PalyEixtAnimation();
		}
        else
        {
            // Only a failed login re-enables the button, because on success the dialog closes.
            connectEnable = true;
        }
	}

	private void okObj()
	{
		updateFbBubbbonStatus();
		GameObject.Destroy(this.gameObject);
	}

    public void updateFbBubbbonStatus()
    {
        bool FBisFirstLogoIn = SaFBData.Current.Account.IsLoginRewards;

        GameObject coinBgObj = connectObj.transform.Find("CoinsPanel").gameObject;
        GameObject textObj = connectObj.transform.Find("Text").gameObject;
        if (!FBisFirstLogoIn)
        {
            coinBgObj.SetActive(true);
        }
        else
        {
            coinBgObj.SetActive(false);
        }
    }

    public void closeFun()
    {
        SaUIMgr.Current.PlayCloseSound();

        BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bgPannelPanelAnimation.finishCall = this.closeCallBack;
        bgPannelPanelAnimation.PalyEixtAnimation();
    }

    public void closeCallBack()
    {
		connectEnable = true;
		SaFBData.Current.eventLoginAccount -= this.OnLoginResult;

		if ( null != closeCall ) closeCall();

        GameObject.Destroy(this.gameObject);
    }
}
