/*
 * Reward panel that pops a Spine figure at a random spot, gives the player 5 seconds to tap it,
 * then pays coins and closes. Without a tap, AniMoveUp plays the leave animation and closes after
 * 1.4 s; a tap cancels that and aims the coin animation at the shared coin object. The first
 * reward, or any reward when no full-screen ad is available, is 1–3 coins paid after 1.6 s;
 * otherwise it is 10–20 coins paid just before the ad shows, with input blocked until then.
 * closeCall fires on both paths before the panel is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

public class WatchAdGetCoinPanel : MonoBehaviour
{
    public CloseGetCoinPanelCall closeCall;
    public GameObject spineObj;
    /// <summary>
    /// Cached in StartAni and used by every later animation change.
    /// </summary>
    Spine.AnimationState spineState;
    public GameObject getButton;
    public string[] skinName;
    public GameObject coinText;
    int addCoin;
    /// <summary>
    /// While true, Update keeps this panel as the parent's last child so nothing covers it.
    /// </summary>
    bool isLockScreen;
    Transform parentObj;

    void Start()
    {
        parentObj = transform.parent;
        StartAni();
    }

    public void StartAni()
    {
        // The int overload excludes 7, so the skin index is 0–6 and skinName needs at least 7
        // entries.
        int ranIndex = Random.Range(0, 7);
        float orim = CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.width / 5.0f;

        float x;
        // x lies within a fifth of the canvas width each side of center; a 1080-wide canvas gives
        // -216 to 216.
        x = Random.Range(-orim, orim);
        Vector3 pos = spineObj.transform.localPosition;

        float zongHeight = GetComponent<RectTransform>().rect.height / 4;
        float randomY = Random.Range(0, zongHeight);
        // y lies between 135 and 135 plus a quarter of the panel height.
        float y = randomY + 135;
        spineObj.transform.localPosition = new Vector3(x, y, pos.z);

        spineObj.GetComponent<SkeletonGraphic>().initialSkinName = skinName[ranIndex];
        spineObj.GetComponent<SkeletonGraphic>().Initialize(true);
        spineState = spineObj.GetComponent<SkeletonGraphic>().AnimationState;
        spineState.SetAnimation(0, "animation_in", false);
        // The idle loop is queued to follow the entry animation on the same track.
        spineState.AddAnimation(0, "animation_idle", true, 0);
        spineObj.GetComponent<SkeletonGraphic>().timeScale = 1;
        // The button is first enabled 0.2 s in, which starts the 5 s tap window.
        Invoke("OpenButton", 0.2f);
    }

    void OpenButton()
    {
        getButton.GetComponent<Button>().interactable = true;

        Invoke("AniMoveUp", 5.0f);
    }

    void AniMoveUp()
    {
        getButton.GetComponent<Button>().interactable = false;
        spineState.SetAnimation(0, "animation_coinout2", false);

        Invoke("ClosePanel", 1.4f);

        if (closeCall != null)
        {
            closeCall();
        }
    }

    void Update()
    {
        if (isLockScreen)
        {
            // Compares names, so it reorders only when another object is drawn last.
            if (parentObj.GetChild(parentObj.childCount - 1).name != transform.name)
            {
                transform.SetAsLastSibling();
            }
        }        
    }

    public void GetCoinOnClick()
    {
        // Stops the 5 s timeout so the leave path can't run after a tap.
        CancelInvoke("AniMoveUp");
        getButton.GetComponent<Button>().interactable = false;
        GameObject coinTemp = TaskMapPanel.Current.TempCoinObj;

        Vector3 coinPos2 = spineObj.transform.InverseTransformPoint(coinTemp.transform.position);
        // Puts the "coinup" bone at the coin target in the figure's local space, scaled by 0.01.
        spineObj.GetComponent<SkeletonGraphic>().Skeleton.FindBone("coinup").x = coinPos2.x * 0.01f;
        spineObj.GetComponent<SkeletonGraphic>().Skeleton.FindBone("coinup").y = coinPos2.y * 0.01f;

        spineState.SetAnimation(0, "animation_coinout", false);

        if (closeCall != null)
        {
            closeCall();
        }

        AddCoins();

        Invoke("ClosePanel", 2.2f);
    }

    void AddCoins()
    {
        bool needPlay = true;
        SaAdType saAdtype = SaAdManagers.GetInstance().GetWinFullAd(SaGameConfig.GetAlternativeNative(), out needPlay);

        // The first-time flag is cleared here, so only the first reward is forced onto the small
        // path.
        if (GetIsFirstGetCoin() || saAdtype == SaAdType.None)
        {
            addCoin = Random.Range(1, 4);
            SetIsNotFirstGetCoin();
            Invoke("CoinUpAni", 1.6f);

            if (saAdtype == SaAdType.None)
            {
                // With no ad available, the missed ad is reported as not shown.
                string placementID = DGSta.GetToken(56, UIUserDatasMgr.GetCurrentStageLevel());
                DGSta.OnAdPresent(placementID, DGSta.AdType.Interstitial, false);
            }
        }
        else
        {
            // Making the panel image a raycast target blocks taps elsewhere until ShowFullScreen
            // releases it.
            GetComponent<Image>().raycastTarget = true;
            isLockScreen = true;
            addCoin = Random.Range(10, 21);
            Invoke("ShowFullScreen", 1.6f);
        }
        // The text shows the amount at once, although the coins are credited 1.6 s later.
        coinText.GetComponent<Text>().text = "x" + addCoin;

        ShowCoinText();
    }

    void CoinUpAni()
    {
        // Adds to the stored coin total at payment time, not at tap time.
        UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + addCoin, true, true);
    }

    void ClosePanel()
    {
        Destroy(gameObject);
    }

    void ShowCoinText()
    {
        // Text fades in over 0.2 s after 0.1 s, stays about 1 s, then fades out.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "delay", 0.1f,
              "easeType", "easeOutBack", "onupdate", "ChangeTextAlpha", "onupdatetarget", gameObject,
              "oncomplete", "StartDisText"));
    }

    void ChangeTextAlpha(float t)
    {
        Color tempColor = coinText.GetComponent<Text>().color;
        coinText.GetComponent<Text>().color = new Color(tempColor.r, tempColor.g, tempColor.b, t);
    }

    void StartDisText()
    {
        Invoke("DisText", 1.0f);
    }

    void DisText()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.2f,
                "easeType", "easeOutBack", "onupdate", "ChangeTextAlpha", "onupdatetarget", gameObject));
    }

    bool GetIsFirstGetCoin()
    {
        // A missing key reads as 0, which counts as the first reward.
        return PlayerPrefs.GetInt("IsFirstGetCoin", 0) == 0 ? true : false;
    }

    void SetIsNotFirstGetCoin()
    {
        PlayerPrefs.SetInt("IsFirstGetCoin", 1);
    }

    void ShowFullScreen()
    {
        // Coins are credited and input unlocked before the ad is requested.
        CoinUpAni();
        GetComponent<Image>().raycastTarget = false;
        isLockScreen = false;

        SaAdManagers.GetInstance().ShowWinFullAd(56, 0);
    }
}
