/*
 * Shows the coins earned from a Facebook invite and pays them out when the player claims them.
 * ClaimCallBack adds coinsNum to the saved coin total and flies coin icons from the panel to a
 * coin target on screen. After 1.5 seconds afterMoveAnimation plays the exit animation, and when
 * that ends continueFun calls the close callback and destroys the panel. The mapTop field carries
 * the choice of target from the claim to that delayed step.
 */
using UnityEngine;
using UnityEngine.UI;

//Facebook invite reward panel
public class FacebookInviteRewardPanel : SaDialog
{
    public GameObject bgPannelObj;
    public CloseCallBack close;

    public GameObject commonTopUiPanelObj;

    public int coinsNum;
    public GameObject coinIcons;
    public Text coinNumText;
    public Image contentBgIcon;
	GameObject mapTop;
	bool isButtonEnable = true;
    protected new void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();

        contentBgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_qidongtankuang_jinbi");
        coinNumText.text = "+ " + coinsNum.ToString();
    }

    protected new void OnEnable()
    {
        base.OnEnable();
    }

    public void closeFun()
    {
        SaUIMgr.Current.PlayCloseSound();
        BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bg.finishCall = closeCallFun;
        bg.PalyEixtAnimation();
    }

    public void closeCallFun()
    {
        if (close != null)
        {
            close();
        }
		isButtonEnable = true;
        Destroy(gameObject);
    }

	public void ClaimCallBack()
	{
		// isButtonEnable blocks repeated claims, so a double tap cannot add the coins twice; after
		// a claim it stays false until the panel is destroyed.
		if(!isButtonEnable)
			return;
		isButtonEnable = false;
        SaUIMgr.Current.PlayButtonSound();

        int coinsNum_temp = UIUserDatasMgr.GetInstance().Coins;
        UIUserDatasMgr.SetCoin(coinsNum_temp + coinsNum, true, true);

        Vector3 mapTopCoordText = new Vector3(0, 0, 0);

        mapTop = TaskMapPanel.Current != null ? TaskMapPanel.Current.TempCoinObj : null;

        // With no map coin object available, the shared top bar is shown for a while so its coin
        // icon can serve as the flight target, and afterMoveAnimation hides it again.
        if (mapTop == null)
        {
            commonTopUiPanelObj.SetActive(true);
            mapTopCoordText = commonTopUiPanelObj.transform.Find("commonBgLaout/coinBgSp/coinIcon").position;
        }
        else
        {
            mapTopCoordText = TaskMapPanel.Current.TempCoinObj.transform.position;
        }

        SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(coinIcons.transform.position, mapTopCoordText, BrPropId.Coins);
        Invoke("afterMoveAnimation", 1.5f);
    }

    void afterMoveAnimation()
    {
        if (mapTop == null)
        {
            commonTopUiPanelObj.SetActive(false);
        }
        BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bg.finishCall = continueFun;
        bg.PalyEixtAnimation();
    }

    public void continueFun()
    {
        if (close != null)
        {
            close();
        }
		isButtonEnable = true;
        Destroy(gameObject);
    }
}
