using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixberex;

/// <summary>
/// Coin shop. Lists the shop IAPs in a table, one cell prefab per kind; the month card shows its
/// bought state while the player is VIP. ResetData starts the purchase of the tapped cell, and a
/// finished purchase opens the matching complete panel and rebuilds the list.
/// </summary>
public class UIIAPPanel : MonoBehaviour, UITableViewDelegate, UITableViewDataSource, UIIAPDeleteInterface
{
    public UITableView tableView;
    public GameObject normalCellObj;
    public GameObject goldReserveCellObj;
    public GameObject newPlayerCellObj;
    public GameObject monthCardCellObj;
    public GameObject monthCardBuyCompleteCellObj;
    public Text coinText;

    [HideInInspector]
    public SaStaIapPageId pageId;
    [HideInInspector]
    public CloseCallBack closeCallBack;
    /// <summary>
    /// Set after a month-card purchase, so the rebuilt month-card cell stamps its sold-out seal;
    /// that cell clears it again.
    /// </summary>
    [HideInInspector]
    public bool buyVipComplete;

    private List<UIIAPData> iapList;

    void Awake()
    {
        iapList = UIIAPDataMgr.GetInstance().GetAllIapDatas();
        tableView.Datasource = this;
        tableView.Delegate = this;
    }

    void Start()
    {
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);
        coinText.text = UIUserDatasMgr.GetInstance().Coins.ToString();
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed += OnPurchaseSuccessed;
    }

    void OnDestroy()
    {
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed -= OnPurchaseSuccessed;
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    /// <summary>
    /// Opened for the coin jar (before Start loads the table): the jar's offer, holding the jar's
    /// coins, heads the list.
    /// </summary>
    public void AddGoldReserve()
    {
        UIIAPDataGoldReserve iapData = UIIAPDataMgr.GetInstance().GetGoldReserveIAP();
        iapData.coinNum = UITaskSafeBox.GetCurrentStorage();
        iapList.Insert(0, iapData);
    }

    GameObject PrefabFor(UIIAPData data)
    {
        if (data is UIMonthCardData)
        {
            return UIVIPCard.Current.GetIsVip() ? monthCardBuyCompleteCellObj : monthCardCellObj;
        }
        if (data is UIIAPDataNewPlayer)
        {
            return newPlayerCellObj;
        }
        if (data is UIIAPDataGoldReserve)
        {
            return goldReserveCellObj;
        }
        return normalCellObj;
    }

    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        UIIAPData data = iapList[index];
        GameObject prefab = PrefabFor(data);
        UITableViewCell cell = tableview.DequeueReusableCellWithIdentifier(prefab.name);
        if (null == cell)
        {
            GameObject go = Instantiate(prefab);
            cell = go.GetComponent<UITableViewCell>();
            cell.identifier = prefab.name;
            cell.rcTransform.localScale = Vector3.one;
        }

        if (cell is MonthCardBuyCompleteCell)
        {
            (cell as MonthCardBuyCompleteCell).SetCellData(data, buyVipComplete);
        }
        else if (cell is MonthCardCell)
        {
            (cell as MonthCardCell).SetCellData(data);
        }
        else if (cell is UIIAPNewPlayerCell)
        {
            (cell as UIIAPNewPlayerCell).SetFirstItemData(data);
        }
        else if (cell is UIIAPGoldReserveCell)
        {
            (cell as UIIAPGoldReserveCell).SetCellData(data);
        }
        else
        {
            (cell as UIIAPNormalCell).SetCellData(data);
        }
        return cell;
    }

    public float HeightForIndex(UITableView tableview, int index)
    {
        return PrefabFor(iapList[index]).GetComponent<RectTransform>().sizeDelta.y;
    }

    public uint NumberOfCells(UITableView tableview)
    {
        return (uint)iapList.Count;
    }

    public void OnScrollChanged(Vector2 pos)
    {
    }

    /// <summary>
    /// Named ResetData like the other IAP panels: it starts the purchase for the tapped cell.
    /// </summary>
    public void ResetData(UITableViewCell cell)
    {
        UIIAPData iapData = iapList[cell.index];
        iapData.pageId = pageId;
        DDJni.Startpurchase(iapData.iapId);

        UIIAPDataMgr.GetInstance().AddPurchasingIAP(iapData);
        SaStaRecord.TDOnChargeRequest(iapData.iapId, iapData.price, null);
    }

    public void ReloadData()
    {
        iapList = UIIAPDataMgr.GetInstance().GetAllIapDatas();
        tableView.ReloadData();
    }

    /// <summary>
    /// Counts the coin label up from from to from + add over time seconds.
    /// </summary>
    public void AddNum(int from, int add, float time)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", (float)from, "to", (float)(from + add), "time", time,
            "easeType", "linear", "onupdate", "CoinNumChange", "onupdatetarget", gameObject));
    }

    void CoinNumChange(float t)
    {
        coinText.text = ((int)t).ToString();
    }

    private void OnPurchaseSuccessed(UIIAPData iapData)
    {
        if (iapData is UIMonthCardData)
        {
            UIVIPCard.Current.SetVipIsBuy();
            buyVipComplete = true;
            ReloadData();

            if (UIVIPCard.Current.CheckAndGetAward() && !UIVIPCard.Current.GetDailyBonusIsCollected())
            {
                SaUIMgr.Current.showMonthCardGetAwardPanel(iapData as UIMonthCardData, false, null);
            }
            return;
        }

        if (iapData is UIIAPDataNewPlayer)
        {
            UIIAPDataMgr.GetInstance().SetNewPlayerIAPIsBuy(iapData.no);
        }
        else if (iapData is UIIAPDataGoldReserve)
        {
            UIIAPDataMgr.GetInstance().SetGoldReserveIAPIsBuy();
            // The jar's coins are collected, as the win panel's jar purchase does.
            UITaskSafeBox.SetCoinsIsCollect();
        }
        SaUIMgr.Current.showIAPBuyCompletePanel(iapData, null);
        ReloadData();
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        FullScreenListAnimation listAnimation = tableView.GetComponent<FullScreenListAnimation>();
        // With no visible cells no exit tween calls back, so the panel closes right away.
        if (tableView.GetVisibleCells().Count > 0)
        {
            listAnimation.finishCall = closeObj;
            listAnimation.PalyEixtAnimation();
        }
        else
        {
            listAnimation.PalyEixtAnimation();
            closeObj();
        }
    }

    private void closeObj()
    {
        if (closeCallBack != null)
        {
            closeCallBack();
        }
        Destroy(gameObject);
    }
}
