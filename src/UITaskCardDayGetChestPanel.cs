/*
 * Runs a timed reveal of a chest of nine reward cards and lets the player claim the chosen one,
 * optionally doubled by a video ad. Start fits the background to the screen and pops in the title.
 * Nine cells then drop one by one into a 3x3 grid, and the bottom text appears. After that every
 * cell can be opened. A click (AllClick) fills all cells from the award table and locks them. It
 * also records the clicked reward and its number label. CloseObj and OnWatchVideo rely on those
 * values, so they must only run after a click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 卡片累计天数完成后不能找到之前的记录，根据天数生成卡片，但是每张卡片的随机奖励要根据数据判断，而不是随机，所以又有了该界面
/// </summary>
public class UITaskCardDayGetChestPanel : MonoBehaviour 
{
    /// <summary>
    /// Called by CloseObj after the reward is saved and before the panel is destroyed.
    /// </summary>
    public CloseCallBack closeCallBack; 

    /// <summary>  
    /// 当前点击卡片的cardId不一样，奖励领取不能连续领取，跟其它卡片配置有关
    /// </summary>
    public int showCardId;

    public GameObject bgImage;
    public GameObject title;
    public GameObject cellPanel;
    public GameObject prefabCell;
    public GameObject bottomText;
    public GameObject startButton;
    public GameObject videoButton;

    public GameObject getGoldSumText;
    int sumGold;

    /// <summary>
    /// Counts the cells created so far; each new cell takes this value as its index and grid slot.
    /// </summary>
    int MoveIndex = 0;
    /// <summary>
    /// The reward of the clicked cell, set in AllClick; it is the one saved, and the one doubled by
    /// the video.
    /// </summary>
    BrProp stopBrProp;
    Text numText;

    void Start()
    {
        InitPanel();
        StartAni();
    }

    /// <summary>  
    /// 初始化界面-自适应
    /// </summary>  
    void InitPanel()
    {
        // Fits the background into the panel height minus 400. For example, a height of 1200 gives
        // 800, so the scale is 800 / 1068 ≈ 0.75. The background is only scaled down, never up.
        float winHeight = transform.GetComponent<RectTransform>().rect.height - 400;
        float bgHegith = 1068;
        float heightScale = winHeight / bgHegith;
        if (bgHegith > winHeight)
        {
            bgImage.transform.localScale = new Vector3(heightScale, heightScale, heightScale);
        }
    }

    //开始动画
    void StartAni()
    {
        // Tweens 0 to 1 over 0.1s through ShowTitle, then chains into AwadBoxInfoAni.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ShowTitle", "easeType", "easeOutBack", "time", 0.1f, "oncomplete", "AwadBoxInfoAni"));
    }

    //显示标题
    void ShowTitle(float t)
    {
        title.transform.localScale = new Vector3(t, t, t);
    }

    //宝箱中装有那些物品
    void AwadBoxInfoAni()
    {
        // Schedules nine MoveCardCell calls 0.1s apart (0 to 0.8s). The bottom text follows at 1s.
        for (int i = 0; i < 9; i++)
        {
            Invoke("MoveCardCell", 0.1f * i);
        }

        Invoke("ShowBottomText", 1f);
    }

    //创建每张卡片预制体
    void MoveCardCell()
    {
        GameObject clone = Instantiate(prefabCell);
        clone.transform.SetParent(cellPanel.transform, false);
        CardChestCell cardChestCell = clone.GetComponent<CardChestCell>();
        cardChestCell.ShowLevText();
        cardChestCell.nIndex = MoveIndex;
        cardChestCell.IsCanOpen = false;
        cardChestCell.GetReward = ShowAllCard;
        cardChestCell.clickNow = AllClick;

        // MoveIndex / 3 is integer division, so the row is already whole before Floor. For
        // example, index 4 gives column 1 and row 1: (-183 + 184, 166 - 198) = (1, -32). Index 8
        // gives (185, -230).
        Vector3 vector3 = new Vector3(-183 + (MoveIndex % 3) * 184, (166 - Mathf.Floor(MoveIndex / 3) * 198), 0);
        iTween.MoveTo(clone, iTween.Hash("position", vector3, "islocal", true, "time", 0.3f, "easeType", "easeInBack", "oncomplete", ""));
        ++MoveIndex;
    }

    //显示底部文本
    void ShowBottomText()
    {
        iTween.MoveTo(bottomText, iTween.Hash("y", -290, "islocal", true, "time", 0.3f, "easeType", "easeInBack", "oncomplete", ""));
        // Cells become openable at once, without waiting for the 0.3s text slide to finish.
        ShowBottomTextEnd();

    }

    private void ShowBottomTextEnd()
    {
        for (int i = 0; i != cellPanel.transform.childCount; i++)
        {
            cellPanel.transform.GetChild(i).transform.GetComponent<CardChestCell>().IsCanOpen = true;
        }
    }

    GameObject clickCell;
    void AllClick(int nClickNum, Text CellNumText, GameObject ClickCell)
    {
        // Reads the award table at card level minus 2, for the clicked index. Each grid child i
        // takes brl[i], so the array must have at least as many entries as there are cells.
        int nLevel = UITaskCardDaysChest.Current.GetCardlevel() - 2;
        BrProp[] brl  = UITaskCardDaysChest.Current.GetCardAwadsInfo(nLevel, nClickNum);
        clickCell = ClickCell;
        stopBrProp = brl[nClickNum];
        numText = CellNumText;

        for (int i = 0; i != cellPanel.transform.childCount; i++)
        {
            cellPanel.transform.GetChild(i).transform.GetComponent<CardChestCell>().SetData(brl[i]);
            // Locking every cell here stops a second card from being opened after the first click.
            cellPanel.transform.GetChild(i).transform.GetComponent<CardChestCell>().IsCanOpen = false;
        }
    }

    /// <summary>
    /// Reached through a cell's GetReward callback. It plays OtheAni on every cell, then shows the
    /// buttons 1s later.
    /// </summary>
    void ShowAllCard()
    {
        for (int i = 0; i != cellPanel.transform.childCount; i++)
        {
            cellPanel.transform.GetChild(i).transform.GetComponent<CardChestCell>().OtheAni();
        }

        Invoke("OKButtonAni", 1f);
    }

    //OK按键动画
    void OKButtonAni()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ShowOKButton", "easeType", "easeOutBack", "time", 0.1f, "oncomplete", "OKButtonEnd"));
    }

    //显示OK
    void ShowOKButton(float t)
    {
        startButton.transform.localScale = new Vector3(t, t, t);
        videoButton.transform.localScale = new Vector3(t, t, t);
    }

    //显示完OK
    void OKButtonEnd()
    {
        // A value of 0 means the double-reward guidance has not yet been shown. OnClickStart sets
        // it to 1, so this runs once.
        if (UITaskCardDaysChest.Current.GetIsFirstShowDouble() == 0)
        {
            GuidanceVideo();
            IsGuidance = true;
        }
    }

    private bool IsGuidance;//引导视频
    private GameObject BlackPanel;
    GameObject finger;
    private GameObject cloneCell;
    /// <summary>
    /// Dims the screen with the shared back panel placed under bgImage. It then lifts the panel's
    /// Image 600 units and shows the localized message. A clone of the clicked cell is put at the
    /// same world position, and the video button is moved last among its siblings. Both are
    /// parented after the overlay, so they draw above it. The finger is placed a quarter of the
    /// button's width right of its centre.
    /// </summary>
    void GuidanceVideo()
    {
        //引导视频动画
        BlackPanel = SaUIMgr.Current.showBackPanel();
        BlackPanelShowAni blackPanelShowAni = BlackPanel.GetComponent<BlackPanelShowAni>();
        BlackPanel.transform.SetParent(bgImage.transform, false);
        blackPanelShowAni.ShowAnimation();
        string content = I2.Loc.ScriptLocalization.Get("Congratulations You get a chance to double your reward");
        blackPanelShowAni.SetTextInfo(content);

        GameObject Image = blackPanelShowAni.transform.Find("Image").gameObject;
        Vector3 originalPosition = Image.transform.localPosition;
        Image.transform.localPosition = new Vector3(originalPosition.x, originalPosition.y + 600, originalPosition.z);

        cloneCell = Instantiate(clickCell);
        cloneCell.transform.SetParent(bgImage.transform, false);
        cloneCell.transform.position = clickCell.transform.position;

        videoButton.transform.SetAsLastSibling();

        finger = blackPanelShowAni.finger;

        RectTransform sw = videoButton.GetComponent<RectTransform>();
        var width = sw.rect.width / 4;
        finger.transform.SetParent(videoButton.transform);
        finger.transform.localPosition = new Vector3(width, 0, 0);
        blackPanelShowAni.ShowFinger();
    }

    void Update()
    {

    }


    /// <summary>  
    /// 直接领取奖励
    /// </summary>  
    public void CloseObj()
    {
        // Saves stopBrProp, already doubled if the video succeeded, both to local rewards and
        // against showCardId.
        SaSFX.Current.PlayButtonSound();
        SaUiRewardMgr.Current.SaveLocalRewardProp(stopBrProp, false);
        UITaskCardDaysChest.Current.SetCardAwadByCardId(showCardId, stopBrProp);

        if (closeCallBack != null)
        {
            closeCallBack();
        }
        Destroy(gameObject);
    }

    //点击观看视频
    public void OnWatchVideo()
    {
        SaSFX.Current.PlayButtonSound();

        // During guidance the double is granted without an ad. OnVideoDismiss(true) doubles the
        // reward, and OnClickStart removes the overlay and clears the first-time flag.
        if (IsGuidance)
        {
            if (finger != null)
            {
                finger.SetActive(false);
            }
            OnVideoDismiss(true);
            OnClickStart();
            return;
        }

        // The ad key comes from DGSta.GetToken. The button is disabled for 2s so the ad cannot be
        // requested twice.
        string key = DGSta.GetToken(62, -1);
        if (SaAdManagers.GetInstance().ShowVideoAd(key))
        {
            videoButton.GetComponent<Button>().interactable = false;
            Invoke("OpenVideoButton", 2f);
            // Subscribes only when the ad actually started. Any earlier subscription is removed
            // first, and OnVideoDismiss and OnDestroy both unsubscribe, so the handler runs at most
            // once per ad.
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    private void OnVideoDismiss(bool result)
    {
        // Cancels the pending 2s re-enable and turns the button back on right away. On success the
        // reward amount is doubled (5 becomes 10), the video button is hidden, the start button
        // moves to x = 0, and the number animates.
        CancelInvoke("OpenVideoButton");
        OpenVideoButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            videoButton.SetActive(false);
            stopBrProp.propNum += stopBrProp.propNum;
            var s = startButton.transform.localPosition;
            startButton.transform.localPosition = new Vector3(0, s.y, s.z);
            numTextScale();
        }
    }

    //数字放大开始
    void numTextScale()
    {
        // Grows the label to 2x over 0.6s, then numTextScaleReset writes the new value and springs
        // it back.
        iTween.ScaleTo(numText.gameObject, iTween.Hash("x", 2f, "y", 2f, "time", 0.6f, "easeType", "easeInBack", "oncomplete", "numTextScaleReset", "oncompletetarget", gameObject));
    }

    //数字放大到2倍缩小
    void numTextScaleReset()
    {
        // Infinity props show minutes ("10min"); others show a count ("x10"). The text turns
        // yellow.
        numText.color = new Color32(255, 255, 15, 255);
        if (BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            numText.text = stopBrProp.propNum + "min";
        }
        else
        {
            numText.text = "x" + stopBrProp.propNum;
        }
        iTween.ScaleTo(numText.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.6f, "easeType", "easeOutElastic"));
    }

    //数字缩放
    void TextScale(float t)
    {
        numText.transform.localScale = new Vector3(t, t, t);
    }

    /// <summary>
    /// Writes the same amount text, then tweens the label from 1.5 to 1 through TextScale after
    /// 0.1s.
    /// </summary>
    void Refresh()
    {
        if (BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            numText.text = stopBrProp.propNum + "min";
        }
        else
        {
            numText.text = "x" + stopBrProp.propNum;
        }

        iTween.ValueTo(gameObject, iTween.Hash("from", 1.5, "to", 1f, "onupdatetarget", gameObject, "onupdate", "TextScale", "easeType", "easeOutBack", "time", 0.5f, "delay", 0.1f));
    }

    void OpenVideoButton()
    {
        videoButton.GetComponent<Button>().interactable = true;
    }

    void OnClickStart()
    {
        CancelInvoke("ShowFingerAni");

        // Setting the flag to 1 keeps OKButtonEnd from starting the guidance again.
        UITaskCardDaysChest.Current.SetIsFirstShowDouble(1);
        Destroy(BlackPanel);
        Destroy(cloneCell);
        return;
    }


    void OnDestroy()
    {
        CancelInvoke("ShowFingerAni");
        // Removes the ad result handler so the ad manager does not call into a destroyed panel.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }
}
