/*
 * Popup that sells the month card. Start hides the side menu, fills in the card's texts and price,
 * and subscribes to purchase success. OnDestroy undoes both of those. Buy starts the store
 * purchase and records it. OnPurchaseSuccessed marks the card as bought and either opens the claim
 * popup, handing callback on to it, or calls callback at once. Every close path goes through the
 * background exit animation, and the object is destroyed in closeObj.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;

public class MonthCardPanel : MonoBehaviour {
	public CloseCallBack callback;
	public SupremeBundleCloseCallback closeCallback;
	public GameObject bg;
	public Text titleText;
	public Text percentText;
	public Text buyButtonText;
    public Button closeButton;
    private UIMonthCardData vipData;

    public SaStaIapPageId pageId;
    [SerializeField]
    private Text m_tpContent;

	void Start ()
    {
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);
		SaSFX.Current.PlayDialogPop();

		// The background and close button start at zero scale. The close button grows in through
		// CloseButtonIn only after the background's enter animation finishes.
		bg.transform.localScale = new Vector3 (0f, 0f, 0f);

        closeButton.transform.localScale = new Vector3(0f, 0f, 0f);

		BgAnimation bgAni = bg.GetComponent<BgAnimation> ();

        bgAni.enterFinishCall = CloseButtonIn;

        vipData = UIIAPDataMgr.GetInstance().GetMonthCardData();

        // The page id is written onto the data object returned by the manager, so a later purchase
        // of this card carries it.
        vipData.pageId = pageId;
		titleText.text = I2.Loc.ScriptLocalization.Get(vipData.description);
		percentText.text = vipData.percent + "%";

        int everyDayNum = vipData.everyDayCoinNum;
        int allDays = vipData.allDays;
        int totalNum = everyDayNum * allDays;

        m_tpContent.text = everyDayNum + " #coin     x " + allDays + " " + I2.Loc.ScriptLocalization.Get("days") + " = " + totalNum + " #coin" + "    " +
                           allDays + " " + I2.Loc.ScriptLocalization.Get("days");

        string iapId = vipData.iapId;
        string defaultPrice = "$" + vipData.price;
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(iapId, defaultPrice);

        buyButtonText.text = price;

        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed += OnPurchaseSuccessed;

    }

    private void OnDestroy()
    {
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed -= OnPurchaseSuccessed;
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    private void CloseButtonIn()
    {
        ItweenUI ani = closeButton.GetComponent<ItweenUI>();
        ani.ScaleChange(0f, 0.6f, "easeOutBack", 0.4f, 0f);
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        if (!UIVIPCard.Current.CheckAndBuy())
        {
            string msg = "Network connection failure";
            SaUIMgr.Current.ShowCommonPanel(msg, string.Empty, null, null, null);
            return;
        }

        DDJni.Startpurchase(vipData.iapId);

        // The card is registered as a purchase in progress after the store call, and a charge
        // request is recorded with its id and price.
        UIIAPDataMgr.GetInstance().AddPurchasingIAP(vipData);
        SaStaRecord.TDOnChargeRequest(vipData.iapId, vipData.price, null);
    }

    private void OnPurchaseSuccessed(UIIAPData iapData)
    {
        UIVIPCard.Current.SetVipIsBuy();

        if (UIVIPCard.Current.CheckAndGetAward() && !UIVIPCard.Current.GetDailyBonusIsCollected())
        {
            // callback is handed to the claim popup, which calls it after its own exit animation.
            SaUIMgr.Current.showMonthCardGetAwardPanel(iapData as UIMonthCardData, true, callback);
        }
        else
        {
            callback();
        }
        // Clearing callback here keeps closeObj from calling it a second time when this panel
        // finishes closing.
        callback = null;
       
        ClosePanel();
    }    

    public void Close()
    {
		SaSFX.Current.PlayButtonClose();

        ClosePanel();
    }

    private void ClosePanel() 
    {
        BgAnimation bgAni = (bg.GetComponent("BgAnimation")) as BgAnimation;
        bgAni.enterAnimationType = 0;
        bgAni.finishCall = closeObj;//定义动画执行完毕回调
        bgAni.PalyEixtAnimation();
    }

    private void closeObj() 
    {
        // Unity destroys the object at the end of the frame, so the callback below still runs.
        Destroy(gameObject);

        if (callback != null)
        {
            callback();
        }
    }
}
