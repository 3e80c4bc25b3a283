/*
 * Fills one sale-bundle row in a table from a UIIAPDataNewPlayer record: title, discount percent,
 * store price and one icon/count slot per tool, while a countdown event keeps the time label
 * current. SetCellData splits the bundle contents into a coin amount and a list of non-coin props.
 * Buy hands this cell to the SalePanel instance found by name, with supremeIndex set to -1.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG;

public class SpecialBundleCell : UITableViewCell
{
    public Text titleText;
    public Text timeText;
    public Text percentText;
    public Text priceText;
    public List<Image> toolIconList;
    public List<Text> toolCountList;
    private int coinsNum;
    private List<BrProp> brPropList = new List<BrProp>();

    // Use this for initialization
    void Start()
    {
        // Subscribed here and removed in OnDestroy so the shop's countdown event never calls into
        // a destroyed cell; the direct call fills the label before the first tick.
        UITaskIAPShop.Current.eventRefreshCountDown += RefreshTime;
        RefreshTime();
    }

    void OnDestroy() {
        UITaskIAPShop.Current.eventRefreshCountDown -= RefreshTime;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AlphaChage(float t)
    {
        GetComponent<CanvasGroup>().alpha = t;
    }

    private void RefreshTime()
    {
        //倒计时
        float last_time = UITaskIAPSale.Current.GetCountDown();
        // Seconds become HH:MM:SS; for 3725.4, hours = 3725/3600 = 1, minutes = 125/60 = 2,
        // seconds = 125%60 = 5, giving "01:02:05". Hours are not wrapped, so 100 or more hours
        // print three digits.
        string hours = string.Format("{0:D2}", Mathf.FloorToInt(last_time) / 3600);
        string min = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) / 60));
        string sec = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) % 60));
        timeText.text = hours + ":" + min + ":" + sec;
    }

    //设置数据
    public void SetCellData(UIIAPData info)
    {
        // Cleared first because a table cell can be filled again with another bundle.
        brPropList.Clear();
        UIIAPDataNewPlayer iapData = info as UIIAPDataNewPlayer;
        titleText.text = string.Format(ScriptLocalization.Get(iapData.description));
        //几折
        percentText.text = iapData.percent + "%";
        //内购id
        string productId = iapData.iapId;
        //价格
        string priceStr = "$" + iapData.price;
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(productId, priceStr);
        priceText.text = price;
        //先设置icon全部隐藏
        for (int i = 0; i < toolIconList.Count; i++)
        {
            // Every slot is hidden first so slots beyond this bundle's tool count stay empty;
            // toolCountList must be at least as long as toolIconList.
            toolIconList[i].gameObject.SetActive(false);
            toolCountList[i].gameObject.SetActive(false);
        }

        //获得类型数量
        int toolsTypeCount = iapData.toolsTypes.Count;
        List<BrPropId> types = iapData.toolsTypes;
        // Slot i shows toolsTypes[i] with toolsNums[i]; both data lists are indexed together, and
        // the UI lists need at least toolsTypes.Count entries.
        for (int i = 0; i < toolsTypeCount; i++)
        {
            //设置显示哪几种类型
            toolIconList[i].gameObject.SetActive(true);
            toolCountList[i].gameObject.SetActive(true);
            //设置显示哪几种类型的icon
            toolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(types[i]);
            //设置类型对应的数量
            toolCountList[i].text = "x" + iapData.toolsNums[i];
            // Coins keep only the last coin amount seen; every other prop becomes its own BrProp
            // entry.
            if (types[i] == BrPropId.Coins)
            {
                coinsNum = iapData.toolsNums[i];
            }
            else
            {
                BrProp brProp = new BrProp();
                brProp.propId = types[i];
                brProp.propNum = iapData.toolsNums[i];
                brPropList.Add(brProp);
            }
        }
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        SalePanel panel = GameObject.Find("SalePanel(Clone)").GetComponent<SalePanel>();
        SpecialBundleCell cell = gameObject.GetComponent<SpecialBundleCell>();
        // -1 is written to supremeIndex before ResetData, while SupremeBundleCell writes 0 or 1.
        int index = -1;
        panel.supremeIndex = index;
        panel.ResetData(cell);
    }
}
