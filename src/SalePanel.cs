using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixberex;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void SupremeBuyCompeleteCallback();
#endif

public delegate void SalePanelCallBack();

/// <summary>
/// Sale list of limited bundles. A month card, a new-player bundle and anything else, treated as a
/// supreme bundle, each use their own cell prefab.
/// </summary>
public class SalePanel : MonoBehaviour, UITableViewDelegate, UITableViewDataSource, UIIAPDeleteInterface
{
    public CloseCallBack callback;
    private List<UIIAPData> saleList;
    public UITableView tableView;
    public GameObject vipCardObj;
    public GameObject specialBundleObj;
    public GameObject supremeBundleObj;
    public GameObject bgPannelObj;
    public SaStaIapPageId pageId;

    /// <summary>
    /// -1 means no supreme option is picked. In that case a purchase that is not a month card is
    /// handled as the new-player bundle, while 0 and 1 pick a supreme sub-option.
    /// </summary>
    public int supremeIndex = -1;

    /// <summary>
    /// The data and table delegates are set in Awake, so they are in place before the table asks
    /// for cells.
    /// </summary>
    private void Awake()
    {
        saleList = UIIAPDataMgr.GetInstance().GetAllSaleData();
        tableView.Datasource = this;
        tableView.Delegate = this;
    }

    void Start()
    {
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);

        Vector2 canvasSize = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;

        int safeIphoneXValue;
        if (DDJni.IsIphoneX())
        {
            safeIphoneXValue = (int)DDJni.GetSafetyArea(true).yMin;    //底部有一个指示条给出的安全区域
        }
        else 
        {
            safeIphoneXValue = 0;
        }
             

        float height = canvasSize.y - 210 - safeIphoneXValue;

        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed += OnPurchaseSuccessed;

        // Both task events reload the list, so ended offers drop out; if the list ends up empty,
        // the panel is destroyed.
        UITaskIAPTop.Current.eventTaskCountdownFinished += TaskFinished;

