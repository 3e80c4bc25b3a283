/*
 * Runs the out-of-moves offer that lets the player continue a level by paying coins or by watching
 * a rewarded video. Start looks up the cost, extra steps and bonus items for the next continue and
 * fills the texts and item slots. It also records the granted steps and items in UIDatasMgr. A
 * paid continue deducts coins, logs the items in use, raises the stored buy count and calls
 * replayCallback; a video continue grants three steps instead. Leaving calls closeCall, either
 * right away when an exit-confirm panel is open or after a scale-out animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Ixberex;
using System.Collections.Generic;
using Spine.Unity;

public class ContinueGamePanel : MonoBehaviour
{
    private int stepsNums = 1;
    public GameObject positionMiddle;
    public GameObject positionRight;
    public GameObject positionRight2;
    public GameObject lineSpineObj2;
    public GameObject lineSpineObj3;
    public GameObject lineSpineObj4;
    public GameObject setpOrTimeNumberObj;
    public GameObject itemPanel;
    public Text needCoinsText;
    public Text needCoinsTextNew;
    public GameObject middleToolObj;
    public GameObject middleNoToolObj;
    public Text setpNumberNoToolText;
    public Text setpNumberToolText;
    [SerializeField]
    private Text setNumberNoToolTextContent;
    [SerializeField]
    private Text setNumberToolTextContent;
    public GameObject bgPannelObj;
    public GameObject endGameObj = null;
    public GameObject freeVideoObj = null;
    public GameObject closeBtn = null;
    public Button freeBtn = null;
    public Succeed replayCallback;
    public DG.VoidCallBack closeCall;
    int curentRebornNum;
    int costItems;
    List<int> PotionItems;
    public SkeletonGraphic animal_Skeleton;
    bool bNeedPopAd;

    bool isBuy;
    // Use this for initialization
    void Start()
    {
        BgAnimation script = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        // The stored flag holds the string "true" after the first showing. On the first showing
        // the lose sound and dark backdrop come after 1.2 seconds; later showings darken at once
        // with no entry delay.
        if (UIDatasMgr.getGameOverButtonSound() != "true")
        {
            bNeedPopAd = true;
            Invoke("playPopSound", 1.2f);
            UIDatasMgr.setGameOverButtonSound("true");
        }
        else
        {
            bNeedPopAd = false;
            script.delayTime = 0.00f;
            GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        }
        script.enterFinishCall = enterFinished;
        // Clears leftover steps and bonus items so that only what this offer grants is recorded.
        UIDatasMgr.GetInstance().SetRebornStep(0);
        UIDatasMgr.GetInstance().ClearUsePotion();
        curentRebornNum = UIUserDatasMgr.getBuyCount();
        // The tier looked up is buy count plus one, capped at 7: a count of 2 reads tier 3, and a
        // count of 9 reads tier 7.
        if (curentRebornNum < 7)
        {
            SaGameConfig.GetContinueBonusOfTimes(curentRebornNum + 1, out costItems, out stepsNums, out PotionItems);
        }
        else
        {
            SaGameConfig.GetContinueBonusOfTimes(7, out costItems, out stepsNums, out PotionItems);
        }
        initStartStatus();
        // A null or empty item list picks the plain steps layout; any items pick the layout with
        // tools.
        if (PotionItems != null && PotionItems.Count > 0)
        {
            middleToolObj.SetActive(true);
            middleNoToolObj.SetActive(false);
            setpNumberToolText.text = string.Format(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.CONTINUE_GAME_PANEL_LEFT_MOVE_TOOL), stepsNums);
            setNumberToolTextContent.text = string.Format(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.CONTINUE_GAME_PANEL_LEFT_MOVE_TOOL_OTHER), stepsNums);
        }
        else
        {
            middleToolObj.SetActive(false);
            middleNoToolObj.SetActive(true);
            setpNumberNoToolText.text = string.Format(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.CONTINUE_GAME_PANEL_LEFT_MOVE), stepsNums);
            setNumberNoToolTextContent.text = string.Format(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.CONTINUE_GAME_PANEL_LEFT_MOVE_OTHER), stepsNums);
        }

        SaAdType type = SaAdManagers.GetInstance().GetRebornAd();
        // A purchased no-ads state is treated like having no reborn ad: only the end-game button
        // shows, without the free video and close buttons.
        if (DDJni.IsIAPNoAD())
        {
            type = SaAdType.None;
        }
        if (type == SaAdType.None)
        {
            endGameObj.SetActive(true);
            freeVideoObj.SetActive(false);
            closeBtn.SetActive(false);
        }
        else
        {
            endGameObj.SetActive(false);
            freeVideoObj.SetActive(true);
            closeBtn.SetActive(true);
        }
    }

    void enterFinished()
    {

    }

    void playAd()
    {

    }

    void playPopSound()
    {
        SaUIMgr.Current.PlayLoseSound();
        GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
    }

    void initStartStatus()
    {
        initCoinsNum();
        InitStepOrTime();
        InitPotion();
        string skinName = UIUserDatasMgr.GetCurrentPetHeadSkin();
        animal_Skeleton.GetComponent<SkeletonGraphic>().initialSkinName = skinName;
        animal_Skeleton.GetComponent<SkeletonGraphic>().Initialize(true);
    }

    IEnumerator ButtonWait(float time)
    {
        yield return new WaitForSeconds(time);
    }
    /// <summary>
    /// Shows the granted steps as "+n" and stores the same n as the reborn step count.
    /// </summary>
    public void InitStepOrTime()
    {
        int stepNum = stepsNums;
        setpOrTimeNumberObj.GetComponent<Text>().text = "+" + stepNum.ToString();
        UIDatasMgr.GetInstance().SetRebornStep(stepNum);
    }

    IEnumerator ItemRotation(float delay,GameObject ani)
    {
        yield return new WaitForSeconds(delay);
        ani.GetComponent<Animator>().SetBool("IsGo", true);
    }

    /// <summary>
    /// Only the number of entries in PotionItems is used: the first three slots always hold
    /// ABombColors, ABombHV1 and ABombArea in that order, and each is added to the in-use list. The
    /// panel shifts further left with each slot: one item sets x to -45, two to -90, three to -133.
    /// A null list sets x to 30, and an empty list leaves x unchanged.
    /// </summary>
    public void InitPotion()
    {
        positionMiddle.SetActive(false);
        positionRight.SetActive(false);
        positionRight2.SetActive(false);
        lineSpineObj2.SetActive(false);
        lineSpineObj3.SetActive(false);
        lineSpineObj4.SetActive(false);
        Vector3 tempVc = itemPanel.transform.localPosition;
        if (PotionItems != null)
        {
            int potionCount = PotionItems.Count;
            if (potionCount >= 1)
            {
                positionMiddle.SetActive(true);
                lineSpineObj2.SetActive(true);
                positionMiddle.transform.Find("toolsImage").GetComponent<Image>().
                    sprite = GetStageData.GetToolSpriteByPropId(BrPropId.ABombColors);
                UIDatasMgr.GetInstance().AddPotionById(BrPropId.ABombColors, false, false);
                itemPanel.transform.localPosition = new Vector3(-45, tempVc.y, 0);
            }
            if (potionCount >= 2)
            {
                positionRight.SetActive(true);
                lineSpineObj3.SetActive(true);
                positionRight.transform.Find("toolsImage").GetComponent<Image>().
                    sprite = GetStageData.GetToolSpriteByPropId(BrPropId.ABombHV1);
                UIDatasMgr.GetInstance().AddPotionById(BrPropId.ABombHV1, false, false);
                itemPanel.transform.localPosition = new Vector3(-90, tempVc.y, 0);
            }
            if (potionCount >= 3)
            {
                positionRight2.SetActive(true);
                lineSpineObj4.SetActive(true);
                positionRight2.transform.Find("toolsImage").GetComponent<Image>().
                    sprite = GetStageData.GetToolSpriteByPropId(BrPropId.ABombArea);
                UIDatasMgr.GetInstance().AddPotionById(BrPropId.ABombArea, false, false);
                itemPanel.transform.localPosition = new Vector3(-133, tempVc.y, 0);
            }
        }
        else
        {
            itemPanel.transform.localPosition = new Vector3(30, tempVc.y, 0);
        }

    }

    public void initCoinsNum()
    {
        needCoinsText.text = costItems.ToString();
        needCoinsTextNew.text = costItems.ToString();
    }

    public void ButtonSound()
    {
        SaUIMgr.Current.PlayButtonSound();
    }

    /// <summary>
    /// With an exit-confirm panel present, the panel plays its exit animation, removes that confirm
    /// panel and calls closeCall at once, and finishCall is cleared after the animation starts.
    /// Otherwise the game-over flag is reset and closeObj runs when the scale-out ends.
    /// </summary>
    public void closeCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
        if (UIUserDatasMgr.GetInstance().HasExitConfirmPannel())
        {
            BgAnimation script = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
            script.enterAnimationType = 5;

            script.PalyEixtAnimation();

            destoryOtherObj();
            if (closeCall != null)
            {
                closeCall();
            }
            script.finishCall = null;
        }
        else
        {// 退出关卡
            UIDatasMgr.setGameOverButtonSound("false");
            ScaleTo script = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;
            script.finishCall = closeObj;
            script.startDelayTime = 0.0f;
            script.playEndscaleAnimation(0.0f);
        }
    }

    private void destoryOtherObj()
    {
        // Finds the confirm panel by its instantiated clone name among the siblings under the same
        // parent.
        Transform exitconfirmpanel = transform.parent.Find("ExitConfirmPanel(Clone)");
        if (exitconfirmpanel)
        {
            Destroy(exitconfirmpanel.gameObject);
        }
    }

    private void closeObj()
    {
        // Rechecked when the scale-out ends; if a confirm panel exists by then, nothing is called
        // or destroyed here.
        if(!UIUserDatasMgr.GetInstance().HasExitConfirmPannel())
        {
            if(closeCall != null)
            {
                closeCall();
            }
            destoryOtherObj();
            Destroy(gameObject);
        }
    }

    public void OnFreeClick()
    {
        // Cleared before the ad so nothing from the coin offer stays recorded if the video path is
        // taken.
        UIDatasMgr.GetInstance().SetRebornStep(0);
        UIDatasMgr.GetInstance().ClearUsePotion();
        string token = DGSta.GetToken(57, -1);
        if (SaAdManagers.GetInstance().ShowRebornAd(token))
        {
            // The button stays disabled for one second; removing the handler before adding it
            // keeps a single subscription across repeated taps.
            freeBtn.interactable = false;
            Invoke("OpenFreeButton", 1.0f);
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    void OpenFreeButton()
    {
        freeBtn.interactable = true;
    }

    void OnVideoDismiss(bool result)
    {
        // The handler removes itself on any result, so a failed video just leaves the panel open.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            UIUserDatasMgr.isRebornByVideo = true;
            // The video continue grants a fixed 3 steps with no bonus items and leaves the stored
            // buy count unchanged.
            UIDatasMgr.GetInstance().SetRebornStep(3);
            if (replayCallback != null)
            {
                replayCallback();
            }
            if (UIUserDatasMgr.bUnlimitedLivesType())
            {
                UIDatasMgr.GetInstance().AddPotionById(BrPropId.InfiLife, false, false);
            }
            UIDatasMgr.setGameOverButtonSound("false");
            ScaleTo script = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;
            script.finishCall = playonObj;
            script.playEndscaleAnimation(0.0f);
        }
    }

    public void payOnCallBack()
    {
        // isBuy stops a second purchase from repeated taps; it is reset only when coins are short,
        // so after a successful buy this method does nothing until the panel is destroyed.
        if (isBuy)
        {
            return;
        }
        isBuy = true;
        ButtonSound();
        //花输币，扣币
        int hasCoins = UIUserDatasMgr.GetInstance().Coins;
        int remCoins = 0;
        if (hasCoins >= costItems)
        {
            // For example, 120 coins with a cost of 90 leaves 30; with only 80 coins the IAP panel
            // opens and nothing is deducted.
            remCoins = hasCoins - costItems;
            UIUserDatasMgr.SetCoin(remCoins, true, true);
            int levelId = UIUserDatasMgr.GetCurrentStageLevel();
            int playTime = UIUserDatasMgr.getLevelPlayTimes(levelId);
            DGSta.OnConsumeProp(10, 1, levelId);
            SaStaRecord.OnBuyExtraSteps(costItems, levelId, DGSta.IapType.Coins, playTime, SaStaIapPageId.Game);
        }
        else
        {
            SaUIMgr.Current.showIAPPanel(SaStaIapPageId.Game);
            isBuy = false;
            return;
        }
        // 心
        if (UIUserDatasMgr.bUnlimitedLivesType())
        {
            UIDatasMgr.GetInstance().AddPotionById(BrPropId.InfiLife, false, false);
        }
        UseProp();
        if (replayCallback != null)
        {
            // The buy count rises only when a replay callback exists; it is then saved, so the
            // next offer reads the next tier.
            curentRebornNum++;
            replayCallback();
        }
        UIUserDatasMgr.setBuyCount(curentRebornNum);
        UIDatasMgr.setGameOverButtonSound("false");
        ScaleTo script = bgPannelObj.GetComponent("ScaleTo") as ScaleTo;
        script.finishCall = playonObj;
        script.playEndscaleAnimation(0.0f);
    }

    void playonObj()
    {
        destoryOtherObj();
        Destroy(gameObject);
    }

    // 这些道具是买的，记入相应的消耗
    void UseProp()
    {
        // Each entry in the in-use list, which InitPotion filled, is logged as one consumed unit
        // for the current level.
        List<BrPropId> useProps = UIDatasMgr.GetInstance().GetUsePotion();
        if (useProps != null)
        {
            for (int i = 0; i < useProps.Count; i++)
            {
                SaStaRecord.OnConsumeProp(useProps[i], 1, UIUserDatasMgr.GetCurrentStageLevel());
            }
        }
    }

    void OnDestroy()
    {
        // Removes the video handler in case the panel is destroyed before the ad result arrives.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }
}
