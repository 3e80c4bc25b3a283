/*
 * Fills one month-card row in the shop table with its title, discount percent, coin breakdown and
 * store price. Buy checks with UIVIPCard and then passes this cell to the IAP panel's ResetData,
 * or shows a network-failure message if the check fails.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;
using I2.Loc;

public class MonthCardCell : UITableViewCell {
    public Text titleText;
    public Text percentText;

    [SerializeField]
    public Text m_nTextPicNew;

    public Text priceText;
    private void Start()
    {
    }
    private void Update()
    {

    }

    public void AlphaChage(float t)
    {
        GetComponent<CanvasGroup>().alpha = t;
    }

    public void SetCellData(UIIAPData info)
    {
        titleText.text = ScriptLocalization.Get((info as UIMonthCardData).description);
        percentText.text = (info as UIMonthCardData).percent + "%";

        int everyDayNum = (info as UIMonthCardData).everyDayCoinNum;
        int allDays = (info as UIMonthCardData).allDays;
        // The total is the daily amount times the number of days. For example, 100 coins over 30
        // days gives 3000.
        int totalNum = everyDayNum * allDays;

        m_nTextPicNew.text =everyDayNum+" #coin" +"    x" +allDays + " "+ ScriptLocalization.Get("days")+
                                "\n= "+ totalNum+ " #coin" + "    " + allDays + " "+ ScriptLocalization.Get("days");

        string iapId = (info as UIMonthCardData).iapId;
        string defaultPrice = "$" + (info as UIMonthCardData).price;
        // The configured price with a dollar prefix is the default passed to the store price
        // lookup.
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(iapId, defaultPrice);

        priceText.text = price;
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        // When CheckAndBuy fails, nothing is purchased and only the localized network-failure
        // panel appears.
        if (UIVIPCard.Current.CheckAndBuy())
        {
			UIIAPPanel iapPanel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();

            MonthCardCell monthCell = gameObject.GetComponent<MonthCardCell>();
            iapPanel.ResetData(monthCell);
        }
        else
        {
			SaUIMgr.Current.ShowCommonPanel(LocalizationTextHelper.GetLocalTextByKey (eLocalTextKey.NETWORK_CONNECTION_FALURE), string.Empty, null, null, null);
        }
    }
}
