/*
 * Shows two bundles, top and bottom, from one SupremeBundleData entry as a single table cell,
 * darkening and stamping whichever half UITaskIAPTop reports as already bought. Buy presses record
 * the chosen half in buyBundleIndex and pass the cell to the SalePanel instance found by name.
 * After a purchase, setVisible marks that half bought and blocks the other button,
 * playBuySuccessAnimation shows the stamp after a delay, and playSealSound unblocks the other
 * button, or reloads the panel and fires closeCallback once both halves are bought.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG;

public class SupremeBundleCell : UITableViewCell
{
    /// <summary>
    /// Called from resetCell after SalePanel has reloaded, once both halves are bought.
    /// </summary>
    public SupremeBundleCloseCallback closeCallback;
    public Text titleText;
    public Text timeText;
    public List<Image> topToolIconList;
    public List<Text> topToolNumList;
    public List<Image> bottomToolIconList;
    public List<Text> bottomToolNumList;
    public Text topPercent;
    public Text topBuyButtonText;
    public Text bottomPercent;
    public Text bottomBuyButtonText;
    public Button topBuyButton;
    public Button bottomBuyButton;
    public Image topBlackKuang;
    public Image bottomBlackKuang;
    public Image topSoldOut;
    public Image bottomSoldOut;

    /// <summary>
    /// Entry 0 of the cell data, shown in the top half; bottomBundleData is entry 1.
    /// </summary>
    private UIIAPDataNewPlayer topBundleData;
    private UIIAPDataNewPlayer bottomBundleData;
    /// <summary>
    /// 0 for top, 1 for bottom; set by the last buy press and read by showSoldOut and setVisible to
    /// pick the half.
    /// </summary>
    private int buyBundleIndex;
    /// <summary>
    /// True once the top bundle is bought, either from UITaskIAPTop at fill time or through
    /// setVisible; playSealSound checks both flags.
    /// </summary>
    private bool isBuyTopBundle;
    private bool isBuyBottomBundle;

    // Use this for initialization
    void Start()
    {
        UITaskIAPTop.Current.eventRefreshCountDown += RefreshTime;
        RefreshTime();
    }

    void OnDestroy() {
        UITaskIAPTop.Current.eventRefreshCountDown -= RefreshTime;
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void RefreshTime()
    {
        //倒计时
        float last_time = UITaskIAPTop.Current.GetCountDown();
        // Same HH:MM:SS split as the other cells, e.g. 59.9 seconds gives "00:00:59".
        string hours = string.Format("{0:D2}", Mathf.FloorToInt(last_time) / 3600);
        string min = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) / 60));
        string sec = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) % 60));
        timeText.text = hours + ":" + min + ":" + sec;
    }

    public void AlphaChage(float t)
    {
        GetComponent<CanvasGroup>().alpha = t;
    }

    public void SetCellData(UIIAPData info)
    {
        // Sold state comes from UITaskIAPTop by package index, 0 for top and 1 for bottom, and
        // sets the flag, button, dark frame and stamp together.
        if(UITaskIAPTop.Current.GetIapIsBuyOfCurrentPackage(0)){
            isBuyTopBundle = true;
            topBuyButton.interactable = false;
            topBlackKuang.gameObject.SetActive(true);
            topSoldOut.gameObject.SetActive(true);
        }else{
            isBuyTopBundle = false;
            topBuyButton.interactable = true;
            topBlackKuang.gameObject.SetActive(false);
            topSoldOut.gameObject.SetActive(false);
        }

        if(UITaskIAPTop.Current.GetIapIsBuyOfCurrentPackage(1)){
            isBuyBottomBundle = true;
            bottomBuyButton.interactable = false;
            bottomBlackKuang.gameObject.SetActive(true);
            bottomSoldOut.gameObject.SetActive(true);
        }else{
            isBuyBottomBundle = false;
            bottomBuyButton.interactable = true;
            bottomBlackKuang.gameObject.SetActive(false);
            bottomSoldOut.gameObject.SetActive(false);
        }

        // Hides every slot first, so a reused cell with fewer tools shows no leftover icons.
        initView();

        // info must be a SupremeBundleData with at least two entries; the cast and both indexes
        // rely on that.
        topBundleData = (info as SupremeBundleData).supremeBundleDatas[0];
        int topBundleTypeCount = topBundleData.toolsTypes.Count;
        for(int i = 0;i< topBundleTypeCount;i++){
            topToolIconList[i].gameObject.SetActive(true);
            topToolNumList[i].gameObject.SetActive(true);
            topToolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(topBundleData.toolsTypes[i]);
            topToolNumList[i].text = "x "+topBundleData.toolsNums[i];
        }

        topPercent.text = topBundleData.percent + "%";
        string topPriceStr = "$"+topBundleData.price;
        string topPrice = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(topBundleData.iapId, topPriceStr);
        topBuyButtonText.text = topPrice;
        // The cell title comes from the top bundle's description only.
        titleText.text = string.Format(ScriptLocalization.Get(topBundleData.description));

        bottomBundleData = (info as SupremeBundleData).supremeBundleDatas[1];
        int bottomBundleTypeCount = bottomBundleData.toolsTypes.Count;
        for(int i = 0;i < bottomBundleTypeCount;i++){
            bottomToolIconList[i].gameObject.SetActive(true);
            bottomToolNumList[i].gameObject.SetActive(true);
            bottomToolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(bottomBundleData.toolsTypes[i]);
            bottomToolNumList[i].text = "x "+bottomBundleData.toolsNums[i];
        }
        bottomPercent.text = bottomBundleData.percent + "%";
        string bottomPriceStr = "$"+bottomBundleData.price;
        string bottomPrice = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(bottomBundleData.iapId, bottomPriceStr);
        bottomBuyButtonText.text = bottomPrice;
    }

    /// <summary>
    /// Turns off every icon and count slot in both halves; each count list must be at least as long
    /// as its icon list.
    /// </summary>
    private void initView(){
        for(int i = 0;i < topToolIconList.Count;i++){
            topToolIconList[i].gameObject.SetActive(false);
            topToolNumList[i].gameObject.SetActive(false);
        }

        for(int i = 0;i < bottomToolIconList.Count;i++){
            bottomToolIconList[i].gameObject.SetActive(false);
            bottomToolNumList[i].gameObject.SetActive(false);
        }
    }

    public void topBuy()
    {
        SaSFX.Current.PlayButtonSound();
        buyBundleIndex = 0;
        SalePanel panel = GameObject.Find("SalePanel(Clone)").GetComponent<SalePanel>();
        SupremeBundleCell cell = gameObject.GetComponent<SupremeBundleCell>();
        // supremeIndex tells SalePanel which half of this cell was chosen.
        panel.supremeIndex = buyBundleIndex;
        panel.ResetData(cell);
    }

    public void BottomBuy()
    {
        buyBundleIndex = 1;
        SalePanel panel = GameObject.Find("SalePanel(Clone)").GetComponent<SalePanel>();
        SupremeBundleCell cell = gameObject.GetComponent<SupremeBundleCell>();
        panel.supremeIndex = buyBundleIndex;
        panel.ResetData(cell);
    }

    public void playBuySuccessAnimation(){
        // Invoke looks the method up by name, so renaming showSoldOut breaks this without a
        // compile error; it runs 0.7 s later.
        Invoke("showSoldOut",0.7f);
    }

    private void showSoldOut(){
        ItweenUI itween;
        if(buyBundleIndex == 0){
            topBlackKuang.gameObject.SetActive(true);
            topSoldOut.gameObject.SetActive(true);
            itween = topSoldOut.GetComponent<ItweenUI>();
        }else{
            bottomBlackKuang.gameObject.SetActive(true);
            bottomSoldOut.gameObject.SetActive(true);
            itween = bottomSoldOut.GetComponent<ItweenUI>();
        }
        // The stamp shrinks from scale 2 to 1 and rises 15 units over 0.5 s; when the tween ends,
        // playSealSound runs.
        itween.ScaleChange(2, 1, "easeInBack", 0.5f);
        float y = topSoldOut.transform.localPosition.y;
        itween.PostionYChange(y,y+15,"easeInBack",0.5f,0,"time");
        itween.callBackNoKey = playSealSound;
    }

    private void playSealSound(){
        SaSFX.Current.PlaySealSound();
        // Buttons blocked in setVisible during the animation are turned back on here, only for
        // halves not yet bought.
        if(!isBuyBottomBundle){
            bottomBuyButton.enabled = true;
        }
        if(!isBuyTopBundle){
            topBuyButton.enabled = true;
        }
        // With both halves bought the cell has nothing left to sell, so resetCell runs 0.3 s
        // later, again by name.
        if(isBuyTopBundle && isBuyBottomBundle){
            Invoke("resetCell",0.3f);
        }
    }

    private void resetCell(){
        SalePanel panel = GameObject.Find("SalePanel(Clone)").GetComponent<SalePanel>();
        panel.ReloadData();
        if(closeCallback != null){
            closeCallback();
        }
    }

    /// <summary>
    /// The bought half loses interactable for good; the other half only has enabled cleared, which
    /// stops clicks until playSealSound turns it back on.
    /// </summary>
    public void setVisible(){
        if(buyBundleIndex == 0){
            isBuyTopBundle = true;
            topBuyButton.interactable = false;
            if(!isBuyBottomBundle){
                bottomBuyButton.enabled = false;
            }
        }else{
            isBuyBottomBundle = true;
            bottomBuyButton.interactable = false;
            if(!isBuyTopBundle){
                topBuyButton.enabled = false;
            }
        }
    }
}
