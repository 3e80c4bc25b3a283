/*
 * Lives shop dialog that shows the heart count and the refill countdown, and offers up to five
 * ways to get lives: a coin refill, coin-bought unlimited lives, a rewarded video, a Messenger
 * share and a friend request. Start reads the saved state and lays out the buttons. Update then
 * refreshes the countdowns and redoes the layout once a second while a timer runs. The video and
 * message paths keep a daily use count and a per-use next-allowed time in UIUserDatasMgr.
 * bFullAnimaFly blocks the action buttons while reward icons fly, and every exit path runs the
 * background exit animation, whose finish callback is close.
 */
using UnityEngine;
using DG;
using DGTools;
using Ixberex;
using DG.Tweening;
using System;
using I2.Loc;
using DGCommon;
using UnityEngine.SceneManagement;
using ObraVel.Purchasing;
using UnityEngine.UI;


public class BuyLivesPanel : SaDialog
    {
    /// <summary>
    /// Static reference set to the dialog that last started a rewarded video; nothing in this class
    /// clears it.
    /// </summary>
    public static MonoBehaviour videoSender = null;
    public Text currentLivesText;
    public Text currentTimeText;
    public Text moreButtonCurrentLivesText;
    public Text moreButtonCurrentTimeText;

    public GameObject askButton;
    public GameObject buyButton;
    public GameObject unlimitedButton;
    public GameObject videoButton;
    public GameObject messageButton;

    public Text fullLivesNeedCoinText;
    public Text unlimitedNeedCoinText;
    public Text unlimitedLastTimeText;
    public GameObject fullLivesTipText;
    public GameObject normalTip;

    /// <summary>
    /// Accumulates frame time in Update and is set back to 0 each time it reaches one second.
    /// </summary>
    private float timer;

    public GameObject starAnimationPre;

    public VoidCallBack closeCall;
    /// <summary>
    /// Chooses where the fly icons start: 0 is the refill button, 1 unlimited, 2 video, and any
    /// other value the ask button.
    /// </summary>
    private int toolIndex;
    private int fullEnergyNeedCoins;
    public GameObject unlimitedPannle;
    public GameObject normalPannel;
    /// <summary>
    /// True from starAnimationFly until moveToTargetCallback runs 0.1 seconds later; while set, the
    /// action handlers return early and RefresEnergy skips the tip refresh.
    /// </summary>
    private bool bFullAnimaFly;
    public GameObject animationBg;
    private int flyIconIndex;
    public GameObject topEnergyIcon;
    private Vector3 midOldPt;
    public Transform middleInfo;
    /// <summary>
    /// True while unlimited lives are active; chooses the panel in initBg and which countdown
    /// RefreshEnergyTime draws.
    /// </summary>
    private bool bLimitedType;
    /// <summary>
    /// Keeps the one-second tick in Update running for the heart countdown; RefreshEnergyTime sets
    /// or clears it.
    /// </summary>
    private bool isHearTimeNeedUpdate = true;
    private bool isAskEnable = true;
    /// <summary>
    /// Local position of the refill button, captured in initBg; layoutButton places the other
    /// buttons at fixed offsets above it.
    /// </summary>
    private Vector3 BuyFullButtonPt;
    private bool bHaveFb;
    public Text videoEnableLastText;
    public Sprite[] videoIcons;
    public Sprite[] messageIcons;

    GameObject canvas;
    public GameObject videoIconObj;
    public Text videoGetLivesText;
    public Text messageGetLivesText;
    public GameObject messageIconObj;
    /// <summary>
    /// Set while the video or message cooldown is still running, so the tick keeps redrawing the
    /// remaining time; cleared once the button is ready or hidden.
    /// </summary>
    private bool isVideoTimeNeedUpdate = true;
    private bool isMessageTimeNeedUpdate = true;
    /// <summary>
    /// Tells the coin shop and the spend records whether the dialog opened in a game scene or on
    /// the map.
    /// </summary>
    private SaStaIapPageId pageId;
    public Text messageEnableLastText;
    public GameObject morebuttonInfoBg;
    public GameObject normalInfoBg;

    protected  void Start()
	{
        // Hides the level map side menu while the dialog lives; OnDestroy shows it again.
        Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);
        base.Start();
        pageId = SaStaIapPageId.None;
        if (BridgeMgr.IsGameScene(SceneManager.GetActiveScene().name))
        {
            pageId = SaStaIapPageId.Game;
        }
        else
        {
            pageId = SaStaIapPageId.Map;
        }
        
        canvas = CRScaleCanvas.Canvas.gameObject;
        SaUIMgr.Current.PlayPoPSound();

        bFullAnimaFly = false;
        bHaveFb = SaGameConfig.GetISFBOpen() == 1;
        bLimitedType = UIUserDatasMgr.bUnlimitedLivesType();
        // initBg must run before layoutButton because only it captures BuyFullButtonPt and
        // midOldPt; in unlimited mode it skips the capture and both stay at their default of zero.
        initBg();
        unlimitedNeedCoinText.text = 3000.ToString();
        videoGetLivesText.text = "x" + SaGameConfig.GetLivesOfVideoLives();
        messageGetLivesText.text = "x" + SaGameConfig.GetLivesOfMessengerLives();
        // Reset the daily counters when their stamps are missing or unreadable, before the refresh
        // calls below read them.
        getVideoGetLivesInfo();
        getMesageGetLivesInfo();
        RefresEnergy(RefreshUIType.Hearts,0);
        RefreshEnergyTime(false);
        RefreshVideoButtonInfo();
        RefreshMesssgaeButtonInfo();
        layoutButton();
        
    }

    /// <summary>
    /// Resets today's video count to 0 when the stored stamp is empty or does not parse as a
    /// double. An empty stamp also fails the parse, so it is reset twice. A valid stamp leaves the
    /// count alone; the day change is handled in bVideoGetLivesTimeOut.
    /// </summary>
    void getVideoGetLivesInfo()
    {
        string videoGetLivesStamp = UIUserDatasMgr.GetTodayVideoGetLivesStamp();
        if (videoGetLivesStamp == string.Empty)
        {
            UIUserDatasMgr.SetTodayVideoGetLivesTimes(0);
        }
       
        double actionTime = 0;
        if (!Double.TryParse(videoGetLivesStamp, out actionTime))
        {
            UIUserDatasMgr.SetTodayVideoGetLivesTimes(0);
        }
    }

    /// <summary>
    /// Returns true only when the last video stamp parses, is on the same day as the current local
    /// time, and today's count has reached the configured maximum. For example, with a maximum of
    /// 3, counts 0 to 2 give false and 3 gives true. A missing or unreadable stamp counts as not
    /// reached. On a different day it zeroes a positive count and returns false, so the limit lifts
    /// at the day change.
    /// </summary>
    bool bVideoGetLivesTimeOut()
    {
        bool timeOut = false;
        double videoGetLivesStampInt;
        string videoGetLivesStamp = UIUserDatasMgr.GetTodayVideoGetLivesStamp();
        if (videoGetLivesStamp == string.Empty)
        {
            return false;
        }
        else
        {
            if (!Double.TryParse(videoGetLivesStamp, out videoGetLivesStampInt))
            {
                return false;
            }
        }

        double endTimeStamp = SaLocalTime.Current.GetNowTime;
        bool bSameDay = DG.Utils.bSameDay(videoGetLivesStampInt, endTimeStamp);
        
        int times = UIUserDatasMgr.GetTodayVideoGetLivesTimes();
        if(bSameDay)
        {

            if(times >= SaGameConfig.GetLivesOfVideoMaxNum())
            {
                return true;
            }else
            {
                return false;
            }
        }else
        {
            //diff day,so clear the data
            if(times > 0)
            {
                UIUserDatasMgr.SetTodayVideoGetLivesTimes(0);
            }
            return false;
        }
    }

    /// <summary>
    /// Same reset as getVideoGetLivesInfo, applied to the Messenger share counter and stamp.
    /// </summary>
    void getMesageGetLivesInfo()
    {
        string messageGetLivesStamp = UIUserDatasMgr.GetTodayMessageGetLivesStamp();
        if (messageGetLivesStamp == string.Empty)
        {
            UIUserDatasMgr.SetTodayMessageGetLivesTimes(0);
        }

        double actionTime = 0;
        if (!Double.TryParse(messageGetLivesStamp, out actionTime))
        {
            UIUserDatasMgr.SetTodayMessageGetLivesTimes(0);
        }

    }

    /// <summary>
    /// Same daily limit test as bVideoGetLivesTimeOut, using the Messenger stamp, count and
    /// configured maximum; on a new day it zeroes a positive count.
    /// </summary>
    bool bMessageGetLivesTimeOut()
    {
        bool timeOut = false;
        double messageGetLivesStampInt;
        string  messageGetLivesStamp= UIUserDatasMgr.GetTodayMessageGetLivesStamp();
        if (messageGetLivesStamp == string.Empty)
        {
            return false;
        }
        else
        {
            if (!Double.TryParse(messageGetLivesStamp, out messageGetLivesStampInt))
            {
                return false;
            }
        }

        double endTimeStamp = SaLocalTime.Current.GetNowTime;
        bool bSameDay = DG.Utils.bSameDay(messageGetLivesStampInt, endTimeStamp);

        int times = UIUserDatasMgr.GetTodayMessageGetLivesTimes();
        if (bSameDay)
        {

            if (times >= SaGameConfig.GetLivesOfMessengerMaxNum())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            //diff day,so clear the data
            if (times > 0)
            {
                UIUserDatasMgr.SetTodayMessageGetLivesTimes(0);
            }
            return false;
        }
    }

    /// <summary>
    /// Shows either the unlimited panel or the normal panel; only the normal branch records the
    /// layout anchors and sets the tip.
    /// </summary>
    void initBg()
    {
        if (bLimitedType)
        {
            normalPannel.SetActive(false);
            unlimitedPannle.SetActive(true);
        }
        else
        {
            normalPannel.SetActive(true);
            unlimitedPannle.SetActive(false);
            BuyFullButtonPt = buyButton.transform.localPosition;
            midOldPt = middleInfo.localPosition;
            refreshNormalUI();
        
        }
    }

   
    /// <summary>
    /// Shows the full-lives tip at five or more hearts and the normal tip below that; does nothing
    /// in unlimited mode.
    /// </summary>
    private void refreshNormalUI()
    {
        if(bLimitedType)
        {
            return;
        }

        if(SaGameData.ShareInstance.Hearts >= 5)
        {
            fullLivesTipText.SetActive(true);
            normalTip.SetActive(false);
        }else
        {
            normalTip.SetActive(true);
            fullLivesTipText.SetActive(false);
        }
    }

    

    /// <summary>
    /// The video button is offered until today's limit is reached; its cooldown is shown separately
    /// by RefreshVideoButtonInfo.
    /// </summary>
    bool bHaveVideoButton()
    {
        return !bVideoGetLivesTimeOut();
    }

    /// <summary>
    /// Offered only when Messenger is installed, today's share limit is not reached, and the
    /// Facebook switch in the config is on.
    /// </summary>
    bool bMessageButton()
    {
        if(!DGFacebook.IsMessengerInstalled())
        {
            return false;
        }

        if(bMessageGetLivesTimeOut()||SaGameConfig.GetISFBOpen()==0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lays out the buttons from the heart count. With two or fewer hearts, midNum counts the shown
    /// choices: 1 for refill or unlimited, plus video, message and ask. For example, one heart,
    /// video available, no Messenger and Facebook on gives midNum 3: refill hidden, unlimited
    /// shown, video at +96, ask at +192, and the info block moved up 27. With three or more hearts
    /// only unlimited and the optional ask button show.
    /// </summary>
    void layoutButton()
    {
        if(SaGameData.ShareInstance.Hearts<=2)
        {
            int midNum = 1;

            // Zero hearts offers the 1100-coin refill; one or two hearts offer unlimited lives in
            // its place.
            buyButton.SetActive(SaGameData.ShareInstance.Hearts == 0);
            unlimitedButton.SetActive(!(SaGameData.ShareInstance.Hearts == 0));
            fullLivesNeedCoinText.text =  1100.ToString();

            videoButton.SetActive(bHaveVideoButton());
            if(videoButton.activeSelf)
            {
                midNum++;
            }

            messageButton.SetActive(bMessageButton());
            if(messageButton.activeSelf)
            {
                midNum++;
            }

            if(bHaveFb)
            {
                midNum++;
                askButton.SetActive(true);

                // Four choices switch to the taller info background.
                if(midNum>=4)
                {
                    normalInfoBg.SetActive(false);
                    morebuttonInfoBg.SetActive(true);
                }
                else
                {
                    normalInfoBg.SetActive(true);
                    morebuttonInfoBg.SetActive(false);
                }

                // With all four choices the ask button goes to +290; the video and message buttons
                // keep their current positions and the info block is not moved.
                if(midNum == 4)
                {
                    askButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 290, BuyFullButtonPt.z);
                }
                else
                {
                    if (videoButton.activeSelf)
                    {
                        videoButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 96, BuyFullButtonPt.z);
                        askButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 192, BuyFullButtonPt.z);
                    }else if (messageButton.activeSelf)
                    {
                        messageButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 96, BuyFullButtonPt.z);
                        askButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 192, BuyFullButtonPt.z);
                    }
                    else
                    {
                        // Ask is the only extra choice here, so it sits midway at +150.
                        askButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 150, BuyFullButtonPt.z);

                    }
                    middleInfo.localPosition = new Vector3(midOldPt.x, midOldPt.y + 27, midOldPt.z);
                }

            }else
            {
                normalInfoBg.SetActive(true);
                morebuttonInfoBg.SetActive(false);

                askButton.SetActive(false);
                if(videoButton.activeSelf&& messageButton.activeSelf)
                {
                    videoButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 96, BuyFullButtonPt.z);
                    messageButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 192, BuyFullButtonPt.z);
                }
                else if(videoButton.activeSelf)
                {
                    videoButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 150, BuyFullButtonPt.z);
                }else if(messageButton.activeSelf)
                {
                    messageButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 150, BuyFullButtonPt.z);
                }else
                {
                    
                }

                // midNum is at least 2 when video or message is shown, which moves the info block
                // up 27; otherwise the block returns to its captured spot.
                if(midNum>=2)
                {
                    middleInfo.localPosition = new Vector3(midOldPt.x, midOldPt.y + 27, midOldPt.z);
                }else
                {
                    middleInfo.localPosition = midOldPt;
                }
            }

        }else
        {
            // Three or more hearts: no free choices, only unlimited lives and, with Facebook on,
            // the ask button at +133.
            normalInfoBg.SetActive(true);
            morebuttonInfoBg.SetActive(false);
            messageButton.SetActive(false);
            videoButton.SetActive(false);
            buyButton.SetActive(false);
            unlimitedButton.SetActive(true);
            if(bHaveFb)
            {
                askButton.SetActive(true);
                askButton.transform.localPosition = new Vector3(BuyFullButtonPt.x, BuyFullButtonPt.y + 133, BuyFullButtonPt.z);
            }else
            {
                askButton.SetActive(false);
            }
            middleInfo.localPosition = midOldPt;
        }

    }

    /// <summary>
    /// Subscribes to the UI manager's refresh event so heart changes made elsewhere update the
    /// counts; OnDisable removes the handler.
    /// </summary>
    protected  void OnEnable()
    {
        base.OnEnable();
        if (null != SaUIMgr.Current)
            SaUIMgr.Current.refreshUI += RefresEnergy;
    }

    protected void OnDisable()
    {
        base.OnDisable();
        if (null != SaUIMgr.Current)
        {
            SaUIMgr.Current.refreshUI -= RefresEnergy;
        }
    }

    // Update is called once per frame
	void Update () 
	{
        // Once a second while the heart or video flag is set, redraws hearts and time, the video
        // and message states, then redoes the layout so buttons appear or hide as limits and
        // cooldowns change. The timer is set to 0, not reduced by one, so time past the second is
        // dropped.
        if(isHearTimeNeedUpdate || isVideoTimeNeedUpdate)
        {
            timer += Time.deltaTime;
            if(timer>=1)
            {
                timer = 0;
                if(isHearTimeNeedUpdate)
                {
                    RefresEnergy(RefreshUIType.Hearts, 0);
                    RefreshEnergyTime(true);
                }
                if(isVideoTimeNeedUpdate)
                {
                    RefreshVideoButtonInfo();
                }
                if(isMessageTimeNeedUpdate)
                {
                    RefreshMesssgaeButtonInfo();
                }
                layoutButton();
            }
        }
	}


    /// <summary>
    /// Close and OK only play a sound and start the exit animation; the dialog is destroyed by
    /// close when the animation ends.
    /// </summary>
    public void ClosePanel()
	{
        SaUIMgr.Current.PlayCloseSound();
        playExitBgAnimiation();
	}


    public void onOKCall()
    {
        SaUIMgr.Current.PlayButtonSound();
        playExitBgAnimiation();
    }

    /// <summary>
    /// Reached as the exit animation's finish callback; runs the optional closeCall before
    /// destroying the dialog.
    /// </summary>
    public void close()
    {
        if (closeCall != null)
        {
            closeCall();
        }
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Handles the UI refresh event and the tick; only the Hearts type does anything, and add is
    /// not read. The counts update even during the fly animation, but the tip waits until it ends.
    /// </summary>
    void RefresEnergy(RefreshUIType uiType, int add = 0)
    {
        if (uiType == RefreshUIType.Hearts)
        {
            currentLivesText.text = SaGameData.ShareInstance.Hearts.ToString();
            moreButtonCurrentLivesText.text = SaGameData.ShareInstance.Hearts.ToString();
            if(bFullAnimaFly)
            {
                return;
            }
            refreshNormalUI();
        }
    }

    /// <summary>
    /// In unlimited mode it shows the remaining time as HH:MM:SS, and once any part is negative it
    /// leaves unlimited mode and stops the heart tick. Otherwise it shows the recovery countdown as
    /// minutes and seconds with no hours: 125 gives 02:05, and 3700 gives 61:40.
    /// </summary>
    void RefreshEnergyTime(bool bupdate)
    {
        int count = SaGameData.ShareInstance.Hearts;
           if (bLimitedType)
         {
            TimeSpan leftTimestamp = UIUserDatasMgr.getUnlimitedToolLastTime(BrPropId.InfiLife);
             string Hours = string.Format("{0:D2}", leftTimestamp.Hours);
             string Minute = string.Format("{0:D2}", leftTimestamp.Minutes);
             string Second = string.Format("{0:D2}", leftTimestamp.Seconds);
            unlimitedLastTimeText.text = Hours + ":" + Minute + ":" + Second;

             if (leftTimestamp.Hours < 0 || leftTimestamp.Minutes < 0 || leftTimestamp.Seconds<0)
             {
                 bLimitedType = false;
                 isHearTimeNeedUpdate = false;
             }
         }
         else
         {
             isHearTimeNeedUpdate = true;
             int countDown = SaRecovery.Current.GetCountDown();
             int countdownMin = Mathf.FloorToInt(countDown) / 60;
             int countdownSec = Mathf.FloorToInt(countDown) % 60;
             int countdownHour = countdownMin;
             string Second = string.Format("{0:D2}", countdownSec);
             string Minute = string.Format("{0:D2}", countdownHour);
            currentTimeText.text = string.Format(ScriptLocalization.Get("Next life in"), Minute + ":" + Second);
             moreButtonCurrentTimeText.text = string.Format(ScriptLocalization.Get("Next life in"), Minute + ":" + Second);
         }
    }

    /// <summary>
    /// Decides the video button state from the stored next-allowed time. An empty or unreadable
    /// value means available now; otherwise it is available once that time is no later than now.
    /// Available and under the daily limit: ready icon, button enabled, tick stops. Still cooling
    /// down: waiting icon, remaining time as HH:MM:SS, button disabled, tick continues. Available
    /// but at the limit: icon hidden and tick stops, while layoutButton hides the button itself.
    /// </summary>
    void RefreshVideoButtonInfo()
    {
        bool enableGetLives = false;
        TimeSpan leftTimeStamp = new TimeSpan(0, 0, 0);
        string nextGetVideoTime = UIUserDatasMgr.GetNextTimeStartVideoGetLives();
        if (nextGetVideoTime == string.Empty)
        {
            enableGetLives = true;
        }
        else
        {
            double nextGetVideoTimeStamp;
            if (!Double.TryParse(nextGetVideoTime, out nextGetVideoTimeStamp))
            {
                enableGetLives = true;
            }

            if (!enableGetLives)
            {
                DateTime nextVideoGetLivesTime = DG.Utils.ConvertFromLocalTimestamp(nextGetVideoTimeStamp);
                double endTimeStamp = SaLocalTime.Current.GetNowTime;
                DateTime endTime = DG.Utils.ConvertFromLocalTimestamp(endTimeStamp);
                // Computed before the comparison but shown only in the cooling-down branch, where
                // it is positive; TimeSpan.Hours leaves out whole days.
                leftTimeStamp = nextVideoGetLivesTime - endTime;
                if (nextGetVideoTimeStamp > endTimeStamp)
                {
                    enableGetLives =false;
                }
                else
                {
                    enableGetLives = true;
                }

            }
        }

        bool getlivesOut = bVideoGetLivesTimeOut();

        if (enableGetLives&&!getlivesOut)
        {
            if(!videoIconObj.gameObject.activeSelf)
            {
                videoIconObj.gameObject.SetActive(true);
            }
 
            isVideoTimeNeedUpdate = false;
            
            // Index 1 is the ready sprite and index 0 the waiting sprite; SetNativeSize resizes
            // the image to whichever sprite is set.
            videoIconObj.GetComponent<Image>().sprite = videoIcons[1];
            videoIconObj.GetComponent<Image>().SetNativeSize();
            videoButton.GetComponent<Button>().interactable=true;
            videoEnableLastText.gameObject.SetActive(false);
            return;
        }
        else if(!enableGetLives)
        {
            if (!videoIconObj.gameObject.activeSelf)
            {
                videoIconObj.gameObject.SetActive(true);
            }
            string Hours = string.Format("{0:D2}", leftTimeStamp.Hours);
            string Minute = string.Format("{0:D2}", leftTimeStamp.Minutes);
            string Second = string.Format("{0:D2}", leftTimeStamp.Seconds);
            videoEnableLastText.text = Hours + ":" + Minute + ":" + Second;
            isVideoTimeNeedUpdate = true;
            videoIconObj.GetComponent<Image>().sprite = videoIcons[0];
            videoIconObj.GetComponent<Image>().SetNativeSize();
            videoButton.GetComponent<Button>().interactable=false;
            videoEnableLastText.gameObject.SetActive(true);
            return;
        }else
        {
            isVideoTimeNeedUpdate=false;
            videoIconObj.gameObject.SetActive(false);
            return;
        }


    }


    /// <summary>
    /// Same three states as RefreshVideoButtonInfo for the Messenger button; here the current time
    /// is compared after converting it to a DateTime and back to a timestamp.
    /// </summary>
    void RefreshMesssgaeButtonInfo()
    {
        bool enableGetLives = false;
        TimeSpan leftTimeStamp = new TimeSpan(0, 0, 0);
        string nextGetMessageTime = UIUserDatasMgr.GetNextTimeStartMessageGetLives();
        if (nextGetMessageTime == string.Empty)
        {
            enableGetLives = true;
        }
        else
        {
            double nextGetMessageTimeStamp;
            if (!Double.TryParse(nextGetMessageTime, out nextGetMessageTimeStamp))
            {
                enableGetLives = true;
            }

            if (!enableGetLives)
            {
                DateTime nextMessageGetLivesTime = DG.Utils.ConvertFromLocalTimestamp(nextGetMessageTimeStamp);
                double endTimeStamp = SaLocalTime.Current.GetNowTime;
                DateTime endTime = DG.Utils.ConvertFromLocalTimestamp(endTimeStamp);
                double endTimeStamp2 = DG.Utils.ConvertToLocalTimestamp(endTime);
                leftTimeStamp = nextMessageGetLivesTime - endTime;
                if (nextGetMessageTimeStamp > endTimeStamp2)
                {
                    enableGetLives = false;
                }
                else
                {
                    enableGetLives = true;
                }

            }
        }

        bool getlivesOut = bMessageGetLivesTimeOut();

        if (enableGetLives && !getlivesOut)
        {
            if (!messageIconObj.gameObject.activeSelf)
            {
                messageIconObj.gameObject.SetActive(true);
            }

            isMessageTimeNeedUpdate = false;
            messageIconObj.GetComponent<Image>().sprite = messageIcons[1];
            messageIconObj.GetComponent<Image>().SetNativeSize();
            messageButton.GetComponent<Button>().interactable = true;
            messageEnableLastText.gameObject.SetActive(false);
            return;
        }
        else if (!enableGetLives)
        {
            if (!messageIconObj.gameObject.activeSelf)
            {
                messageIconObj.gameObject.SetActive(true);
            }
            string Hours = string.Format("{0:D2}", leftTimeStamp.Hours);
            string Minute = string.Format("{0:D2}", leftTimeStamp.Minutes);
            string Second = string.Format("{0:D2}", leftTimeStamp.Seconds);
            messageEnableLastText.text = Hours + ":" + Minute + ":" + Second;

            isMessageTimeNeedUpdate = true;
            messageIconObj.GetComponent<Image>().sprite = messageIcons[0];
            messageIconObj.GetComponent<Image>().SetNativeSize();
            messageButton.GetComponent<Button>().interactable=false;
            messageEnableLastText.gameObject.SetActive(true);
            return;
        }
        else
        {
            isMessageTimeNeedUpdate = false;
            messageIconObj.gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// isAskEnable stops repeat taps while a request or login is pending. When logged in, it opens
    /// the friend request dialog and exits. Otherwise it subscribes to the login result and starts
    /// login, and OnLoginResult turns asking back on.
    /// </summary>
    public void OnAskFriend()
    {
        if(bFullAnimaFly)
        {
            return;
        }

        if(!isAskEnable)
        {
            return;
        }

        if (isAskEnable)
        {
            isAskEnable = false;
        }
        SaUIMgr.Current.PlayButtonSound();
        if (SaFBData.Current.IsLogin())
        {
            SaFBUIMgr.Current.ShowFBSendReqDialog();
            playExitBgAnimiation();
        }
        else
        {

            SaFBData.Current.eventLoginAccount += OnLoginResult;
            SaUIMgr.Current.Login();
        }
    }


    /// <summary>
    /// Unsubscribes first so one login answer is handled once. Success closes the panel and failure
    /// keeps it open; either way asking is allowed again.
    /// </summary>
    void OnLoginResult(bool success)
    {
        SaFBData.Current.eventLoginAccount -= OnLoginResult;
        if (!success)
        {
        }
        else
        {

            playExitBgAnimiation();
        }
        isAskEnable = true;
    }

    void buyConfirmPannelCloseDelegate()
    {
        // Starts the fly icons from the refill button, index 0.
        starAnimationFly(0);
    }
	/// <summary>
	/// Costs 1100 coins and sets hearts to 5 rather than adding, then flies icons from the refill
	/// button and records the coin spend. With too few coins it opens the coin shop instead and the
	/// dialog stays open.
	/// </summary>
	public void onFullEnergyWithCoins()
	{
        SaSFX.Current.PlayButtonSound();
        if(bFullAnimaFly)
        {
            return;
        }
        int coins = UIUserDatasMgr.GetInstance().Coins;
        if(coins  >= 1100)
        {
            UIUserDatasMgr.SetCoin(coins - 1100, true, true);
            int heartNum = 5;
            UIUserDatasMgr.SetHeart(heartNum,false);
            starAnimationFly(0);
            SaStaRecord.OnPay(1100, SaStaIapSalePoint.FullLives, DGSta.IapType.Coins, pageId,
                UIUserDatasMgr.GetCurrentStageLevel());
        }else
        {
            SaUIMgr.Current.showIAPPanel(pageId);
        }
	}

    /// <summary>
    /// Spawns five icons: the first at once, the rest 0.1, 0.2, 0.3 and 0.4 seconds later.
    /// moveToTargetCallback runs at 0.1 seconds and clears the block, and the exit animation starts
    /// 1 second after that.
    /// </summary>
    public void starAnimationFly(int iconIndex)
    {
        bFullAnimaFly = true;
        toolIndex = iconIndex;
        flyIconIndex = 0;
        for (int i=0;i<5;++i)
        {
            if(i>0)
            {
                Invoke ("createFlyCoin", 0.1f*i);
            }else
            {
                createFlyCoin();
            }

        }
        Invoke("moveToTargetCallback", 0.1f);
    }



    /// <summary>
    /// flyIconIndex counts spawned icons, so alpha falls from 0.9 on the first icon to 0.5 on the
    /// fifth.
    /// </summary>
    void createFlyCoin()
    {
        flyIconIndex++;
        GameObject fly = (GameObject)Instantiate(starAnimationPre);
        // Parented to the scaled canvas without keeping world position, so the canvas scaling
        // applies; the world start position is set afterwards.
        fly.transform.SetParent(CRScaleCanvas.Canvas, false);
      Vector3 fromPt = askButton.transform.position;
        Color col = fly.transform.GetComponent<Image>().color;
        fly.transform.GetComponent<Image>().color = new Color(col.r, col.g, col.b, 1- flyIconIndex*0.1f);
        if(toolIndex==0)
        {
            fromPt = buyButton.transform.position;
        }else if(toolIndex == 1)
        {
            fromPt = unlimitedButton.transform.position;
        }else if(toolIndex == 2)
        {
            fromPt = videoButton.transform.position;
        }
        Vector3 toPt = topEnergyIcon.transform.position;
       
        fly.transform.position = fromPt;
        // Every icon flies as a life to the top heart icon.
        fly.GetComponent<IconFlyLinerAni>().iconindex = BrPropId.Life;
        fly.GetComponent<IconFlyLinerAni>().SetCoinsFly(fromPt, toPt);
        
    }

    void moveToTargetCallback()
    {
        bFullAnimaFly = false;
        Invoke("playExitBgAnimiation", 1f);
    }

    /// <summary>
    /// Costs 3000 coins, the figure Start writes on the label. It saves an InfiLife reward prop
    /// with propNum 180 and records the spend. The icons start flying before the coins are
    /// deducted; with too few coins the coin shop opens.
    /// </summary>
    public void OnUnlimitedLives()
    {
        if(bFullAnimaFly)
        {
            return;
        }
        SaSFX.Current.PlayButtonSound();
        int coins = UIUserDatasMgr.GetInstance().Coins;
        if (coins >= 3000)
        {
            starAnimationFly(1);
            UIUserDatasMgr.SetCoin(coins - 3000, true, true);
            BrProp unlimitedLivesProp;
            unlimitedLivesProp = new BrProp();
            unlimitedLivesProp.propId = BrPropId.InfiLife;
            unlimitedLivesProp.propNum = 180;
            SaUiRewardMgr.Current.SaveLocalRewardProp(unlimitedLivesProp, false);
            SaStaRecord.OnPay(3000, SaStaIapSalePoint.UnlimitedLives, DGSta.IapType.Coins, pageId,
                UIUserDatasMgr.GetCurrentStageLevel());
        }else
        {
            SaUIMgr.Current.showIAPPanel(pageId);

        }
       
    }

    /// <summary>
    /// Acts only when ShowVideoAd accepts the request. The button is disabled, and OpenButton
    /// re-enables it after 2 seconds unless a result comes first. The result handler is removed
    /// before it is added, so it is subscribed once.
    /// </summary>
    public void OnWatchVideo()
    {
        if(bFullAnimaFly)
        {
            return;
        }
        SaSFX.Current.PlayButtonSound();
        string key = DGSta.GetToken(SaStaLifeSource.VideoLives, -1);
        if (SaAdManagers.GetInstance().ShowVideoAd(key))
        {
            videoSender = this;
            videoButton.GetComponent<Button>().interactable = false;
            Invoke("OpenButton",2f);
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    void OpenButton()
    {
        videoButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Only a rewarded result sets the cooldown, stamps today, increments the count and adds the
    /// lives. Any result cancels the 2 s timer and re-enables the video button at once.
    /// </summary>
    void OnVideoDismiss(bool result)
    {
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            // Stores the next allowed time and today's stamp, then raises the daily count; with a
            // configured maximum of 3, the third reward makes bVideoGetLivesTimeOut true for the
            // rest of the day.
            UIUserDatasMgr.SetNextTimeStartVideoGetLives();
            UIUserDatasMgr.SetTodayVideoGetLivesStamp();

            int nowTimes = UIUserDatasMgr.GetTodayVideoGetLivesTimes();
            UIUserDatasMgr.SetTodayVideoGetLivesTimes(nowTimes+1);

            int getLives = SaGameConfig.GetLivesOfVideoLives();
            // Adds the configured number to the current hearts; dismissing the reward panel exits
            // this dialog through VideoGetRewardCloseCallback.
            int lives = SaGameData.ShareInstance.Hearts + getLives;
            UIUserDatasMgr.SetHeart(lives,false);
            SaUIMgr.Current.showVideoGetRewardPanel(getLives, BrPropId.Life, new DG.OnDialogDismiss(VideoGetRewardCloseCallback));
        }
    }

    void VideoGetRewardCloseCallback(UIDialog dialog, string button)
    {
        playExitBgAnimiation();
    }

    /// <summary>
    /// The reward is granted in OnShareFinished, which is subscribed to the share event before the
    /// share starts.
    /// </summary>
    public void OnDoMessage()
    {
        if(bFullAnimaFly)
        {
            return;
        }
        SaSFX.Current.PlayButtonSound();
        SaFBData.Current.eventShare += OnShareFinished;
        SaShare.Share2Messenger(UIUserDatasMgr.getMaxStageLevel());
    }

    /// <summary>
    /// Records the invite attempt whether or not it succeeded. Only success starts the cooldown,
    /// stamps today, raises the count and adds the configured lives. Dismissing the reward panel
    /// exits through VideoGetRewardCloseCallback.
    /// </summary>
    public void OnShareFinished(bool succeed)
    {
        SaFBData.Current.eventShare -= OnShareFinished;
        SaStaMessengerSource source = SaStaMessengerSource.Heart1;
        SaStaRecord.OnFBMessengerInvites(source, succeed, -1);
        if (succeed)
        {
            UIUserDatasMgr.SetNextTimeStartMessageGetLives();
            UIUserDatasMgr.SetTodayMessageGetLivesStamp();
            int nowTimes = UIUserDatasMgr.GetTodayMessageGetLivesTimes();
            UIUserDatasMgr.SetTodayMessageGetLivesTimes(nowTimes + 1);

            int getLives = SaGameConfig.GetLivesOfMessengerLives();
            int lives = SaGameData.ShareInstance.Hearts + getLives;
            UIUserDatasMgr.SetHeart(lives,false);
            SaUIMgr.Current.showInviteGetRewardPanel(getLives, BrPropId.Life, new DG.OnDialogDismiss(VideoGetRewardCloseCallback));
        }

    }

   /// <summary>
   /// Fetches BgAnimation by component name and sets close as its finish callback, so every exit
   /// path ends in close.
   /// </summary>
   private void playExitBgAnimiation()
    {
        BgAnimation bganimation = (BgAnimation)this.animationBg.GetComponent("BgAnimation");
        bganimation.finishCall = close;
        bganimation.PalyEixtAnimation();
    }

    /// <summary>
    /// Unsubscribes the external events so they never call into a destroyed dialog.
    /// </summary>
    void OnDestroy()
    {
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (SaFBData.Current != null)
        {
            SaFBData.Current.eventShare -= OnShareFinished;
            SaFBData.Current.eventLoginAccount -= OnLoginResult;
        }
        base.OnDestroy();
        // Shows the side menu again that Start hid.
        Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

}
