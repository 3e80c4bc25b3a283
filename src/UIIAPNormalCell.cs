/*
 * Fills one store table cell that sells a coin amount from a UIIAPData entry that must be a
 * UIIAPDataNormal. It shows the count and the price looked up by product id, and keeps the count
 * in coinsNum. Buy passes this cell to the panel's ResetData.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIIAPNormalCell : UITableViewCell
{
    public Text txt_CoinCount;
    public Text txt_Price;

    int coinsNum;

    public UIIAPNormalCell() { }

	void Start () {
	}

	void Update () {
	}

    public void AlphaChage(float t)
    {
        this.GetComponent<CanvasGroup>().alpha = t;
    }

    public void SetCellData(UIIAPData info)
    {
        // Appending string.Empty turns the int into text, so 500 shows as "500".
        txt_CoinCount.text = (info as UIIAPDataNormal).coinNum + string.Empty;

        string productId = (info as UIIAPDataNormal).iapId;
        // With price 0.99 this fallback is "$0.99".
        string defaultPrice = "$" + (info as UIIAPDataNormal).price;
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(productId, defaultPrice);
        txt_Price.text = price;

        coinsNum = (info as UIIAPDataNormal).coinNum;
    }
    
    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        UIIAPPanel panel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
        UIIAPNormalCell item = this.gameObject.GetComponent<UIIAPNormalCell>();
        panel.ResetData(item);
    }
}
