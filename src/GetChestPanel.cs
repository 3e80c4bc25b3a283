/*
 * Drives a level-up popup followed by a chest reward. The steps are chained iTween value tweens,
 * and each tween's oncomplete names the next method by string. On start it grants 75 coins and
 * shows the new level along with any item unlocked at it. The claim button then collapses that
 * view, flies a cloned Spine chest to the world origin along a cubic Bezier curve, opens it and
 * reveals the coins. A second claim sends the coins upward and shows a random prop, which is
 * granted after a video ad or, on the first-award path, without one. The claim button's listener
 * is swapped at each stage (SureLevelUp, NextBox, ClosePanel), so clicks follow the same order as
 * the animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Loc = I2.Loc;

public class GetChestPanel : MonoBehaviour
{

    /// <summary>
    /// Invoked from ClosePanel, only when set, just before the panel destroys itself.
    /// </summary>
    public GetBoxover getBoxOver;

    public GameObject levelTitle;
    public GameObject icon;
    public GameObject levelText;
    public GameObject levelUp;
    public GameObject claimButton;
    public GameObject claimButtonText;
    public GameObject videoButton;
    public GameObject bgPanel;
    /// <summary>
    /// Zero-based: it is displayed as curlevel + 1 and matched against unlock levels as curlevel +
    /// 1.
    /// </summary>
    public int curlevel;
    public GameObject box;
    public GameObject[] fireworks;
    public GameObject unlockItemText;
    public GameObject unlockItem;

    /// <summary>
    /// Control points of the chest's Bezier path, set once in BoxAni and read on every frame of
    /// BezierMove.
    /// </summary>
    Vector3 p0, p1, p2, p3;
    /// <summary>
    /// Captured just before each reveal tween, so every frame lerps from a fixed start instead of
    /// from the already moved position.
    /// </summary>
    Vector3 coinStartPos, videoStartPos;
    private GameObject boxSpine;
    private GameObject coinAwad;
    private GameObject coinAwadText;
    private GameObject videoAwad;
    private GameObject videoAwadText;
    private GameObject videoAwadLock;
    public GameObject videoImage;
    private GameObject videoBoxSpine;
    float screenWidth;
    GameObject canvas;
    public GameObject closeButton;
    float moveX;
    void Start()
    {
        SaSFX.Current.PlayDialogPop();
        canvas = CRScaleCanvas.Canvas.gameObject;
        // screenHeight is two thirds of the canvas width, e.g. width 1080 gives 720. CoinMove uses
        // it as the coin's target y.
        screenWidth = canvas.GetComponent<RectTransform>().rect.width;
        screenHeight = ((canvas.GetComponent<RectTransform>().rect.width) * 2) / 3;
        // Coins are granted here, before any button press. The 75 matches the amount shown later
        // in OpenBox.
        UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins+75,true,true);
        levelText.GetComponent<Text>().text = Loc.ScriptLocalization.Get("Level") + " " + (curlevel + 1);
        // First stage: the claim button starts by closing the level-up view.
        claimButton.GetComponent<Button>().onClick.AddListener(SureLevelUp);
        StartAni();
    }
    void StartAni()
    {
        // Tweens 0 to 1 over 0.2s, calling ShowLevelUpUI each frame with the current value and
        // then LevelUpAni.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ShowLevelUpUI", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "LevelUpAni"));
    }
    void ShowLevelUpUI(float t)
    {
        levelTitle.transform.localScale = new Vector3(t, t, t);
        icon.transform.localScale = new Vector3(t, t, t);
        // Only alpha follows t; the text keeps its own rgb.
        Color textLevel = levelText.GetComponent<Text>().color;
        levelText.GetComponent<Text>().color = new Color(textLevel.r, textLevel.g, textLevel.b, t);
    }

    void LevelUpAni()
    {
        // Fireworks are staggered by 0.2s per index, e.g. three of them appear at 0, 0.2 and 0.4s.
        for (int i = 0; i != fireworks.Length; i++)
        {
            StartCoroutine(playFireWork(i));
        }
        // The level-up tween starts 0.3s after the fireworks begin, regardless of how many
        // fireworks there are.
        Invoke("WaitLevelUp", 0.3f);
    }


    IEnumerator playFireWork(int i)
    {
        yield return new WaitForSeconds((0.2f) * i);
        fireworks[i].SetActive(true);
    }

    void WaitLevelUp()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ShowLevelUp", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "ShowButtonAndPlayAni"));
    }
    void ShowLevelUp(float t)
    {
        // Fetched on every tween frame. Each prop whose unlock level equals the displayed level
        // writes to the same image, so with several matches the last one enumerated is shown. With
        // none, the unlock item keeps its prefab state.
        Dictionary<BrPropId, int> propIndexDic = SaGameConfig.GetPetCareWheelLockInfo();
        foreach (KeyValuePair<BrPropId, int> kvp in propIndexDic)
        {
            if (kvp.Value == curlevel + 1)
            {
                unlockItem.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(kvp.Key);
                unlockItem.GetComponent<Image>().SetNativeSize();
                Color itemColor = unlockItemText.GetComponent<Text>().color;
                unlockItemText.GetComponent<Text>().color = new Color(itemColor.r, itemColor.g, itemColor.b, t);
                unlockItem.transform.localScale = new Vector3(t, t, t);
				Debug.Log (kvp.Key);
            }
        }
        levelUp.transform.localScale = new Vector3(t, t, t);
    }
    void ShowButtonAndPlayAni()
    {
        // The Animator is enabled only for this stage and disabled again in SureLevelUp, so it
        // does not fight the scale tween there.
        Animator levelUpAni = levelUp.GetComponent<Animator>();
        levelUpAni.enabled = true;
        levelUpAni.SetBool("IsPlay", true);
        claimButtonText.GetComponent<Text>().text = Loc.ScriptLocalization.Get("OK");
        // The button scales in after a 0.2s delay. There is no oncomplete, so the chain waits for
        // a click.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ScaleButton", "easeType", "easeOutSine", "time", 0.2f, "delay", 0.2f));
    }
    public void SureLevelUp()
    {
        // Removed first so further clicks during the fade cannot restart it.
        claimButton.GetComponent<Button>().onClick.RemoveListener(SureLevelUp);
        Animator levelUpAni = levelUp.GetComponent<Animator>();
        levelUpAni.enabled = false;
        // Runs from 1 to 0, so LevelUpUIAppear shrinks and fades the same elements that
        // ShowLevelUpUI grew.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "onupdatetarget", gameObject, "onupdate", "LevelUpUIAppear", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "DisLevelUpShowBox"));
    }

    void LevelUpUIAppear(float t)
    {
        levelTitle.transform.localScale = new Vector3(t, t, t);
        icon.transform.localScale = new Vector3(t, t, t);
        Color textLevel = levelText.GetComponent<Text>().color;
        levelText.GetComponent<Text>().color = new Color(textLevel.r, textLevel.g, textLevel.b, t);
        claimButton.transform.localScale = new Vector3(t, t, t);
        levelUp.transform.localScale = new Vector3(t, t, t);
    }
    void DisLevelUpShowBox()
    {
        // These are destroyed only after the tweens that touch them have finished.
        Destroy(levelTitle);
        Destroy(icon);
        Destroy(levelText);
        Destroy(unlockItem);
        Destroy(unlockItemText);
        claimButtonText.GetComponent<Text>().text = Loc.ScriptLocalization.Get("Claim");
        // Second stage: the next claim moves the coin reward away and reveals the prop.
        claimButton.GetComponent<Button>().onClick.AddListener(NextBox);
        BoxAni();
    }
    void BoxAni()
    {
        // Works on a clone; the template only supplies the start position and scale.
        boxSpine = GameObject.Instantiate(box);
        boxSpine.transform.SetParent(this.transform, false);
        boxSpine.transform.position = box.transform.position;
        boxSpine.transform.localScale = box.transform.localScale;
        coinAwad = boxSpine.transform.Find("coinAwad").gameObject;
        coinAwadText = coinAwad.transform.Find("Text").gameObject;
        videoAwad = boxSpine.transform.Find("videoAwad").gameObject;
        videoAwadText = videoAwad.transform.Find("Text").gameObject;
        videoAwadLock = videoAwad.transform.Find("lock").gameObject;
        // The path ends at the world origin. With p0 = (-3,4,0): px = 3, py = -4, dpy = -1, p1 =
        // (0.5,6,0), p2 = (1.5,1,0). So the chest first arcs above its start and then settles onto
        // the end from above and to the right.
        p0 = boxSpine.transform.position;
        p3 = Vector3.zero;
        float px = p3.x - p0.x;
        float py = p3.y - p0.y;
        float dpy = py * 0.25f;
        p1 = new Vector3(p0.x + px + 0.5f, p0.y + 2, 0);
        p2 = new Vector3(p3.x + 1.5f, p3.y - dpy, 0);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f, "onupdate", "BezierMove", "onupdatetarget", gameObject, "oncomplete", "OpenBox"));
    }
    void BezierMove(float t)
    {
        // Reads the current scale each frame rather than a stored start, so the scale closes on 1
        // faster than linearly and reaches exactly 1 at t = 1.
        float orginScale = boxSpine.transform.localScale.x;
        float newScale = Mathf.Lerp(orginScale, 1f, t);
        boxSpine.transform.localScale = new Vector3(newScale, newScale, newScale);
        boxSpine.transform.position = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }
    void OpenBox()
    {
        coinAwad.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(BrPropId.Coins);
        coinAwadText.GetComponent<Text>().text = "x" + 75;
        // The handler is attached after SetAnimation. AniEvent reacts only to the animation's
        // "out" event.
        Spine.AnimationState state = boxSpine.GetComponent<SkeletonGraphic>().AnimationState;
        state.SetAnimation(0, "animation_open_normal", false);
        state.Event += AniEvent;
    }


    void AniEvent(TrackEntry trackIndex, Spine.Event e)
    {

        // Only "out" starts the coin reveal; other events are ignored.
        if (e.Data.Name == "out")
        {
            coinStartPos = coinAwad.transform.localPosition;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "ImageChange", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "ShowButton"));
        }
    }
    void ImageChange(float t)
    {
        // Rises from the local position the coin had when the reveal started.
        Vector3 orginPosition = coinStartPos;
        float y = Mathf.Lerp(orginPosition.y, orginPosition.y + 100, t);
        coinAwad.transform.localPosition = new Vector3(orginPosition.x, y, orginPosition.z);
        Color imageColor = coinAwad.GetComponent<Image>().color;
        Color textColor = coinAwadText.GetComponent<Text>().color;
        Color outlineColor = coinAwadText.GetComponent<Outline>().effectColor;
        coinAwad.GetComponent<Image>().color = new Color(imageColor.r, imageColor.g, imageColor.b, t);
        coinAwadText.GetComponent<Text>().color = new Color(textColor.r, textColor.g, textColor.b, t);
        coinAwadText.GetComponent<Outline>().effectColor = new Color(outlineColor.r, outlineColor.g, outlineColor.b, t);
    }
    /// <summary>
    /// No oncomplete: the flow waits for NextBox.
    /// </summary>
    void ShowButton()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.4f, "onupdate", "ScaleButton", "onupdatetarget", gameObject));
    }
    void ScaleButton(float t)
    {
        claimButton.transform.localScale = new Vector3(t, t, t);
    }
    void Update()
    {
    }
    public void NextBox()
    {
        // Removed so the coin exit tween runs only once.
        claimButton.GetComponent<Button>().onClick.RemoveListener(NextBox);
        SaSFX.Current.PlayButtonClose();
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "CoinMove", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "videoAwadShow"));
    }
    float screenHeight;
    void CoinMove(float t)
    {
        // Moves from the local origin up to screenHeight, ignoring where the coin was, while the
        // claim button shrinks to zero.
        float y = Mathf.Lerp(0, screenHeight, t);
        coinAwad.transform.localPosition = new Vector3(0, y, 0);
        float scale = Mathf.Lerp(1, 0, t);
        claimButton.transform.localScale = new Vector3(scale, scale, scale);
    }
    bool isFirstGetAwad;
    GameObject backPanel;
    GameObject finger;

    void videoAwadShow()
    {
        // The coin is destroyed only after CoinMove's tween has completed.
        Destroy(coinAwad.gameObject);
        // Level 1 takes the first-award path: videoImage is hidden, and Video later grants the
        // prop without an ad.
        if (curlevel == 1)
        {
            videoImage.SetActive(false);
            isFirstGetAwad = true;
        }

        BrPropId[] propArray = BridgeMgr.Instance.GameBridgeImp.GetOpenedProps();
        // The int overload of Random.Range excludes its upper bound, so the index stays within the
        // array.
        int propRandom = UnityEngine.Random.Range(0, propArray.Length);
        videoAwad.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(propArray[propRandom]);
        // Kept in a field so both grant paths, Video and OnVideoDismiss, save the same prop.
        brProp = new BrProp();
        brProp.propId = propArray[propRandom];
        brProp.propNum = 1;
        videoAwadText.GetComponent<Text>().text = "x" + 1;

        videoStartPos = videoAwad.transform.localPosition;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", gameObject, "onupdate", "VedeoImageChange", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "VideoButtonShow"));
        // Third stage is wired now while the button is still at zero scale. It becomes visible
        // only when the prop is granted.
        claimButton.GetComponent<Button>().onClick.AddListener(ClosePanel);
    }
    void VedeoImageChange(float t)
    {
        Vector3 orginPosition = videoStartPos;
        float y = Mathf.Lerp(orginPosition.y, orginPosition.y + 100, t);
        videoAwad.transform.localPosition = new Vector3(orginPosition.x, y, orginPosition.z);
        Color imageColor = videoAwad.GetComponent<Image>().color;
        Color lockColor = videoAwadLock.GetComponent<Image>().color;
        Color textColor = videoAwadText.GetComponent<Text>().color;
        Color outlineColor = videoAwadText.GetComponent<Outline>().effectColor;
        // Drawn at half brightness to look locked; restored to white when the prop is granted.
        videoAwad.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, t);
        videoAwadText.GetComponent<Text>().color = new Color(textColor.r, textColor.g, textColor.b, t);
        videoAwadText.GetComponent<Outline>().effectColor = new Color(outlineColor.r, outlineColor.g, outlineColor.b, t);
        videoAwadLock.GetComponent<Image>().color = new Color(lockColor.r, lockColor.g, lockColor.b, t);
    }
    void VideoButtonShow()
    {
        // Close and video buttons scale in together, then the first-award hint runs.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.4f, "onupdate", "ScaleVideoButton", "onupdatetarget", gameObject, "oncomplete", "FirstGetVideoAwad"));
    }
    void ScaleVideoButton(float t)
    {
        closeButton.transform.localScale = new Vector3(t, t, t);
        videoButton.transform.localScale = new Vector3(t, t, t);
    }
    void FirstGetVideoAwad()
    {
        if (isFirstGetAwad)
        {
            // A dimming panel with a hint text and a finger pointing at the video button is shown.
            // The button is moved to last sibling so it draws above the panel.
            backPanel = SaUIMgr.Current.showBackPanel();
            backPanel.transform.SetParent(bgPanel.transform, false);
            BlackPanelShowAni blackPanelAni = backPanel.GetComponent<BlackPanelShowAni>();
            string text = Loc.ScriptLocalization.Get("Congratulations You get a chance to get more rewards");
            blackPanelAni.SetTextInfo(text);
            blackPanelAni.ShowAnimation();
            finger = blackPanelAni.finger;
            finger.transform.SetParent(videoButton.transform);

            Vector3 blackPanelOriginPos = blackPanelAni.blackPanel.transform.localPosition;
            // Places the hint panel at a third of the canvas height.
            float newY = ((CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.height) / 3);
            blackPanelAni.blackPanel.transform.localPosition = new Vector3(blackPanelOriginPos.x, newY, blackPanelOriginPos.z);
            // The finger is offset by a quarter of the button's width from its centre.
            float x = (videoButton.GetComponent<RectTransform>().rect.width) / 4;
            finger.transform.localPosition = new Vector3(x, 0, 0);
            blackPanelAni.ShowFinger();

            videoButton.transform.SetAsLastSibling();
        }
    }

    BrProp brProp;
    public void Video()
    {
        SaSFX.Current.PlayButtonSound();
        if (isFirstGetAwad)
        {
            backPanel.SetActive(false);
            finger.SetActive(false);
            // First-award path: the prop is granted without showing an ad.
            SaUiRewardMgr.Current.SaveLocalRewardProp(brProp, false);
            videoAwad.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            videoAwadLock.gameObject.SetActive(false);
            videoButton.SetActive(false);
            claimButton.SetActive(true);
            claimButton.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            string preStateTockens = DGSta.GetToken(34, -1);
            // While the ad starts, the button is disabled and re-enabled after 2s if no result has
            // arrived by then.
            if (SaAdManagers.GetInstance().ShowVideoAd(preStateTockens))
            {
                videoButton.GetComponent<Button>().interactable = false;
                Invoke("OpenButton", 2f);

                // Removing before adding leaves exactly one subscription even after repeated
                // presses.
                SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
                SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
            }
        }
    }

    void OpenButton()
    {
        videoButton.GetComponent<Button>().interactable = true;
    }

    void OnVideoDismiss(bool result)
    {
        // When a result arrives, the pending re-enable is cancelled and the button is enabled at
        // once, whatever the result.
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            // CancelInvoke with no arguments cancels every pending Invoke on this behaviour.
            CancelInvoke();
            SaUiRewardMgr.Current.SaveLocalRewardProp(brProp, false);
            videoAwad.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            videoAwadLock.gameObject.SetActive(false);
            videoButton.SetActive(false);
            claimButton.SetActive(true);
            claimButton.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so the ad manager does not call back into a destroyed panel.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }

    public void ClosePanel()
    {
        // The callback runs before Destroy, while the panel still exists.
        if (getBoxOver != null)
        {
            getBoxOver();
        }
        Destroy(this.gameObject);
    }

}
