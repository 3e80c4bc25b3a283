/*
 * Shows the end-of-round panel for the two classic play modes. Start reads the current play mode
 * and shows either the time rows or the drop rows. It shifts those rows 640 units left, fills in
 * the last and best scores, and then starts a chain of iTween animations. The first row slides in,
 * the score fades in, the second row slides in, the best score fades in, and finally the back
 * button scales up or a native ad appears. Fireworks are revealed on a stagger from 0.95 s, and
 * OnBack or OnContinue fire their callback before the panel hides the ad and destroys itself.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassicEndPanel : SaDialog
{
    /// <summary>
    /// Callback invoked by OnBack; it may be left null, since OnBack checks before calling.
    /// </summary>
    public delegate void ClassicEndPanelChanel();
    /// <summary>
    /// Callback invoked by OnContinue; it may be left null, since OnContinue checks before calling.
    /// </summary>
    public delegate void ClassicEndPanelConinue();

    public ClassicEndPanelChanel Chanelcall;
    public ClassicEndPanelConinue Continuecall;

    public SkeletonGraphic titleSpine;

    public Text TimeScoreTitle;
    public Text TimeScore;

    public Text TimeBestTitle;
    public Text TimeBest;


    public Text DropScoreTitle;
    public GameObject DropScoreImage;
    public Text DropScore;

    public Text DropBestTitle;
    public GameObject DropBestImage;
    public Text DropBest;

    public GameObject backButton;

    public GameObject[] fireWork;

    private GameObject showScore;

    /// <summary>
    /// Stays -1 when the mode is neither TimeScore (1) nor DropCollect (2); every Change* callback
    /// then does nothing.
    /// </summary>
    private int playMode = -1;

    /// <summary>
    /// When set, initNative may show an ad, and ShowButton only tweens the back button if the
    /// animated ad variant was chosen.
    /// </summary>
    [HideInInspector]
    public bool hasNative;

    public GameObject nativeAd;

    public GameObject stepInfo1;
    public GameObject stepInfo2;

    public GameObject timeInfo1;
    public GameObject timeInfo2;

    /// <summary>
    /// Each start position is 640 units left of the laid-out position, and the slide callbacks add
    /// 640 * t. For a layout x of 100, the start is -540, t = 0.5 gives -220, and t = 1 returns to
    /// 100.
    /// </summary>
    private Vector2 stepInfo1StartPosition;
    private Vector2 stepInfo2StartPosition;

    private Vector2 timeInfo1StartPosition;
    private Vector2 timeInfo2StartPosition;

    /// <summary>
    /// Picked at random in initNative from the variants allowed by the native status bits.
    /// </summary>
    private bool nativeHasAnimation;

    protected void Start()
    {
        base.Start();

        if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore)
        {
            playMode = 1;
        
            timeInfo1.SetActive(true);
            timeInfo2.SetActive(true);
            stepInfo1.SetActive(false);
            stepInfo2.SetActive(false);

            // Offsets are taken before anything moves, so the rows begin off to the left and the
            // tweens bring them back exactly.
            timeInfo1StartPosition = new Vector2(timeInfo1.GetComponent<RectTransform>().anchoredPosition.x - 640, timeInfo1.GetComponent<RectTransform>().anchoredPosition.y);
            timeInfo2StartPosition = new Vector2(timeInfo2.GetComponent<RectTransform>().anchoredPosition.x - 640, timeInfo2.GetComponent<RectTransform>().anchoredPosition.y);

            timeInfo1.GetComponent<RectTransform>().anchoredPosition = timeInfo1StartPosition;
            timeInfo2.GetComponent<RectTransform>().anchoredPosition = timeInfo2StartPosition;
        }
        else if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
        {
            playMode = 2;

            timeInfo1.SetActive(false);
            timeInfo2.SetActive(false);
            stepInfo1.SetActive(true);
            stepInfo2.SetActive(true);

            stepInfo1StartPosition = new Vector2(stepInfo1.GetComponent<RectTransform>().anchoredPosition.x - 640, stepInfo1.GetComponent<RectTransform>().anchoredPosition.y);
            stepInfo2StartPosition = new Vector2(stepInfo2.GetComponent<RectTransform>().anchoredPosition.x - 640, stepInfo2.GetComponent<RectTransform>().anchoredPosition.y);

            stepInfo1.GetComponent<RectTransform>().anchoredPosition = stepInfo1StartPosition;
            stepInfo2.GetComponent<RectTransform>().anchoredPosition = stepInfo2StartPosition;
        }

        // Scores are written before the fade-ins start, so the text is already correct while it is
        // transparent.
        InitScore();
        TitleShowAni();
        // First row slides in after 0.4 s, roughly while the title animation plays; each later
        // step chains from the previous tween's oncomplete.
        Invoke("ShowScoreTitleText", 0.4f);
        Invoke("PlayFireWork", 0.95f);

        if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore) { 
            UITaskClassicTime.Current.SetIsFirstPlay(false);
        }
        else if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
        {
            UITaskClassicCollectDrops.Current.SetIsFirstPlay(false);
        }

        initNative();
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
        // The ad is also hidden in closeObj; hiding it here covers destruction by any other path.
        SaAdManagers.GetInstance().HideNativeAD();
    }

    private void initNative()
    {
        if (hasNative)
        {
            int nativeStatus = SaGameConfig.GetNativeStatus();
            List<bool> nativeConfig = new List<bool>();
            // Bit 1 allows the animated ad and bit 2 the static one. A status of 3 yields [true,
            // false], and one entry is picked at random.
            if ((nativeStatus & 1) == 1)
            {
                nativeConfig.Add(true);
            }
            if ((nativeStatus & 2) == 2)
            {
                nativeConfig.Add(false);
            }
            // With neither bit set, no ad is shown here and nativeHasAnimation stays false.
            if (nativeConfig.Count == 0)
            {
                return;
            }
            // The integer Range excludes its max, so i falls in 0..Count-1.
            int i = Mathf.FloorToInt(UnityEngine.Random.Range(0, nativeConfig.Count));
            nativeHasAnimation = nativeConfig[i];
            if (!nativeHasAnimation)
            {
                // Static variant: the back button is set to full size at once and the ad appears
                // immediately, so ShowButton skips its tween.
                backButton.transform.localScale = new Vector3(1, 1, 1);
                ShowNative(false);
            }
        }
    }

    private void InitScore()
    {
        if (playMode == 1)
        {
            // Concatenating with string.Empty turns the numeric score into text.
            TimeScore.text = string.Empty + UIUserDatasMgr.GetClassicLastScore(UIUserDatasMgr.GetInstance().GetPlayMode());
            TimeBest.text = string.Empty + UIUserDatasMgr.GetClassicMaxScore(UIUserDatasMgr.GetInstance().GetPlayMode()); 
        }
        else if(playMode == 2)
        {
            DropScore.text = string.Empty + UIUserDatasMgr.GetClassicLastScore(UIUserDatasMgr.GetInstance().GetPlayMode());
            DropBest.text = string.Empty + UIUserDatasMgr.GetClassicMaxScore(UIUserDatasMgr.GetInstance().GetPlayMode());
        }
    }

    private void PlayFireWork()
    {
        for(int i = 0; i != fireWork.Length; i++)
        {
            StartCoroutine(ShowFireWork(i));
        }
    }

    private IEnumerator ShowFireWork(int i)
    {
        // Firework i appears i * 0.09 s after PlayFireWork. For example, index 3 appears 0.27 s
        // later, which is 1.22 s after Start.
        yield return new WaitForSeconds(i * 0.09f);
        fireWork[i].gameObject.SetActive(true);
    }

    private void TitleShowAni()
    {
        var stateA = titleSpine.AnimationState;
        // Plays the clip named "animation" once on track 0 without looping.
        stateA.SetAnimation(0, "animation", false);
    }

    private void ShowScoreTitleText()
    {
        // iTween calls the onupdate and oncomplete methods by name, so renaming
        // ChangeScoreTitleText or ShowScoreText breaks the chain.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                                   "easeType", "easeInCubic",
                                                   "time", 0.4f,
                                                   "onupdate", "ChangeScoreTitleText",
                                                   "onupdatetarget", gameObject,
                                                   "oncomplete", "ShowScoreText"));
    }

    /// <summary>
    /// t runs from 0 to 1 with easeInCubic easing.
    /// </summary>
    private void ChangeScoreTitleText(float t)
    {
        if (playMode == 1)
        {
            timeInfo1.GetComponent<RectTransform>().anchoredPosition = new Vector2(timeInfo1StartPosition.x + 640 * t, timeInfo1StartPosition.y);
        }
        else if(playMode == 2)
        {
            stepInfo1.GetComponent<RectTransform>().anchoredPosition = new Vector2(stepInfo1StartPosition.x + 640 * t, stepInfo1StartPosition.y);
        }
    }

    private void ShowScoreText()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                               "easeType", "easeInCubic",
                                               "time", 0.25f,
                                               "onupdate", "ChangeScoreText",
                                               "onupdatetarget", gameObject,
                                               "oncomplete", "ShowBestTitleText"));
    }

    private void ChangeScoreText(float t)
    {
        if (playMode == 1)
        {
            // Only alpha changes; t = 0 is invisible and t = 1 is fully opaque.
            Color color = TimeScore.color;
            TimeScore.color = new Color(color.r, color.g, color.b, t);
        }
        else if (playMode == 2)
        {
            // In drop mode the icon fades together with the number.
            Color color = DropScoreImage.GetComponent<Image>().color;
            DropScoreImage.GetComponent<Image>().color = new Color(color.r, color.g, color.b, t);

            color = DropScore.color;
            DropScore.color = new Color(color.r, color.g, color.b, t);
        }
    }

    private void ShowBestTitleText()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                                   "easeType", "easeInCubic",
                                                   "time", 0.4f,
                                                   "onupdate", "ChangeBestTitleText",
                                                   "onupdatetarget", gameObject,
                                                   "oncomplete", "ShowBestText"));
    }

    /// <summary>
    /// Same 640-unit slide as the first row, applied to the best-score row.
    /// </summary>
    private void ChangeBestTitleText(float t)
    {
        if(playMode == 1)
        {
            timeInfo2.GetComponent<RectTransform>().anchoredPosition = new Vector2(timeInfo2StartPosition.x + 640 * t, timeInfo2StartPosition.y);
        }
        else if(playMode == 2)
        {
            stepInfo2.GetComponent<RectTransform>().anchoredPosition = new Vector2(stepInfo2StartPosition.x + 640 * t, stepInfo2StartPosition.y);
        }
    }

    private void ShowBestText()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                               "easeType", "easeInCubic",
                                               "time", 0.25f,
                                               "onupdate", "ChangeBestText",
                                               "onupdatetarget", gameObject,
                                               "oncomplete", "ShowButton"));
    }

    private void ChangeBestText(float t)
    {
        if (playMode == 1)
        {
            Color color = TimeBest.color;
            TimeBest.color = new Color(color.r, color.g, color.b, t);
        }
        else if (playMode == 2)
        {
            // In drop mode the best icon fades together with its number.
            Color color = DropBestImage.GetComponent<Image>().color;
            DropBestImage.GetComponent<Image>().color = new Color(color.r, color.g, color.b, t);

            color = DropBest.color;
            DropBest.color = new Color(color.r, color.g, color.b, t);
        }
    }

    /// <summary>
    /// Last step of the chain. With hasNative set and the static variant chosen, nothing happens
    /// here because initNative already handled the button and ad.
    /// </summary>
    private void ShowButton()
    {
        if (hasNative)
        {
            if (nativeHasAnimation)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                                       "easeType", "easeOutBack",
                                                       "time", 0.4f,
                                                       "onupdate", "ChangeButton",
                                                       "onupdatetarget", gameObject));
                // Starts the animated ad alongside the button tween rather than after it.
                ShowNative(true);
            }
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                                   "easeType", "easeOutBack",
                                                   "time", 0.4f,
                                                   "onupdate", "ChangeButton",
                                                   "onupdatetarget", gameObject));
        }
    }

    private void ChangeButton(float t)
    {
        // Scales uniformly from 0 to 1. easeOutBack can briefly push t above 1.
        backButton.transform.localScale = new Vector3(t, t, t);
    }

    private void ShowNative(bool animation)
    {
        // The animated flag chooses both the ad animation and which token id (53 or 46) builds the
        // user tag for the current stage level.
        DGAd.NativeAnimation anima = animation ? DGAd.NativeAnimation.Default : DGAd.NativeAnimation.None;
        string userTag = animation ? DGSta.GetToken(53, UIUserDatasMgr.GetCurrentStageLevel()) : DGSta.GetToken(46, UIUserDatasMgr.GetCurrentStageLevel());
        RectTransform rect = nativeAd.transform as RectTransform;
        // The ad is placed over the nativeAd object's on-screen rectangle.
        Rect nativeRect = SaUI.ToScreenRect(rect);
        SaAdManagers.GetInstance().ShowNativeAD(nativeRect, "ClassicEndPanel", userTag, "null", anima, 0.35f);
    }    

    public void OnBack()
    {
        SaSFX.Current.PlayButtonSound();
        // Callback runs before closeObj, while the panel still exists.
        if (Chanelcall != null)
            Chanelcall();

        closeObj();
    }

    public void OnContinue()
    {
        SaSFX.Current.PlayButtonSound();
        // Callback runs before closeObj, while the panel still exists.
        if (Continuecall != null)
            Continuecall();

        closeObj();
    }

    private void closeObj()
    {
        // The ad is hidden before the destroy; OnDestroy hides it again.
        SaAdManagers.GetInstance().HideNativeAD();
        Destroy(gameObject);
    }
}
