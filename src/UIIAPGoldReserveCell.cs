/*
 * Table cell for a gold-reserve offer: shows title, coin amount and store price from a
 * UIIAPDataGoldReserve, and on Buy passes itself to the IAPPanel instance found by name.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIIAPGoldReserveCell : UITableViewCell
{
    public Text txt_Title;
    public Text txt_CoinCount;
    public Text txt_Price;

    private int coinsNum;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AlphaChage(float t)
    {
        GetComponent<CanvasGroup>().alpha = t;
    }

    //设置数据
    public void SetCellData(UIIAPData info)
    {
        // info must be a UIIAPDataGoldReserve; each field is read through the same cast.
        txt_Title.text = ScriptLocalization.Get((info as UIIAPDataGoldReserve).description);
        txt_CoinCount.text = (info as UIIAPDataGoldReserve).coinNum + "";
        //内购id
        string productId = (info as UIIAPDataGoldReserve).iapId;
        //价格
        string priceStr = "$" + (info as UIIAPDataGoldReserve).price;
        // Looks up the displayed price for the product id, passing a "$"-prefixed amount along
        // with it.
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(productId, priceStr);
        txt_Price.text = price;

        coinsNum = (info as UIIAPDataGoldReserve).coinNum;
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        UIIAPPanel panel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
        UIIAPGoldReserveCell cell = gameObject.GetComponent<UIIAPGoldReserveCell>();
        panel.ResetData(cell);
    }
}
