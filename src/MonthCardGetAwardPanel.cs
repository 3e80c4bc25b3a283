/*
 * Popup for claiming the month card's daily coins. Start reads vipData, so it must be set before
 * Start runs, and fills in the coin amount and remaining-days text. Claim adds the coins and marks
 * today's bonus as collected. It flies coin icons to either the map's coin counter or the IAP
 * panel's counter, depending on isMapEnter. The panel then plays its exit animation and calls
 * callback only after that animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonthCardGetAwardPanel : MonoBehaviour {
    public CloseCallBack callback;

    public GameObject bgObj;
    public Text coinNumText;
	public Text daysText;

    [SerializeField]
	private Text m_textContent;

    public GameObject startCoinObj;
    public UIMonthCardData vipData;

    public bool isMapEnter;
    private int coinNum;

	public Image posterImage;

    void Start()
    {
        SaSFX.Current.PlayDialogPop();

		string remainDays = string.Format("{0}", UIVIPCard.Current.GetRemainderDays());

        coinNum = vipData.everyDayCoinNum;

		coinNumText.text = "+ " + coinNum;
        
        // The same threshold as the shop cell picks one of two localized templates. Both templates
        // get the remaining days as argument {0}.
        if (UIVIPCard.Current.GetRemainderDays() <= vipData.remainDays)
        {
			daysText.text = string.Format(Ixberex.LocalizationTextHelper.GetLocalTextByKey(Ixberex.eLocalTextKey.MONTH_CARD_GET_AWARD_PANEL_REMAIN_DAYS_1), remainDays);
        }
        else 
        {
			daysText.text = string.Format(Ixberex.LocalizationTextHelper.GetLocalTextByKey(Ixberex.eLocalTextKey.MONTH_CARD_GET_AWARD_PANEL_REMAIN_DAYS_2), remainDays);
        }

		m_textContent.text = string.Format(Ixberex.LocalizationTextHelper.GetLocalTextByKey(Ixberex.eLocalTextKey.MONTH_CARD_GET_AWARD_PANEL_REMAIN_TEXT), remainDays);
		posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_yuekalingqu_tu");
    }

    public void Claim()
    {
        SaSFX.Current.PlayButtonSound();

        //金币飞向金币框  数量增加
        GameObject obj;
        if (isMapEnter)
        {
            // The coins are credited the same way on both paths. Only the fly target and the
            // counter animation differ.
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + coinNum, true, false);
            obj = TaskMapPanel.Current.TempCoinObj;
        }
        else
        {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + coinNum, true, false);
            obj = transform.parent.Find("IAPPanel(Clone)/Bg/TopBg/Coin").gameObject;
            UIIAPPanel iapPanel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
            // Coins already includes the reward at this point, so the counter starts at the old
            // total and counts up by coinNum over 0.5 s.
            iapPanel.AddNum(UIUserDatasMgr.GetInstance().Coins - coinNum, coinNum, 0.5f);
        }

        // Marks today's bonus as collected before closing. Other code checks this flag with
        // GetDailyBonusIsCollected before it offers the claim popup.
        UIVIPCard.Current.SetDailyBonusIsCollected();

        SaUIMgr.Current.RefreshUI(RefreshUIType.Coins, coinNum);

        SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(startCoinObj.transform.position, obj.transform.position, BrPropId.Coins); 
        ClosePanel();
    }
	
	private void ClosePanel()
    {
        BgAnimation bgAni = (bgObj.GetComponent("BgAnimation")) as BgAnimation;
		bgAni.finishCall = closeObj;//定义动画执行完毕回调
		bgAni.PalyEixtAnimation();
    }
    
    private void closeObj()
    {
        // callback runs here, after the exit animation has finished, rather than at the moment
        // Claim is pressed.
        if (callback != null)
        {
            callback();
        }

        Destroy(gameObject);
    }
}
