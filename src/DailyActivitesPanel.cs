using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;
using Spine.Unity;

/// <summary>
/// Panel for the daily activity placeholder. It shows the timer for each step and lets the player
/// skip the activity for 100 coins or by watching a video.
/// </summary>
public class DailyActivitesPanel : MonoBehaviour
{

    public IsSkipCallBack skipCall;
    public IsSkipCallBack notSkipCall;

    public Text timeText;
    public GameObject bgObj;
    public GameObject watchButton;

    private GameObject canvas;
    private bool isVideo;

    public Text coinText;
    public GameObject continueButton;
    public GameObject videoButton;
    public GameObject timeSpine;
    public Image posterImage;
    public SaStaIapPageId pageId;


    public static MonoBehaviour videoSender = null;

    // Use this for initialization
    void Start()
    {
        posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_meirihuodong_haibao_2");
        coinText.text = string.Empty + 100;

        // The delegates are built explicitly to match the event types. Removing them later with a
        // method group still works, because delegate equality compares target and method.
        UIDailyTask.DailyTaskEventNoArgs refreshCountDownCB = RefreshTime;
        UIDailyTask.DailyTaskEventWithStep changeStepCB = ChangeStep;
        UITaskDailyPlaceHolder.Current.eventRefreshCountDown += refreshCountDownCB;
        UITaskDailyPlaceHolder.Current.eventChangeStep += changeStepCB;

        ChangeStep(UITaskDailyPlaceHolder.Current.GetTaskStep());

        SkeletonGraphic sg = timeSpine.GetComponent<SkeletonGraphic>();
        Spine.AnimationState aniState = sg.AnimationState;
        aniState.SetAnimation(0, "animation", true);

        canvas = CRScaleCanvas.Canvas.gameObject;
    }

    private void RefreshTime()
    {
        float time = UITaskDailyPlaceHolder.Current.GetCountDown();

        string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
        timeText.GetComponent<Text>().text = hour + ":" + minute + ":" + second;
    }

    private void ChangeStep(int step)
    {
        // The argument is ignored and the current step is read again, so a stale value from the
        // event cannot decide the display.
        step = UITaskDailyPlaceHolder.Current.GetTaskStep();
        if (step == 0)
        {
            int time = UITaskDailyPlaceHolder.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
            string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
            string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
            timeText.GetComponent<Text>().text = hour + ":" + minute + ":" + second;
        }
        else if (step == 5)
        {
            timeText.GetComponent<Text>().text = "--:--:--";
        }
        else if (step == 3)
        {
            timeText.GetComponent<Text>().text = "00:00:00";

            // At step 3 the countdown is stopped so the "00:00:00" text is not overwritten.
            UITaskDailyPlaceHolder.Current.eventRefreshCountDown -= RefreshTime;
        }
        else
        {
            RefreshTime();
        }
    }

    private void Update()
    {
       
    }

    void OnDestroy()
    {
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }

    public void Close()
    {   
        SaSFX.Current.PlayButtonClose();
        if (notSkipCall != null)
        {
            notSkipCall();
        }

        ClosePanel();
    }

    private void ClosePanel()
    {
        BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
        bgAnim.finishCall = closeObj;
        bgAnim.PalyEixtAnimation();
    }

    void closeObj()
    {
        // Unsubscribing happens only after the close animation, so the timer keeps running while
        // the panel animates out.
        UITaskDailyPlaceHolder.Current.eventRefreshCountDown -= RefreshTime;
        UITaskDailyPlaceHolder.Current.eventChangeStep -= ChangeStep;

        Destroy(gameObject);
    }

    //开始活动
    public void StartButtonCall()
    {
        SaSFX.Current.PlayButtonClose();
        //跳过任务
        if (UIUserDatasMgr.GetInstance().Coins >= 100)
        {
            // The 100 coins are taken before Skip, and the purchase is recorded against the
            // current stage.
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - 100, true, true);
            UITaskDailyPlaceHolder.Current.Skip();
            if (skipCall != null)
            {
                skipCall();
            }
            SaStaRecord.OnPay(100, 31, DGSta.IapType.Coins, pageId, UIUserDatasMgr.GetCurrentStageLevel());

            ClosePanel();
        }
        else
        {
            // If the player has fewer than 100 coins, the shop opens and the activity is left
            // untouched.
            SaUIMgr.Current.showIAPPanel(pageId);
        }
    }

    //观看视频，开始活动
    public void WatchVideoStart()
    {
        string token = DGSta.GetToken(30, -1);

        if (SaAdManagers.GetInstance().ShowVideoAd(token))
        {
            isVideo = true;
            // videoSender is static, so it is set here for the whole program while this ad is
            // pending.
            videoSender = this;
            // 延迟打开按钮
            watchButton.GetComponent<Button>().interactable = false;
            // The watch button stays disabled for 2 s after the ad request, so repeated taps
            // cannot stack ads.
            Invoke("OpenButton", 2);
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
        else
        {
            isVideo = false;
        }
    }

    private void OnVideoDismiss(bool result)
    {
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        // Only a successful ad result skips the activity. A failed or cancelled result leaves the
        // panel open.
        if (result)
        {
            //跳过任务
            UITaskDailyPlaceHolder.Current.Skip();
            if (skipCall != null)
            {
                skipCall();
            }

            ClosePanel();
        }
    }

    void OpenButton()
    {
        Button button = watchButton.GetComponent<Button>();
        button.interactable = true;
    }
}
