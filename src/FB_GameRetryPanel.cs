/*
 * Retry dialog shown after a stage is lost. Start resets the per-attempt ad, buy and potion
 * counters, shows the level number and marks each task slot as finished or not. It lays the slots
 * out by task count, then schedules the buttons and a possible full-screen ad. After the buttons
 * appear, Update keeps choosing between the normal start button and the no-life start button.
 * gameState is shared: 0 idle, 1 closing, 2 starting. ClosePanel and onClickStart act only from 0,
 * and after the exit animation close() uses that state to pick closeCallback or replayCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using DG;
public class FB_GameRetryPanel : SaDialog
{
    /// <summary>
    /// Stays -1 until Start copies the current stage level into it.
    /// </summary>
    private int gameLevel = -1;
    private int promptClickNum = 1;
    public Callback replayCallback;

    public Callback closeCallback;

    [HideInInspector]
    public bool isQuit = false;
    int toolIndex;
    /// <summary>
    /// currentPrice and currentTpye are read only by coinsAddTip, where a type of 1 shows the price
    /// as a deduction.
    /// </summary>
    int currentPrice;
    int currentTpye;

    int curLevel;
	public GameObject coinsFlyAnimationPre;
	public Sprite[] finishIconSprite;
	int itemCoins;
  public GameObject  potionModel;
	public GameObject TaskBack;
	private GameObject  fades;
	public GameObject titleObj;
	public UnityEngine.UI.Text levelNumText;
	bool bStartClicked;
	private GameObject canvas;
    public GameObject startButton;
    public GameObject startButton_noLife;
    private bool bHaveVideo;
    int gameState = 0;
    public GameObject closeButton;
    public GameObject middleBg;
    public GameObject bottomFBbg;
    bool bNeedUpdateStartButton;
    float timer;
    protected void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayRetrySound();
        curLevel = UIUserDatasMgr.GetCurrentStageLevel();
        UIUserDatasMgr.setAdsPlayCount(0);
        UIUserDatasMgr.setBuyCount(0);
        UIDatasMgr.GetInstance().ClearUsePotion();

        levelNumText.text = curLevel.ToString();
        // Levels above 99 have three digits, so the title is shifted 20 units left to keep it in
        // place.
        if (curLevel > 99)
        {
            Vector3 pos = titleObj.transform.localPosition;
            titleObj.transform.localPosition = new Vector3(pos.x - 20, pos.y, pos.z);
        }

        gameLevel = curLevel;
        List<Sprite> taskPics = GetStageData.GetTaskPics(gameLevel, false);
        List<int> taskNum = GetStageData.GetTaskNeedNums(gameLevel, false);
        int[] nums = BridgeMgr.Instance.GameBridgeImp.GetCollectedNums();

        // Each child of TaskBack is one task slot; slots past the stage's task count are hidden.
        // nums must have an entry for every task index.
        for (int i = 0; i < TaskBack.transform.childCount; i++)
        {
            if (i < taskNum.Count)
            {
                GameObject go = TaskBack.transform.GetChild(i).Find("Fruit").Find("finishIconbg").gameObject;
                // finishIconSprite[1] marks a met target and [0] an open one; needing 5 with 5
                // collected shows [1], with 4 it shows [0].
                if (nums[i] >= taskNum[i])
                {
                    go.GetComponent<UnityEngine.UI.Image>().sprite = finishIconSprite[1];
                }
                else
                {
                    go.GetComponent<UnityEngine.UI.Image>().sprite = finishIconSprite[0];
                }
                GameObject goFruitsSp = TaskBack.transform.GetChild(i).Find("Fruit").Find("Image").gameObject;
                goFruitsSp.GetComponent<UnityEngine.UI.Image>().sprite = taskPics[i];
                goFruitsSp.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            }
            else
            {
                TaskBack.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        Vector3 pos2 = TaskBack.transform.localPosition;
        // The midpoint of the first two slots, so TaskBack needs at least two children even for a
        // single-task stage.
        float pox = (TaskBack.transform.GetChild(0).transform.localPosition.x + TaskBack.transform.GetChild(1).transform.localPosition.x) / 2;
        // A single task is centred on that midpoint. Three tasks shift the row 60 units left and
        // four shift it 113; two tasks keep the default layout.
        if (taskNum.Count < 2)
        {
            TaskBack.transform.GetChild(0).transform.localPosition = new Vector3(pox, TaskBack.transform.GetChild(0).transform.localPosition.y, 0);
        }
        else if (taskNum.Count == 3)
        {
            TaskBack.transform.localPosition = new Vector3(pos2.x - 60, pos2.y, pos2.z);
        }
        else if(taskNum.Count == 4)
        {
            TaskBack.transform.localPosition = new Vector3(pos2.x - 113, pos2.y, pos2.z);
        }
      

       
        BgAnimation bgAnim = (middleBg.GetComponent("BgAnimation")) as BgAnimation;
        // The enter callback is cleared and its handler is called directly instead.
        bgAnim.enterFinishCall = null;
        enterDownAnimationFinish();
        Invoke("setStartVisible", 0.3f);
        Invoke("playAd", SaS3.GetDelayAdFullLose());
    }
    private void enterDownAnimationFinish()
    {
    }
    private void enterUpAnimationFinish()
    {
       
    }
    private void playAd()
    {
        // No ad is shown when quitting, when the highest stage is below the configured start
        // level, when the current A/B variant has this ad switched off, on the audited version, or
        // when the IAP no-ad flag is set.
        if (isQuit) return;
        if (UIUserDatasMgr.getMaxStageLevel() < SaGameConfig.GetPassADStartLevel())
            return;
        if (DGSta.ABVersionHasAd())
        {
            if (!SaGameConfig.GetPassADAdVersionIsOpen())
                return;
        }
        else
        {
            if (!SaGameConfig.GetPassADNoAdVersionIsOpen())
                return;
        }
       
        if (SaGameConfig.GetISAuditedVersion())
            return;
        if (DDJni.IsIAPNoAD())
        {
            return;
        }
        int levelIndex = UIUserDatasMgr.GetCurrentStageLevel();
        SaAdManagers.GetInstance().ShowWinFullAd(27, levelIndex);
    }
    private void setStartVisible()
    {
        closeButton.SetActive(true);
        Animator closePanelAnimator = closeButton.GetComponent<Animator>();
        closePanelAnimator.Play("CloseButton_chuxian");
        startButton.SetActive(true);
        startButton.GetComponent<ItweenUI>().ScaleButtonAni();
        startButton_noLife.GetComponent<ItweenUI>().ScaleButtonAni();
        // The first button refresh runs 0.1 s after the buttons appear; later refreshes come from
        // Update.
        Invoke("StartUpdateButton", 0.1f);
    }
    void StartUpdateButton()
    {
        setReplayButtonInfo();
        bNeedUpdateStartButton = true;
    }

    void startPlayDaiji()
    {
        Animator startButtonAnimator = startButton.GetComponent<Animator>();
        startButtonAnimator.Play("Button_daiji");
    }
  
    protected void Awake()
    {
        base.Awake();

    }
    protected void OnEnable()
	{
        base.OnEnable();
	}
	protected void OnDisable()
	{
	    // The inherited hideAD flag is reset only when the player started a new attempt from this
	    // panel, before the base disable runs.
	    if (bStartClicked)
	    {
	        hideAD = false;
	    }
	    base.OnDisable();
	}

	
    private void Update()
    {
        if (bNeedUpdateStartButton)
        {
            timer += Time.deltaTime;
            // Re-checks roughly once a second, so the button swaps to normal as soon as a life
            // regenerates or lives are bought.
            if (timer >= 1)
            {
                timer = 0;
                setReplayButtonInfo();
            }
        }
    }
    public void ClosePanel()
	{
        if (gameState != 0)
        {
            return;
        }
        gameState = 1;//关闭
        SaUIMgr.Current.PlayCloseSound();
        BgAnimation bgAnim = (middleBg.GetComponent("BgAnimation")) as BgAnimation;
        // close() sees gameState 1 and calls closeCallback.
        bgAnim.finishCall = new AnimationFinish(close);
        bgAnim.enterAnimationType = 0;
        bgAnim.PalyEixtAnimation();
	}

    private void close()
    {
        if (gameState == 1 && closeCallback != null)
        {
            closeCallback();
        }
        else if (gameState == 2 && replayCallback != null)
        {
            replayCallback();
        }
        Destroy(this.gameObject);
    }

    void setReplayButtonInfo()
    {
		int hearts = SaGameData.ShareInstance.Hearts;
        bool b = false;
        // Out of lives means limited-lives mode with fewer than one heart. In unlimited-lives mode
        // the normal button always shows, whatever the heart count.
        if (!UIUserDatasMgr.bUnlimitedLivesType()&&hearts < 1)
        {	
 
            b = true;
		}
        else
        {

            b = false;
        }
        // These checks leave exactly one of the two start buttons active, changing only those that
        // are in the wrong state.
        if (startButton.activeSelf==b)
        {
            startButton.SetActive(!b);
        }
        if (startButton_noLife.activeSelf != b)
        {
            startButton_noLife.SetActive(b);
        }
	}

    public void onClickStart()
    {
        if (gameState != 0)
        {
            return;
        }
        gameState = 2;
        SaUIMgr.Current.PlayButtonSound();
        int hearts = SaGameData.ShareInstance.Hearts;
        if (!UIUserDatasMgr.bUnlimitedLivesType() && hearts < 1)
        {
            // Going back to idle lets the player press start again after the buy-lives panel,
            // which opens after the configured delay.
            gameState = 0;
            float delay = SaGameConfig.GetTimesShowDelay();
            Invoke("gotoBuy", delay);
        }
        else
        {
       		GoToGame();
			// Read in OnDisable to decide whether hideAD is reset.
			bStartClicked = true;
        }
    }

    private void gotoBuy()
    {
        SaUIMgr.Current.SetAskMoreLivePanel(new VoidCallBack(buyToolCloseDelegate));
    }

	public void GoToGame()
	{
        // close() picks the callback from gameState, so replayCallback runs only when onClickStart
        // has set state 2 first; called while idle, it just destroys the panel.
        BgAnimation bgAnim = (middleBg.GetComponent("BgAnimation")) as BgAnimation;
        bgAnim.finishCall = new AnimationFinish(close);
        bgAnim.enterAnimationType = 0;
        bgAnim.PalyEixtAnimation();
    }


    private void buyToolCloseDelegate()
    {
        // bHaveVideo is only read here, so setPrensentAnimationVisble runs only when that flag is
        // true.
        if (bHaveVideo)
        {
            setPrensentAnimationVisble(true);
        }
    }

    private void setPrensentAnimationVisble(bool Visble)
    {
    }
	private void coinsAddTip()
	{
		GameObject coinSp = transform.Find ("coinAddTipSp").gameObject;
		coinSp.SetActive (true);
		if (currentTpye == 1) {
			// Type 1 shows the price as a deduction ("-50"); any other type shows it as a gain
			// ("+50").
			coinSp.transform.Find ("coinNumText").GetComponent<ArtText>().text = "-" + currentPrice;
		} else {
			coinSp.transform.Find ("coinNumText").GetComponent<ArtText>().text = "+" + currentPrice;
		}

		Vector3 pos = coinSp.transform.position;
		Vector3 targetPos = new Vector3 (pos.x, pos.y + 0.35f, pos.z);

		// The tip rises 0.35 world units over 0.6 s at constant speed, then the callback runs on
		// this panel's GameObject.
		iTween.MoveTo (coinSp, iTween.Hash ("position", targetPos, "islocal",
		false, "time", 0.6f, "easeType", iTween.EaseType.linear, "loopType",
		"none", "oncomplete", "coinsAddTipMoveToTargetCallback", "oncompleteparams", coinSp,
		"oncompletetarget", this.gameObject));
	}

	private void coinsAddTipMoveToTargetCallback(GameObject sender)
	{
		GameObject coinSp = transform.Find ("coinAddTipSp").gameObject;
		Vector3 pos = coinSp.transform.position;
		// Moving the tip back down by the same 0.35 before hiding it means the next tip starts
		// from its original position.
		coinSp.transform.position = new Vector3 (pos.x, pos.y - 0.35f, pos.z);
		coinSp.SetActive (false);
	}
}
