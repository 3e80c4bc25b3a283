/*
 * Plays the end-of-level dialog. Start adjusts the layout for the crown or no-crown result, may
 * show a native ad, and after 0.6 s ShowContents hooks the level spine and scales in the continue
 * button. The spine's "in" event starts the pet animation and drops in the crown text, and its
 * completion spawns three fireworks. Closing, by timer or by a second tap, tweens everything off
 * screen, may show a full-screen ad, and after 0.4 s calls closeCall and destroys the dialog. With
 * hasNative set, the pet animation, its timed close and tap-closing are all skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sa;
using Spine.Unity;
using DG;
using Spine;
using AnimationState = Spine.AnimationState;

public class ShowWinGetCrown : SaDialog {
    public SkeletonGraphic LevelSpineObj;
    public SkeletonGraphic SpineObj;
    private AnimationState spine_state;
    public GameObject FontTip;

    /// <summary>
    /// Read in Start; it picks the crown or no-crown pet animation and whether FontTip is used.
    /// </summary>
    private bool bGetCrown = true;
    private float delayTimeToClose = 3f;
    public VoidCallBack closeCall;
    public GameObject selfCrownCell;

    public GameObject yanHuaPrefabs;
    private Transform yanHuaMiddleTrans;
    public Transform yanhuaPtImage;
    /// <summary>
    /// The first tap fast-forwards the animations; a later tap closes the dialog.
    /// </summary>
    private bool bHaveTouched = false;

    /// <summary>
    /// Makes PlayCloseAnimation run once, though both the timer and a tap can invoke it.
    /// </summary>
    private bool bExit = false;
    private Vector3 tempFontPos;
    private Vector3 tempSelfRankPos;

    /// <summary>
    /// Firework slot: 0 sits at the anchor, 1 goes to the left and 2 to the right, and any later
    /// one keeps its prefab position.
    /// </summary>
    private int yanHuaIndex = 0;

    [HideInInspector]
    public bool hasNative = false;
    public GameObject nativeAd;
    public GameObject continueButton;


    // Use this for initialization
    protected new void Start ()
    {
        base.Start();
        bGetCrown = UITaskCollectCrowns.GetShowCrownInGameEnd();
        if (!bGetCrown)
        {
            // The no-crown layout lowers the level spine by 30 and raises the pet by 130 local
            // units.
            Vector3 tempVec = LevelSpineObj.transform.localPosition;
            LevelSpineObj.transform.localPosition = new Vector3(tempVec.x,tempVec.y - 30,tempVec.z);
            if (SpineObj != null)
            {
                Vector3 tempVec1 = SpineObj.transform.localPosition;
                SpineObj.transform.localPosition = new Vector3(tempVec1.x, tempVec1.y + 130, tempVec1.z);
            }
        }
        if (bGetCrown)
        {
            // Saves FontTip's designed position before tweening; it serves as the drop-in target
            // and as the snap-back point on tap.
            tempFontPos = FontTip.transform.localPosition;
        }
        
        
        if (hasNative)
        {
           
            int status = SaGameConfig.GetNativeStatus();
            List<DGAd.NativeAnimation> animations = new List<DGAd.NativeAnimation>();
            List<string> texts = new List<string>();

            // Bit 1 offers a bottom-animated ad and bit 2 a static one; with both set, integer
            // Random.Range excludes the upper bound, so ran is 0 or 1.
            if ((status & 1) == 1)
            {
                animations.Add(DGAd.NativeAnimation.Bottom);
                texts.Add(DGSta.GetToken(53, UIUserDatasMgr.GetCurrentStageLevel()));
            }

            if ((status & 2) == 2)
            {
                animations.Add(DGAd.NativeAnimation.None);
                texts.Add(DGSta.GetToken(46, UIUserDatasMgr.GetCurrentStageLevel()));
            }
            int ran = Mathf.FloorToInt(Random.Range(0, animations.Count));
            RectTransform rectTransform = nativeAd.transform as RectTransform;
            // The native ad is placed over the screen rect of the nativeAd placeholder.
            Rect rect = SaUI.ToScreenRect(rectTransform);
            SaAdManagers.GetInstance().ShowNativeAD(rect, "StoryShowWinGetCrownPanel", texts[ran], "null", animations[ran], 0.5f);
        }
        StartCoroutine(ShowContents());
    }

    IEnumerator ShowContents()
    {
        yield return new WaitForSeconds(0.6f);
        // Taps in onTouchScreen are ignored until this is set.
        contentIsShowed = true;
        StartLevelCompleteSpine();
        ShowButton();
    }

    bool contentIsShowed;

    /// <summary>
    /// The Complete handler spawns fireworks, and the Event handler starts the pet on the "in"
    /// event.
    /// </summary>
    void StartLevelCompleteSpine()
    {
        LevelSpineObj.gameObject.SetActive(true);
        LevelSpineObj.AnimationState.Complete += LevelCompleteCompleted;
        LevelSpineObj.AnimationState.Event += OnEvent;
    }

    void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        string eventName = e.Data.Name;
        if ("in" == eventName)
        {
            starPetAnimation();
        }
    }

    public void LevelCompleteCompleted(TrackEntry trackEntry)
    {
        // Fireworks appear at 0, 0.3 and 0.6 s after the level animation completes.
        createYanHua();
        Invoke("yanHua1Play", 0.3f);
        Invoke("yanHua3Play", 0.6f);
    }

    private void yanHua1Play()
    {
        createYanHua();
    }

    private void yanHua3Play()
    {
        createYanHua();
    }

    /// <summary>
    /// Sets the close delay to 3 s with a crown and 2 s without. Without a native ad it plays the
    /// pet animation once and schedules the close. With a crown, FontTip starts 0.6 canvas heights
    /// higher and eases back down over 0.6 s after a 0.2 s delay.
    /// </summary>
    void starPetAnimation()
    {
        if (!bGetCrown)
        {
            delayTimeToClose = 2.0f;
        }else{
            delayTimeToClose = 3f;
        }
        if (!hasNative)
        {
            spine_state = SpineObj.AnimationState;
            string initAnime = "animation_get_crown";
            if (!bGetCrown)
            {
                initAnime = "animation_no_crown";
            }

            if (SpineObj) {
                SpineObj.gameObject.SetActive(true);
            }
            spine_state.SetAnimation(0, initAnime, false);
            spine_state.TimeScale = 1.0f;
            spine_state.Update(0);
            Invoke("PlayCloseAnimation", delayTimeToClose);
        }
        if (bGetCrown)
        {
            float destpy = tempFontPos.y;
            Vector2 editcanvasSize = DG.Utils.GetCanvasSize();
            FontTip.SetActive(true);
            FontTip.transform.localPosition = new Vector3(tempFontPos.x, destpy + editcanvasSize.y * 0.6f, tempFontPos.z);
            iTween.MoveTo(FontTip, iTween.Hash("y", destpy, "islocal", true, "time", 0.6f, "delay", 0.2f, "easeType", "easeOutBack"));
        }

    }

    protected new void OnEnable()
    {
        // The pet skin is set from user data and the graphic is reinitialized so the skin applies
        // before any animation plays.
        base.OnEnable();
        if (SpineObj != null)
        {
            SpineObj.GetComponent<SkeletonGraphic>().initialSkinName = UIUserDatasMgr.GetCurrentPetHeadSkin();
            SpineObj.GetComponent<SkeletonGraphic>().Initialize(true);
        }
    }
    protected new void OnDisable()
    {
        base.OnDisable();
    }
    /// <summary>
    /// Moves the level spine up 0.55 and FontTip up 0.6 canvas heights, and moves the pet down
    /// 0.65, each over 0.4 s; the 0.4 s petAnimafinish matches that length.
    /// </summary>
    public void PlayCloseAnimation()
    {
        if (bExit)
        {
            return;
        }
        bExit = true;
        Vector2 editcanvasSize = DG.Utils.GetCanvasSize();
        Vector3 tempPt = LevelSpineObj.transform.localPosition;
        float destpy = tempPt.y + editcanvasSize.y * 0.55f;
        iTween.MoveTo(LevelSpineObj.gameObject, iTween.Hash("y", destpy, "islocal", true, "time", 0.4f, "delay", 0f, "easeType", "easeInBack"));
        if (bGetCrown)
        {
            tempPt = FontTip.transform.localPosition;
            destpy = tempPt.y + editcanvasSize.y * 0.6f;
            iTween.MoveTo(FontTip, iTween.Hash("y", destpy, "islocal", true, "time", 0.4f, "delay", 0.0f, "easeType", "easeInBack"));
        }


        if (!hasNative)
        {
            tempPt = SpineObj.transform.localPosition;
            destpy = tempPt.y - editcanvasSize.y * 0.65f;
            iTween.MoveTo(SpineObj.gameObject, iTween.Hash("y", destpy, "islocal", true, "time", 0.4f, "delay", 0f, "easeType", "easeInBack", "oncompletetarget", gameObject));

        }

        Invoke("petAnimafinish", 0.4f);
        PlayAd();
    }

    private void PlayAd()
    {
        if (UIUserDatasMgr.showFullAtGameEnd)
        {
            // The flag stays true when the ad was not shown, so a later game end can try again.
            UIUserDatasMgr.showFullAtGameEnd = !SaAdManagers.GetInstance().ShowWinFullAd(AdPos.FT5, 0);
        }
    }
    void petAnimafinish()
    {
        if (closeCall != null)
        {
            closeCall();
        }
        Destroy(gameObject);
    }

    public void onTouchScreen()
    {

        // First tap: the pet animation starts if it has not already, runs at 100x speed and closes
        // after 2 s, the level spine also runs at 100x, and FontTip snaps into place. With
        // hasNative set, taps here do not close the dialog.
        if (!contentIsShowed)
        {
            return;
        }

        if (bHaveTouched)
        {
            if (!hasNative)
            {
                PlayCloseAnimation();
            }
        }
        else
        {
            bHaveTouched = true;
            if (!hasNative)
            {
                if (!SpineObj.gameObject.activeSelf)
                {
                    spine_state = SpineObj.AnimationState;
                    string initAnime = "animation_get_crown";
                    if (!bGetCrown)
                    {
                        initAnime = "animation_no_crown";
                    }

                    SpineObj.gameObject.SetActive(true);
                    spine_state.SetAnimation(0, initAnime, false);
                }
                // A close from starPetAnimation may already be pending; bExit makes whichever call
                // comes second return at once.
                spine_state.TimeScale = 100f;
                Invoke("PlayCloseAnimation", 2.0f);
            }
            LevelSpineObj.AnimationState.TimeScale = 100f;
            if (bGetCrown)
            {
                iTween.Stop(FontTip.gameObject);
                FontTip.transform.localPosition = tempFontPos;
            }
        }
    }

    private void createYanHua()
    {
        GameObject tmpYanHua = Instantiate(yanHuaPrefabs);
        // Passing false keeps local values under the canvas; the first firework takes the anchor's
        // world position and becomes the reference for the others.
        tmpYanHua.transform.SetParent(CRScaleCanvas.Canvas, false);
        if (yanHuaIndex == 0)
        {
            tmpYanHua.transform.position = yanhuaPtImage.position;
            yanHuaMiddleTrans = tmpYanHua.transform;
        }
        else if (yanHuaIndex == 1)
        {
            // Integer Random.Range excludes the maximum, so firework 1 sits 120 to 162 units left
            // of and 10 to 59 units below the first one.
            tmpYanHua.transform.localPosition = new Vector3(yanHuaMiddleTrans.localPosition.x - Random.Range(120, 163), 
                yanHuaMiddleTrans.localPosition.y - Random.Range(10, 60), 0);
        }
        else if (yanHuaIndex == 2)
        {
            tmpYanHua.transform.localPosition = new Vector3(yanHuaMiddleTrans.localPosition.x + Random.Range(100, 163),
                yanHuaMiddleTrans.localPosition.y - Random.Range(30, 80), 0);
        }
        
        yanHuaIndex++;
    }

    private void ShowButton()
    {
        if (continueButton == null)
        {
            return;
        }
        // Tweens a value from 0 to 1 over 0.4 s; each step sets the button's uniform scale, and
        // easeOutBack briefly pushes it above 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "easeType", "easeOutBack", "time", 0.4f,
            "onupdate", "ChangeButton", "onupdatetarget", gameObject));
    }

    void ChangeButton(float t)
    {
        continueButton.transform.localScale = new Vector3(t, t, t);
    }


}
