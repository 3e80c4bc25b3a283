/*
 * Shows one month-card row in the shop table once the card has been bought. SetCellData fills in
 * the title, daily coins and store price. It compares the days left on the player's card with the
 * card data's remainDays to decide whether to offer renewal or show the seal. When buyVipComplete
 * is passed in, the cell plays a delayed seal stamp. Buy checks with UIVIPCard and then hands this
 * cell to the IAP panel's ResetData.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;
using I2.Loc;

public class MonthCardBuyCompleteCell : UITableViewCell {
    public Text titleText;
	public Text remainDaysText;
    public Text everyDayCoinNumText;
    public Text priceText;
    public Button buyButton;
    public GameObject sealObj;
    private void Start()
    {
    }
    private void Update()
    {

    }

    /// <summary>
    /// Needs a CanvasGroup on the same object, because GetComponent is not null-checked.
    /// </summary>
    public void AlphaChage(float t)
    {
        GetComponent<CanvasGroup>().alpha = t;
    }

    public void SetCellData(UIIAPData info, bool buyVipComplete)
    {
		titleText.text = ScriptLocalization.Get((info as UIMonthCardData).description);

        int MaxRemainDays = (info as UIMonthCardData).remainDays;
        int remainDays = UIVIPCard.Current.GetRemainderDays();
        // At or below the card's remainDays threshold the card can be renewed, so the buy button
        // and price are shown. Above it, the seal replaces them.
        if (remainDays <= MaxRemainDays)
        {
            buyButton.gameObject.SetActive(true);
            priceText.gameObject.SetActive(true);
            sealObj.SetActive(false);
            remainDaysText.text = "<color=#F24F85>" + remainDays + "" + "</color>";
        }
        else
        {
            buyButton.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            sealObj.SetActive(true);
            remainDaysText.text = "<color=#FFFFFF>" + remainDays + string.Empty + "</color>";
        }

        int everyDayNum = (info as UIMonthCardData).everyDayCoinNum;
		everyDayCoinNumText.text = everyDayNum + string.Empty;
        
        string iapId = (info as UIMonthCardData).iapId;
        string defaultPrice = "$" + (info as UIMonthCardData).price;
        // The configured price with a dollar prefix is passed as the default for the store price
        // lookup.
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(iapId, defaultPrice);

        priceText.text = price;

        //购买成功后，不让玩家点击购买按钮
        if (buyVipComplete)
        {
            UIIAPPanel iapPanel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
            // Clears the panel's flag here, so the stamp plays once and not on each later fill of
            // the cell.
            iapPanel.buyVipComplete = false;
            // The seal is kept at zero scale during the 0.5 s wait, so it stays hidden until
            // showSoldOut stamps it in.
            sealObj.transform.localScale = new Vector3(0f, 0f, 0f);
            Invoke("showSoldOut", 0.5f);
            buyButton.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
        }
        else
        {
            sealObj.transform.localScale = new Vector3(1f, 1f, 1f);
        }       
    }

    private void showSoldOut()
    {
        buyButton.interactable = false;
        sealObj.SetActive(true);

        ItweenUI ani = sealObj.GetComponent<ItweenUI>();
        // Grows the seal from double size down to 1 while it moves up 15 units. playSealSound runs
        // when this tween ends.
        ani.ScaleChange(2f, 1f, "easeInBack", 0.5f, 0f);

        float curPosY = sealObj.transform.localPosition.y;
        ani.PostionYChange(curPosY, curPosY + 15f, "easeInBack", 0.5f, 0f, "time");

        ani.callBackNoKey = playSealSound;
    }

    private void playSealSound() 
    {
        SaSFX.Current.PlaySealSound();
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        if (UIVIPCard.Current.CheckAndBuy())
        {
            UIIAPPanel iapPanel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();

            MonthCardBuyCompleteCell monthCell = gameObject.GetComponent<MonthCardBuyCompleteCell>();
            iapPanel.ResetData(monthCell);
        }
        else
        {
			SaUIMgr.Current.ShowCommonPanel(LocalizationTextHelper.GetLocalTextByKey (eLocalTextKey.NETWORK_CONNECTION_FALURE), string.Empty, null, null, null);
        }
    }
}
