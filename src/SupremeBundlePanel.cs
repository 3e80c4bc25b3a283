/*
 * Standalone popup that offers the two supreme bundles from UIIAPDataMgr side by side, starts the
 * store purchase when either buy button is pressed, and closes itself when the UITaskIAPTop
 * countdown ends or both bundles are bought. Start sets sold state, zeroes the background and
 * close button for the BgAnimation entrance, and subscribes to purchase-success and countdown
 * events that OnDestroy removes. A press stores the side in buyBundleIndex; OnPurchaseSuccessed
 * marks that side sold and shows SupremeBuyCompletePanel with playBuySuccessAnimation as its
 * callback, which later stamps the side and unblocks the other button.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG;

public class SupremeBundlePanel : MonoBehaviour
{
    /// <summary>
    /// Invoked from closeObj right after the panel object is passed to Destroy.
    /// </summary>
    public SupremeBundleCloseCallback closeCallback;
    public GameObject bg;
    public Text titleText;
    public Text timeText;
    public List<Image> leftToolIconList;
    public List<Text> leftToolNumList;
    public List<Image> rightToolIconList;
    public List<Text> rightToolNumList;
    public Text leftPercent;
    public Text leftBuyButtonText;
    public Text rightPercent;
    public Text rightBuyButtonText;
    public Button closeButton;
    public Button leftBuyButton;
    public Button rightBuyButton;

    public Image leftBlackKuang;

    public Image rightBlackKuang;

    public Image leftSoldOut;

    public Image rightSoldOut;

    private UIIAPDataNewPlayer leftBundleData;
    private UIIAPDataNewPlayer rightBundleData;
    /// <summary>
    /// Side of the latest buy press, 0 left or 1 right; OnPurchaseSuccessed relies on it still
    /// holding the pressed side when the success event arrives.
    /// </summary>
    private int buyBundleIndex;
    private bool isBuyLeftBundle;
    private bool isBuyRightBundle;
	/// <summary>
	/// Copied onto the bundle data before each purchase request.
	/// </summary>
	public SaStaIapPageId pageId;

	// Use this for initialization
	void Start ()
    {
        // Package 0 is the left bundle and 1 the right, matching GetSupremeBundle(0) and (1) in
        // initData.
        if(UITaskIAPTop.Current.GetIapIsBuyOfCurrentPackage(0)){
            isBuyLeftBundle = true;
            leftBuyButton.interactable = false;
            leftBlackKuang.gameObject.SetActive(true);
            leftSoldOut.gameObject.SetActive(true);
        }else{
            isBuyLeftBundle = false;
            leftBuyButton.interactable = true;
            leftBlackKuang.gameObject.SetActive(false);
            leftSoldOut.gameObject.SetActive(false);
        }

        if(UITaskIAPTop.Current.GetIapIsBuyOfCurrentPackage(1)){
            isBuyRightBundle = true;
            rightBuyButton.interactable = false;
            rightBlackKuang.gameObject.SetActive(true);
            rightSoldOut.gameObject.SetActive(true);
        }else{
            isBuyRightBundle = false;
            rightBuyButton.interactable = true;
            rightBlackKuang.gameObject.SetActive(false);
            rightSoldOut.gameObject.SetActive(false);
        }


        SaSFX.Current.PlayDialogPop();
        // Background and close button start at scale zero; BgAnimation's enterFinishCall runs
        // CloseButtonIn, which grows the close button from 0 to 0.6 over 0.4 s.
        bg.transform.localScale = new Vector3(0,0,0);
        closeButton.transform.localScale = new Vector3(0,0,0);
        BgAnimation bgAnim = bg.GetComponent<BgAnimation>();
        bgAnim.enterFinishCall = CloseButtonIn;
        // Each subscription here is removed in OnDestroy so the singletons do not call into a
        // destroyed panel.
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed += OnPurchaseSuccessed;
        initView();
        initData();

        UITaskIAPTop.Current.eventRefreshCountDown += RefreshTime;
        UITaskIAPTop.Current.eventTaskCountdownFinished += TaskFinished;
        // Fills the timer immediately instead of waiting for the first countdown tick.
        RefreshTime();
    }

    void OnDestroy() {
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed -= OnPurchaseSuccessed;
        UITaskIAPTop.Current.eventRefreshCountDown -= RefreshTime;
        UITaskIAPTop.Current.eventTaskCountdownFinished -= TaskFinished;
    }

    private void RefreshTime()
    {
        //倒计时
        float last_time = UITaskIAPTop.Current.GetCountDown();
        string hours = string.Format("{0:D2}", Mathf.FloorToInt(last_time) / 3600);
        string min = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) / 60));
        string sec = string.Format("{0:D2}", (Mathf.FloorToInt(last_time % 3600) % 60));
        timeText.text = hours + ":" + min + ":" + sec;
    }

    /// <summary>
    /// When the offer countdown ends the panel closes the same way as the close button, without its
    /// sound.
    /// </summary>
    private void TaskFinished(){
        ClosePanel();
    }

    private void CloseButtonIn(){
        ItweenUI closeBt = closeButton.GetComponent<ItweenUI>();
        closeBt.ScaleChange(0,0.6f,"easeOutBack",0.4f);
    }

    /// <summary>
    /// Hides every slot; initData then turns on only as many as each bundle has tools, so icon
    /// lists need at least that many entries and count lists at least as many as icon lists.
    /// </summary>
    private void initView(){
        for(int i = 0;i < leftToolIconList.Count;i++){
            leftToolIconList[i].gameObject.SetActive(false);
            leftToolNumList[i].gameObject.SetActive(false);
        }

        for(int i = 0;i < rightToolIconList.Count;i++){
            rightToolIconList[i].gameObject.SetActive(false);
            rightToolNumList[i].gameObject.SetActive(false);
        }
    }

    private void initData(){
        leftBundleData = UIIAPDataMgr.GetInstance().GetSupremeBundle(0);
        int lefyBundleTypeCount = leftBundleData.toolsTypes.Count;
        for(int i = 0;i < lefyBundleTypeCount;i++){
            leftToolIconList[i].gameObject.SetActive(true);
            leftToolNumList[i].gameObject.SetActive(true);
            leftToolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(leftBundleData.toolsTypes[i]);
            leftToolNumList[i].text = "x "+leftBundleData.toolsNums[i];
        }

        leftPercent.text = leftBundleData.percent + "%";
        string leftPriceStr = "$ "+leftBundleData.price;
        string leftPrice = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(leftBundleData.iapId, leftPriceStr);
        // The button text is the localized "Buy" followed by the store price string.
        leftBuyButtonText.text = string.Format(ScriptLocalization.Get("Buy"))+leftPrice;
        titleText.text = ScriptLocalization.Get(leftBundleData.description);

        rightBundleData = UIIAPDataMgr.GetInstance().GetSupremeBundle(1);
        int rightBundleTypeCount = rightBundleData.toolsTypes.Count;
        for(int i = 0;i < rightBundleTypeCount;i++){
            rightToolIconList[i].gameObject.SetActive(true);
            rightToolNumList[i].gameObject.SetActive(true);
            rightToolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(rightBundleData.toolsTypes[i]);
            rightToolNumList[i].text = "x "+rightBundleData.toolsNums[i];
        }

        rightPercent.text = rightBundleData.percent + "%";
        string rightPriceStr = "$"+rightBundleData.price;
        string rightPrice = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId(rightBundleData.iapId, rightPriceStr);
        rightBuyButtonText.text = string.Format(ScriptLocalization.Get("Buy"))+rightPrice;
    }

    public void LeftBuy()
    {
        buyBundleIndex = 0;
        BuyBundle(leftBundleData);
    }

    public void RightBuy()
    {
        buyBundleIndex = 1;
        BuyBundle(rightBundleData);
    }

    /// <summary>
    /// pageId is stamped on the data, the native purchase starts, the bundle is registered as in
    /// progress with UIIAPDataMgr and the request is recorded with its id and price; a later
    /// success event reaches OnPurchaseSuccessed.
    /// </summary>
    private void BuyBundle(UIIAPDataNewPlayer bundleData)
    {
        SaSFX.Current.PlayButtonSound();
		bundleData.pageId = pageId;
        DDJni.Startpurchase(bundleData.iapId);
        UIIAPDataMgr.GetInstance().AddPurchasingIAP(bundleData);
        SaStaRecord.TDOnChargeRequest(bundleData.iapId, bundleData.price, null);
    }

    /// <summary>
    /// Which side was bought comes from buyBundleIndex, not from iapData. The bought side loses
    /// interactable for good; the other side only has enabled cleared, blocking clicks until
    /// playSealSound restores it.
    /// </summary>
    private void OnPurchaseSuccessed(UIIAPData iapData){
        UITaskIAPTop.Current.SetIAPOnSale(buyBundleIndex);
        SaUIMgr.Current.showSupremeBuyCompletePanel(iapData, playBuySuccessAnimation);
        if(buyBundleIndex == 0){
            isBuyLeftBundle = true;
            leftBuyButton.interactable = false;
            if(!isBuyRightBundle){
                rightBuyButton.enabled = false;
            }
        }else{
            isBuyRightBundle = true;
            rightBuyButton.interactable = false;
            if(!isBuyLeftBundle){
                leftBuyButton.enabled = false;
            }
        }
    }

    private void playBuySuccessAnimation(){
        // Called by name through Invoke, so showSoldOut must keep that exact name; it runs 0.7 s
        // later.
        Invoke("showSoldOut",0.7f);
    }

    private void showSoldOut(){
        ItweenUI itween;
        if(buyBundleIndex == 0){
            leftBlackKuang.gameObject.SetActive(true);
            leftSoldOut.gameObject.SetActive(true);
            itween = leftSoldOut.GetComponent<ItweenUI>();
        }else{
            rightBlackKuang.gameObject.SetActive(true);
            rightSoldOut.gameObject.SetActive(true);
            itween = rightSoldOut.GetComponent<ItweenUI>();
        }
        // The stamp drops from scale 2 to 1 and moves up 15 units in 0.5 s; the tween's end
        // callback plays the seal sound.
        itween.ScaleChange(2, 1, "easeInBack", 0.5f);
        float y = leftSoldOut.transform.localPosition.y;
        itween.PostionYChange(y,y+15,"easeInBack",0.5f,0,"time");
        itween.callBackNoKey = playSealSound;
    }

    private void playSealSound(){
        SaSFX.Current.PlaySealSound();
        if(!isBuyRightBundle){
            rightBuyButton.enabled = true;
        }
        if(!isBuyLeftBundle){
            leftBuyButton.enabled = true;
        }
        // Both sides sold means nothing is left to buy, so the panel closes 0.3 s later, again
        // invoked by name.
        if(isBuyLeftBundle && isBuyRightBundle){
            Invoke("ClosePanel",0.3f);
        }

    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        ClosePanel();
    }

    private void ClosePanel(){
        // enterAnimationType is set to 0 before the exit animation, whose finishCall destroys the
        // panel.
        BgAnimation anim = (BgAnimation)bg.GetComponent("BgAnimation");
        anim.enterAnimationType = 0;
        anim.finishCall = closeObj;
        anim.PalyEixtAnimation();
    }

    private void closeObj(){
        // Destroy only takes effect at the end of the frame, so the callback below still runs.
        Destroy(gameObject);
        if(closeCallback != null){
            closeCallback();
        }
    }
}