        UITaskIAPSale.Current.eventTaskFinished += TaskFinished;
    }

    private void ResetList()
    {
        saleList = UIIAPDataMgr.GetInstance().GetAllSaleData();

        // An empty list is never reloaded; instead the panel plays its exit and is destroyed.
        if (saleList.Count > 0)
        {
            tableView.ReloadData();
        }
        else
        {
            tableView.GetComponent<FullScreenListAnimation>().PalyEixtAnimation();

            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed -= OnPurchaseSuccessed;

        UITaskIAPTop.Current.eventTaskCountdownFinished -= TaskFinished;

        UITaskIAPSale.Current.eventTaskFinished -= TaskFinished;
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    private void TaskFinished()
    {
        ResetList();
    }

    /// <summary>
    /// Cells are reused by identifier; a new instance is built only when none is waiting, and its
    /// scale is reset to one.
    /// </summary>
    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        if (saleList[index] is UIMonthCardData)
        {
            VipCardCell cell = (tableview.DequeueReusableCellWithIdentifier("VipCard") as VipCardCell);

            if (null == cell)
            {
                GameObject go = UnityEngine.Object.Instantiate(vipCardObj) as GameObject;
                cell = go.GetComponent<VipCardCell>();
                cell.identifier = "VipCard";
                cell.rcTransform.localScale = Vector3.one;
            }

            cell.SetCellData(saleList[index]);

            return cell;
        }
        else if (saleList[index] is UIIAPDataNewPlayer)
        {
            SpecialBundleCell cell = (tableview.DequeueReusableCellWithIdentifier("SpecialBundle") as SpecialBundleCell);

            if (null == cell)
            {
                GameObject go = UnityEngine.Object.Instantiate(specialBundleObj) as GameObject;
                cell = go.GetComponent<SpecialBundleCell>();
                cell.identifier = "SpecialBundle";
                cell.rcTransform.localScale = Vector3.one;
            }

            cell.SetCellData(saleList[index]);

            return cell;
        }
        else
        {
            SupremeBundleCell cell = (tableview.DequeueReusableCellWithIdentifier("SupremeBundle") as SupremeBundleCell);

            if (null == cell)
            {
                GameObject go = UnityEngine.Object.Instantiate(supremeBundleObj) as GameObject;
                cell = go.GetComponent<SupremeBundleCell>();
                cell.identifier = "SupremeBundle";
                cell.rcTransform.localScale = Vector3.one;
            }

            cell.SetCellData(saleList[index]);

            return cell;
        }
    }

    /// <summary>
    /// Each row's height comes from the size of its prefab, so it must match the kind of cell
    /// chosen in CellForIndex.
    /// </summary>
    public float HeightForIndex(UITableView tableview, int index)
    {
        if (saleList[index] is UIMonthCardData)
        {
            return this.vipCardObj.GetComponent<RectTransform>().sizeDelta.y;
        }
        else if (saleList[index] is UIIAPDataNewPlayer)
        {
            return this.specialBundleObj.GetComponent<RectTransform>().sizeDelta.y;
        }
        else
        {
            return this.supremeBundleObj.GetComponent<RectTransform>().sizeDelta.y;
        }
    }

    public uint NumberOfCells(UITableView tableview)
    {
        return (uint)this.saleList.Count;
    }

    public void OnScrollChanged(Vector2 pos)
    {
    }

    public void close()
    {
        SaSFX.Current.PlayButtonClose();

        // With no visible cells no exit tween would call back, so the panel closes right away.
        if (tableView.GetVisibleCells().Count > 0)
        {
            tableView.GetComponent<FullScreenListAnimation>().PalyEixtAnimation();
            tableView.GetComponent<FullScreenListAnimation>().finishCall = () =>
            {
                closeObj();
            };//定义动画执行完毕回调
        }
        else 
        {
            tableView.GetComponent<FullScreenListAnimation>().PalyEixtAnimation();
            closeObj();
        }
    }

    private void closeObj() 
    {
        if (callback != null) 
        {
            callback();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Named ResetData, but it starts the purchase for the tapped cell.
    /// </summary>
    public void ResetData(UITableViewCell cell)
    {
        int index = cell.index;

        UIIAPData iapData = saleList[index];

        //只有最尊宝箱才会有是索引
        if (iapData is SupremeBundleData)
        {
            iapData = (iapData as SupremeBundleData).supremeBundleDatas[supremeIndex];
        }

        iapData.pageId = pageId;
        DDJni.Startpurchase(iapData.iapId);

        UIIAPDataMgr.GetInstance().AddPurchasingIAP(iapData);
        SaStaRecord.TDOnChargeRequest(iapData.iapId, iapData.price, null);
    }

    public void ReloadData()
    {
        ResetList();
    }

    private void OnPurchaseSuccessed(UIIAPData iapData)
    {
        if (iapData is UIMonthCardData)//购买的是月卡
        {
            UIVIPCard.Current.SetVipIsBuy();

            ReloadData();

            // After a month-card purchase the list is reloaded first, and the claim popup is
            // offered only if today's bonus has not been collected yet.
            if (UIVIPCard.Current.CheckAndGetAward() && !UIVIPCard.Current.GetDailyBonusIsCollected())
            {
                SaUIMgr.Current.showMonthCardGetAwardPanel(iapData as UIMonthCardData, true, null);
            }
            return;
        }

        switch (supremeIndex)
        {
            case -1: //购买的是首充特惠
                UITaskIAPSale.Current.SetIAPOnSale();

                UIIAPDataMgr.GetInstance().SetBuyIAPNewPlayerPanel(true);
                SaUIMgr.Current.showIAPBuyCompletePanel(iapData, null);

                ReloadData();
                break;
            case 0:
            case 1: //最尊特惠
                UITaskIAPTop.Current.SetIAPOnSale(supremeIndex);
                SaUIMgr.Current.showSupremeBuyCompletePanel(iapData, PlayBuSuccessAnimation);

                //解封界面
                var targetObj = GameObject.Find("SalePanel(Clone)/Bg/TableView/Viewport/Content/SupremeBundleCell(Clone)");
                SupremeBundleCell cell = targetObj.GetComponent<SupremeBundleCell>();
                cell.setVisible();
                break;
        }
    }

    private void PlayBuSuccessAnimation()
    {
        //打开购买成功界面  关闭后 执行scrollview播放动画
        var targetObj = GameObject.Find("SalePanel(Clone)/Bg/TableView/Viewport/Content/SupremeBundleCell(Clone)");
        SupremeBundleCell cell = targetObj.GetComponent<SupremeBundleCell>();

        cell.playBuySuccessAnimation();
    }
    
}
