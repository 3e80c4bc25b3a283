using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Month-card row in the sale list: title, discount, daily coins times days, and price. Buy asks
/// the sale panel to purchase it when server time is known.
/// </summary>
public class VipCardCell : UITableViewCell
{
    public Text titleText;
    public Text percentText;
    public Text contentText;
    public Text priceText;

    public void SetCellData(UIIAPData info)
    {
        UIMonthCardData data = info as UIMonthCardData;
        titleText.text = ScriptLocalization.Get(data.description);
        percentText.text = data.percent + "%";

        int totalNum = data.everyDayCoinNum * data.allDays;
        contentText.text = data.everyDayCoinNum + " #coin" + "    x" + data.allDays + " " + ScriptLocalization.Get("days") +
                           "\n= " + totalNum + " #coin" + "    " + data.allDays + " " + ScriptLocalization.Get("days");

        string defaultPrice = "$" + data.price;
        priceText.text = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(data.iapId, defaultPrice);
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        if (UIVIPCard.Current.CheckAndBuy())
        {
            SalePanel panel = GameObject.Find("SalePanel(Clone)").GetComponent<SalePanel>();
            panel.ResetData(this);
        }
        else
        {
            SaUIMgr.Current.ShowCommonPanel(Ixberex.LocalizationTextHelper.GetLocalTextByKey(Ixberex.eLocalTextKey.NETWORK_CONNECTION_FALURE), string.Empty, null, null, null);
        }
    }
}
