/*
 * Fills one store table cell with a new-player offer from a UIIAPData entry that must be a
 * UIIAPDataNewPlayer. It shows the localized title, the percent and the price looked up by product
 * id, and one icon and count slot per bundled item. Coin amounts go into coinsNum, and every other
 * item becomes a BrProp in brPropList, which is rebuilt on each call. Buy passes this cell to the
 * panel's ResetData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIIAPNewPlayerCell : UITableViewCell
{
    public Text mTitle;
    public Text mPercent;
    public Text mPrice;
    public List<Image> toolList;
    public List<Text> toolNumList;

    int coinsNum;

    List<BrProp> brPropList = new List<BrProp>();

    public UIIAPNewPlayerCell() { }

	void Start () {
	}
	
	void Update () {
	}

    public void SetFirstItemData(UIIAPData info)
    {
        // Clearing first keeps items from earlier data from piling up when the cell is reused.
        brPropList.Clear();

        mTitle.text = string.Format(I2.Loc.ScriptLocalization.Get((info as UIIAPDataNewPlayer).description));
        mPercent.text = (info as UIIAPDataNewPlayer).percent + "%";

        string productId = (info as UIIAPDataNewPlayer).iapId;
        string defaultPrice = "$" + (info as UIIAPDataNewPlayer).price;
        string price = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(productId, defaultPrice);
        mPrice.text = price;
        // All slots are hidden, then only the first count are shown again, so toolList and
        // toolNumList need at least as many entries as toolsTypes.
        for (int i = 0; i < toolList.Count; i++)
        {
            toolList[i].gameObject.SetActive(false);
            toolNumList[i].gameObject.SetActive(false);
        }

        int count = (info as UIIAPDataNewPlayer).toolsTypes.Count;
        List<BrPropId> toolsTypes = (info as UIIAPDataNewPlayer).toolsTypes;
        for (int i = 0; i < count; i++)
        {
            toolList[i].gameObject.SetActive(true);
            toolNumList[i].gameObject.SetActive(true);
            toolList[i].sprite = GetStageData.GetToolSpriteByPropId(toolsTypes[i]);
            toolNumList[i].text = "x" + (info as UIIAPDataNewPlayer).toolsNums[i];
            // Coins stay out of brPropList, and if several coin entries exist, the last one sets
            // coinsNum.
            if (toolsTypes[i] == BrPropId.Coins)
            {
                coinsNum = (info as UIIAPDataNewPlayer).toolsNums[i];
            }
            else
            {
                BrProp temp = new BrProp();
                temp.propId = toolsTypes[i];
                temp.propNum = (info as UIIAPDataNewPlayer).toolsNums[i];
                brPropList.Add(temp);
            }
        }
    }

    public void AlphaChage(float t)
    {
        this.GetComponent<CanvasGroup>().alpha = t;
    }

    public void Buy()
    {
        SaSFX.Current.PlayButtonSound();
        // The panel is found by its spawned clone name, so this needs that object to be active in
        // the scene.
        UIIAPPanel panel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
        UIIAPNewPlayerCell item = this.gameObject.GetComponent<UIIAPNewPlayerCell>();
        panel.ResetData(item);
    }
}
