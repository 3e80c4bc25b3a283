/*
 * Reward popup shown after a supreme bundle purchase: it pops in the bought tools one at a time,
 * then a glow and the OK button, and OK pays out coins and closes. SetIAPData must run before
 * Start, which reads the stored data to fill slots and starts a repeating showTools timer. Ok
 * plays the exit animation, refreshes coins with the stored coin amount, flies a coin icon to the
 * map's coin target, optionally triggers a share, then runs callback.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SupremeBuyCompletePanel : MonoBehaviour
{
    public GameObject bgObj;
    public Button okButton;
    public GameObject lightBg;
    public Toggle toggleButton;

    public List<Image> toolIconList;
    public List<Text> toolCountList;
    public List<HorizontalLayoutGroup> layouts;

    private UIIAPDataNewPlayer uiIAPDataNewPlayer;
    private int toolCount;
    /// <summary>
    /// Next slot that showTools reveals, starting at 0.
    /// </summary>
    private int index;
    /// <summary>
    /// Coin amount from the bundle; stays 0 when the bundle has no coin entry, and that 0 is what
    /// Ok passes to RefreshUI.
    /// </summary>
    private int coinNum;
    private UIIAPData iapData;
    public SupremeBuyCompeleteCallback callback;

    public void SetIAPData(UIIAPData iapData)
    {
        this.iapData = iapData;
    }

    // Use this for initialization
    void Start()
    {
        // The toggle shows only when sharing is on; its saved state is loaded and changes are
        // stored back through OnToggleValueChanged.
        if (SaShare.IsOn())
        {
            toggleButton.gameObject.SetActive(true);
        }
        else
        {
            toggleButton.gameObject.SetActive(false);
        }

        if (toggleButton.gameObject.activeSelf)
        {
            toggleButton.isOn = SaShare.IsCheck(SaShare.Id.Others);
            toggleButton.onValueChanged.AddListener(OnToggleValueChanged);
        }

        for (int i = 0; i < layouts.Count; i++)
        {
            layouts[i].gameObject.SetActive(false);
        }

        for(int i = 0;i < toolIconList.Count;i++){
            toolIconList[i].gameObject.SetActive(false);
            toolCountList[i].gameObject.SetActive(false);
        }
        if(iapData is UIIAPDataNewPlayer){
            uiIAPDataNewPlayer = iapData as UIIAPDataNewPlayer;
            List<BrPropId> types = uiIAPDataNewPlayer.toolsTypes;
            toolCount = uiIAPDataNewPlayer.toolsTypes.Count;
            // Rows shown are tools/2 + 1: 1 tool uses 1 row, 3 tools use 2, 4 tools use 3; layouts
            // needs that many entries.
            for(int i = 0;i < toolCount/2 + 1;i++){
                layouts[i].gameObject.SetActive(true);
            }
            for(int i = 0;i < toolCount;i++){
                toolIconList[i].gameObject.SetActive(true);
                toolCountList[i].gameObject.SetActive(true);
                // Slots start at zero scale so showTools can grow them in.
                toolIconList[i].transform.localScale = new Vector3(0,0,0);
                toolCountList[i].transform.localScale = new Vector3(0,0,0);
                toolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(uiIAPDataNewPlayer.toolsTypes[i]);
                toolCountList[i].text = "x "+uiIAPDataNewPlayer.toolsNums[i];
                if(types[i] == BrPropId.Coins)
                {
                    coinNum = uiIAPDataNewPlayer.toolsNums[i];
                }
            }
        }

        // First reveal after 0.1 s, then one more every 0.2 s until showTools cancels the repeat.
        InvokeRepeating("showTools",0.1f,0.2f);
    }

    private void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }

    /// <summary>
    /// With a single tool, the icon's pivot moves to its right edge and the count's to its left,
    /// and both grow to scale 2 so the pair meets in the middle; otherwise each grows to 1. On the
    /// last slot the repeat is cancelled and the glow waits for that slot's count tween to end.
    /// </summary>
    private void showTools(){
        int ratio = 1;
        if(toolCount == 1){
            toolIconList[index].transform.GetComponent<RectTransform>().pivot = new Vector2(1,0.5f);
            toolCountList[index].transform.GetComponent<RectTransform>().pivot = new Vector2(0,0.5f);
            ratio = 2;
        }
        ItweenUI iconTween = toolIconList[index].GetComponent<ItweenUI>();
        iconTween.ScaleChange(0,ratio,"easeOutBack",0.4f);
        ItweenUI textTween = toolCountList[index].GetComponent<ItweenUI>();
        textTween.ScaleChange(0,ratio,"easeOutBack",0.4f);
        if(index == toolCount - 1){
            CancelInvoke();
            textTween.callBackNoKey = showLightBg;

            return;
        }
        index++;
    }

    private void showLightBg(){
        SaSFX.Current.PlayGetRewardSound();
        lightBg.SetActive(true);
        lightBg.transform.localScale = new Vector3(0,0,0);
        ItweenUI lightBgInTween = lightBg.GetComponent<ItweenUI>();
        lightBgInTween.ScaleChange(0,1,"easeOutBack",0.4f);

        // The OK button tween starts in the same call as the glow, not after the glow finishes.
        showOkButton();
    }

    private void showOkButton()
    {
        ItweenUI okButtonInTween = okButton.GetComponent<ItweenUI>();
        okButtonInTween.ScaleChange(0, 1, "easeOutBack", 0.6f, 0.6f);
    }

    public void Ok()
    {
        // Turned off first so repeated taps cannot run the payout twice.
        okButton.interactable = false;
        SaUIMgr.Current.PlayButtonSound();
        BgAnimation anim = (BgAnimation)bgObj.GetComponent("BgAnimation");
        anim.finishCall = closeObj;
        anim.PalyEixtAnimation();
        GameObject target = TaskMapPanel.Current.TempCoinObj;
        SaUIMgr.Current.RefreshUI(RefreshUIType.Coins, coinNum);
		// The fly-in starts from the first tool slot whatever item it shows.
		SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(toolIconList[0].transform.position, target.transform.position, BrPropId.Coins);
        if (SaShare.IsOn() && toggleButton.isOn)
        {
            SaShare.LuckySpin();
        }
        if(callback != null){
            callback();
        }
    }

    private void closeObj(){
        Destroy(gameObject);
    }
}
