/*
 * Drives the in-game goal and counter panel. It chooses the move budget, lays out goal icons with
 * their remaining counts, and restyles the panel for fairy, timed-score, drop-collect and
 * collect-count play. Awake publishes the single instance and OnDestroy clears it. Start reads
 * level data from CRMgrGame, so that manager must be ready first. During play, CountUpdate spends
 * a move and, in DropCollect, closes sampling segments through SampleScoreProcess. The Set methods
 * redraw texts from totleCount, needNum and getTaskElementNum, and Update eases the top progress
 * bar and steps queued UI movers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CRMrgGameTask : MonoBehaviour {

    private static CRMrgGameTask instance;
    private BrLevelData brData;
    public Image bgImage;
    public GameObject starBg;
    public GameObject countText;
    public GameObject ScaleText;
    public GameObject[] taskTexts;
    public Image taskbg;
    public Image propBg;
    public GameObject guidePropBg;
    public Image[] taskImages;
    public Image[] taskFinishs;
    public Transform flyTrans;
    public Text levelText;
    public GameObject crownGO;
    [HideInInspector]
    public UnityEngine.Component petComp;
    public Transform fairyBg;
    [HideInInspector]
    public int collectNum;
    public Image collectImageL;
    public Image collectImageS;
    public Text collectTextL;
    public Text collectTextS;
    public GameObject[] PropObj;
    public GameObject[] guidePropObj;
    public GameObject tapSkipGO;
    [HideInInspector]
    public int totleCount;
    [HideInInspector]
    public int moveCount;
    [HideInInspector]
    public bool isTimeCounter;
    public GameObject scoreTextObj;
    [HideInInspector]
    public CRScoreProcess scoreProcess;
    /// <summary>
    /// Update adds to this while movers are queued and never resets it. After the first 0.07
    /// seconds have passed, movers are therefore stepped on every frame.
    /// </summary>
    [HideInInspector]
    private float timeCount;
    public GameObject testBg;
    private Text countTextScript;
    [HideInInspector]
    public int sampleID;
    [HideInInspector]
    public float sampleTimer;
    [HideInInspector]
    public int sampleStep;
    /// <summary>
    /// initSeconds seeds curTotalNum for TimeScore and is the total that the four sampleList
    /// segments are split from in Start.
    /// </summary>
    public const int initSeconds = 60;
    public const int initMoves = 20;
    public const int initSegs = 4;
    public const int segTime = 2;
    public const int segMove = 1;
    /// <summary>
    /// Half the travel of the remaining-moves label in SetSlideCount, which places it between -245
    /// and +245 according to the bottom bar's fill.
    /// </summary>
    public const float halfWidth = 245f;
    public Image classicTop;
    public Image classicBottom;
    public Image topProgress;
    /// <summary>
    /// Target value for topProgress. Update moves the visible fill toward it gradually instead of
    /// setting it directly.
    /// </summary>
    [HideInInspector]
    public float topFillAmount;
    public Image bottomProgress;
    public Text topProgressText;
    public GameObject planeIcon;
    public Text remainNumText;
    public Text gotNumText;
    public Text scoreFactorText;
    [HideInInspector]
    public int curTotalNum;
    [HideInInspector]
    public float curRemainNum;
    [HideInInspector]
    public int curGotNum;
    [HideInInspector]
    public int curFillNum;
    [HideInInspector]
    public int boardElemNum;
    [HideInInspector]
    public float gotCtrlTimer;
    [HideInInspector]
    public int gotCtrlStep;
    [HideInInspector]
    public int gotCtrlNum;
    [HideInInspector]
    public int classicMoves;
    [HideInInspector]
    public bool canUpdateProgress;
    [HideInInspector]
    public GameObject lineEffectGO;
    [HideInInspector]
    public int progressGotNum;
    [HideInInspector]
    public int progressIndex;

    private static SpineEventDelegate spineEventDelegate;

    private bool canScaleAnim = true;

    [HideInInspector]
    public CRTimeAndCollectShakeCtrl[] collectShakeCtrl = new CRTimeAndCollectShakeCtrl[4];
    [HideInInspector]
    public bool[] collectActive = new bool[2];
    /// <summary>
    /// Per-slot counts read by SetTaskText and IsTaskCompleteDelay.
    /// </summary>
    [HideInInspector]
    public int[] getTaskElementNum = new int[4];
    /// <summary>
    /// Per-slot counts read by IsTaskComplete, IsLastCollect and the DropCollect sampling in
    /// SampleScoreProcess.
    /// </summary>
    [HideInInspector]
    public int[] getTaskElementNumFlag = new int[4];
    /// <summary>
    /// Required amounts for the tasks whose id is above zero, built by GetTaskNeedNums in slot
    /// order with no gaps.
    /// </summary>
    [HideInInspector]
    public List<int> needNum = new List<int>();
    [HideInInspector]
    public List<CRUiGameObjectMoveCtrl> uiObjMoveList = new List<CRUiGameObjectMoveCtrl>();
    /// <summary>
    /// Gain for each closed sampling segment, appended by SampleScoreProcess.
    /// </summary>
    [HideInInspector]
    public List<int> scoreList = new List<int>();
    /// <summary>
    /// Segment lengths built in Start. For DropCollect they are move counts that CountUpdate checks
    /// against sampleStep.
    /// </summary>
    [HideInInspector]
    public List<int> sampleList = new List<int>();
    [HideInInspector]
    public List<uint> antiCheatList = new List<uint>();
    [HideInInspector]
    public int scoreFactor = 1;
    [HideInInspector]
    public bool canClassic = true;
    [HideInInspector]
    public bool canClassicReborn = true;

    public static CRMrgGameTask Instance
    {
        get
        {
            return instance;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Set in Awake so other components can reach Instance from their own Start. The integer
        // overload of Random.Range excludes its upper bound, so the background suffix is 1 or 2.
        instance = this;
        bgImage.sprite = DG.ABMgr.Load("Sprites/bg" + UnityEngine.Random.Range(1, 3), typeof(Sprite)) as Sprite;
    }

    void OnDestroy() {
        // Clearing the static reference stops Instance from pointing at this panel once it is
        // destroyed.
        instance = null;
    }

    // Use this for initialization
    void Start () {
        brData = CRMgrGame.Instance.brLevelData;
        // needNum has to be filled before SetTaskCount and SetTaskImage below, which size the goal
        // slots by it.
        needNum = GetTaskNeedNums();

        isTimeCounter = false;
        // passLevelCoin stays 0, so the budget is exactly needStep1 or needStep.
        int passLevelCoin = 0;
        int level = BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId();
        // needStep1 applies when the reduce-step flag is on, or when IsIAPNoAD holds and the level
        // is more than one past FirstPayMaxLevel. With FirstPayMaxLevel 10, level 12 qualifies and
        // level 11 does not.
        if (GData.gReduceStep)
        {
            this.totleCount = this.brData.needStep1 + passLevelCoin;
        }
        else if(DDJni.IsIAPNoAD() && level > SaStaRecord.FirstPayMaxLevel+1)
        {
            this.totleCount = this.brData.needStep1 + passLevelCoin;
        }
        else
        {
            this.totleCount = this.brData.needStep + passLevelCoin;
        }

        //获取任务达成时的动画脚本
        for (int i = 0; i < 4; i++)
        {
            collectShakeCtrl[i] = taskImages[i].gameObject.GetComponent<CRTimeAndCollectShakeCtrl>();
        }

        // The Text is cached here because SetSlideCount, called next, writes through it.
        countTextScript = countText.GetComponent<Text>();
        //ScaleText step增加/减少时的动画效果
        SetSlideCount();
        //需求图标上数值 
        SetTaskCount();

        levelText.text = "LV."+ level;
        bool hasCrown = BridgeMgr.Instance.UIBridgeImp.HasCrown(level);
        crownGO.SetActive(hasCrown);
        // The frame image is enabled only when the crown is hidden, so exactly one of the two
        // shows.
        crownGO.transform.parent.GetComponent<Image>().enabled = !hasCrown;

        // The sprite suffix follows the crown flag: 6 with a crown and 5 without. propBg below
        // does the same with 2 and 1.
        string taskBgPath = "InnerGameUI/ui_youxizhong_neirongban_" + (hasCrown ? 6 : 5);
        taskbg.sprite = DG.ABMgr.Load(taskBgPath, typeof(Sprite)) as Sprite;
        taskbg.SetNativeSize();

        this.taskbg.transform.localScale = Vector3.one * CRMgrGame.Instance.taskScale;
        this.propBg.transform.localScale = Vector3.one * CRMgrGame.Instance.taskScale;
        this.guidePropBg.transform.localScale = Vector3.one * CRMgrGame.Instance.taskScale;

        string propBgPath = "InnerGameUI/ui_youxizhong_diban_" + (hasCrown ? 2 : 1);
        propBg.sprite = DG.ABMgr.Load(propBgPath, typeof(Sprite)) as Sprite;
        scoreProcess = taskbg.gameObject.GetComponent<CRScoreProcess>();
        // InitScoreProcess runs after taskbg's sprite and scale are set, but before the mode
        // branches below, some of which replace that sprite again.
        scoreProcess.InitScoreProcess();

        SetTaskImage();

        FairyPropType fairyPropType = CRMgrGame.Instance.lData.fairyPropType;
        BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        // Without a banner, the classic top and bottom bars are shifted by deltaTop and
        // deltaBottom. With a banner they keep their authored heights.
        bool isShowShowBanner = CRMgrGame.Instance.ShouldShowBanner();
        RectTransform touTrans = classicTop.GetComponent<RectTransform>();
        RectTransform touBot = classicBottom.GetComponent<RectTransform>();
        float deltaTop = -30f;
        float deltaBottom = -80f;

        // A fairy level takes precedence over the play model, and at most one of these branches
        // runs.
        if (fairyPropType != FairyPropType.None)
        {
            taskbg.sprite = DG.ABMgr.Load("InnerGameUI/ui_fairy_bar", typeof(Sprite)) as Sprite;
            taskbg.SetNativeSize();

            taskbg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120f, 0f);

            taskTexts[0].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-90f, 45f);
            // The second goal is moved only when taskId2 is set.
            if (CRMgrGame.Instance.brLevelData.taskId2 > 0) {
                taskTexts[1].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, 45f);
            }
            
            countText.GetComponent<RectTransform>().anchoredPosition = new Vector2(90f, 0f);
            ScaleText.GetComponent<RectTransform>().anchoredPosition = new Vector2(90f, 0f);
            countText.GetComponent<Text>().fontSize = 32;
            ScaleText.GetComponent<Text>().fontSize = 32;

            // Scaling to zero hides these parts while keeping their objects active.
            levelText.transform.parent.localScale = Vector3.zero;
            crownGO.transform.parent.localScale = Vector3.zero;

            this.starBg.GetComponent<Image>().enabled = false;
            starBg.transform.Find("progress").localScale = Vector3.zero;
            starBg.transform.Find("star1").localScale = Vector3.zero;
            starBg.transform.Find("star2").localScale = Vector3.zero;
            starBg.transform.Find("star3").localScale = Vector3.zero;

            fairyBg.gameObject.SetActive(true);

            //创建精灵
            UnityEngine.Object prefabFairyModel = DG.ABMgr.Load("Prefabs/gui/fairy", typeof(GameObject));
            GameObject objFairyModel = (GameObject)Instantiate(prefabFairyModel, fairyBg);
            objFairyModel.transform.localPosition = new Vector3(0f, -260f, 0f);
            objFairyModel.transform.localScale = Vector3.one * CRMgrGame.Instance.mapScale * 0.6f;
            // The spine component is fetched by its type name, and the fairy release event is
            // attached to it through the spine bridge.
            CRMgrGame.Instance.fairyComp = objFairyModel.GetComponent("SkeletonGraphic");
            BridgeMgr.Instance.SpineBridgeImp.SG_AddEvent(CRMgrGame.Instance.fairyComp, GUtils.FairyReleaseEvent);

            //创建球
            UnityEngine.Object prefabBall = DG.ABMgr.Load("ActionPrefab/Qiu", typeof(GameObject));   //响亮能量球
            CRMgrGame.Instance.fairyBallGO = (GameObject)Instantiate(prefabBall, fairyBg);
            CRMgrGame.Instance.fairyBallGO.transform.localPosition = new Vector3(-120f, -230f, 0f);
            CRMgrGame.Instance.fairyBallGO.transform.localScale = Vector3.one * CRMgrGame.Instance.mapScale * 100f;

            GUtils.FairyBallProcess();
        }
        else if (bpm == BrPlayModel.TimeScore) {
            taskbg.sprite = DG.ABMgr.Load("InnerGameUI/TimeMode/ui_goal", typeof(Sprite)) as Sprite;
            taskbg.SetNativeSize();
            taskbg.transform.localScale = Vector3.one * 0.8f;
            starBg.transform.localScale = Vector3.zero;
            levelText.transform.parent.localScale = Vector3.zero;
            crownGO.transform.parent.localScale = Vector3.zero;
            countText.transform.localScale = Vector3.zero;
            ScaleText.GetComponent<RectTransform>().anchoredPosition = new Vector2(1000f, 1000f);
            for (int i = 0; i < taskTexts.Length; i++)
            {
                taskTexts[i].transform.parent.localScale = Vector3.zero;
            }
            classicTop.gameObject.SetActive(true);
            touTrans.anchoredPosition = new Vector2(0f, touTrans.anchoredPosition.y + (isShowShowBanner ? 0f : deltaTop));
            classicBottom.gameObject.SetActive(true);
            touBot.anchoredPosition = new Vector2(0f, touBot.anchoredPosition.y + (isShowShowBanner ? 0f : deltaBottom));
            topProgress.transform.parent.gameObject.SetActive(false);
            scoreTextObj.SetActive(true);
            //调整计分UI对象上的位置和动画效果
            scoreTextObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-70f, 5f, 0f);
            scoreFactorText.gameObject.SetActive(true);
            scoreFactorText.GetComponent<RectTransform>().anchoredPosition = new Vector3(135f, 5f, 0f);
            // In this mode the gained amount is shown as a time string rather than a plain number.
            gotNumText.text = "+" + GUtils.GetTimeString(this.curGotNum);

            this.curTotalNum = initSeconds;
            this.curRemainNum = 60f;
            remainNumText.text = GUtils.GetTimeString(this.curRemainNum);

            int curNum = initSeconds;
            // Each segment is at least 10, and the upper bound leaves 10 for each later segment.
            // For example, 60 may split as 25, then 12 (range 10 to 15), then 11 (range 10 to 13),
            // and the last segment takes the remaining 12.
            for (int i = 0; i < 4; i++)
            {
                int v = UnityEngine.Random.Range(10, curNum - (3 - i) * 10 + 1);
                if (i == 3)
                {
                    v = curNum;
                }
                sampleList.Add(v);
                curNum -= v;
            }
        }

        else if (bpm == BrPlayModel.DropCollect)
        {
            taskbg.sprite = DG.ABMgr.Load("InnerGameUI/TimeMode/ui_goal", typeof(Sprite)) as Sprite;
            taskbg.SetNativeSize();
            taskbg.transform.localScale = Vector3.one * 0.8f;
            starBg.transform.localScale = Vector3.zero;
            levelText.transform.parent.localScale = Vector3.zero;
            crownGO.transform.parent.localScale = Vector3.zero;
            countText.transform.localScale = Vector3.zero;
            ScaleText.GetComponent<RectTransform>().anchoredPosition = new Vector2(1000f, 1000f);
            taskTexts[0].transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30f, 35f);
            taskTexts[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(30f, -12f);
            taskTexts[0].GetComponent<Text>().fontSize = 22;
            taskTexts[0].GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
            taskImages[0].transform.localScale = Vector3.one * 0.9f;
            for (int i = 1; i < taskTexts.Length; i++)
            {
                taskTexts[i].transform.parent.localScale = Vector3.zero;
            }
            classicTop.gameObject.SetActive(true);
            classicTop.GetComponent<Image>().sprite = DG.ABMgr.Load("InnerGameUI/TimeMode/ui_moves", typeof(Sprite)) as Sprite;
            classicTop.SetNativeSize();
            touTrans.anchoredPosition = new Vector2(-165f, touTrans.anchoredPosition.y + (isShowShowBanner ? 0f : deltaTop));
            classicBottom.gameObject.SetActive(true);
            touBot.anchoredPosition = new Vector2(0f, touBot.anchoredPosition.y + (isShowShowBanner ? 0f : deltaBottom));
            scoreFactorText.gameObject.SetActive(true);
            scoreFactorText.GetComponent<RectTransform>().anchoredPosition = new Vector3(135f, 5f, 0f);
            gotNumText.text = "+" + curGotNum;

            int progressNeedNum = CRMgrGame.Instance.lData.progressNeedNum[progressIndex];
            topProgressText.text = "0/" + progressNeedNum;

            // DropCollect uses a fixed budget of 20 whatever the level data says. This replaces
            // the value chosen above, so SetSlideCount is called again.
            this.curTotalNum = 20;
            this.totleCount = 20;
            SetSlideCount();

            int curNum = 20;
            // A roll of 1 to 9 is clamped so that every later segment keeps at least one move and
            // at most nine each. From 20 with first picks 5 and 7, the third roll is capped at 8 -
            // 1 = 7, leaving 1 for the last segment.
            for (int i = 0; i < 4; i++)
            {
                int minValue = curNum - (3 - i) * 9;
                int maxValue = curNum - (3 - i);
                int v = Mathf.Clamp(UnityEngine.Random.Range(1, 10), minValue, maxValue);
                if (i == 3)
                {
                    v = curNum;
                }
                sampleList.Add(v);
                curNum -= v;
            }
        }
        else if (bpm == BrPlayModel.CollectsBomb || bpm==BrPlayModel.CollectsCandyYellow)
        {
            crownGO.transform.parent.localScale = Vector3.zero;
            collectImageL.gameObject.SetActive(true);
            collectTextL.gameObject.SetActive(true);
            if (bpm == BrPlayModel.CollectsBomb)
            {
                collectImageL.sprite = DG.ABMgr.Load("InnerGameUI/ui_yuansuzhadan_zhadanheji", typeof(Sprite)) as Sprite;
            }
            else if (bpm == BrPlayModel.CollectsCandyYellow)
            {
                collectImageL.sprite = DG.ABMgr.Load("InnerGameUI/ui_yuansuzhadan_douzi", typeof(Sprite)) as Sprite;
            }
            collectImageL.SetNativeSize();
        }
    }

    /// <summary>
    /// Increments the counter and pops the large icon: to 0.8 over 0.1 s, to 0.6 over the next 0.2
    /// s, then to 0.7 from 0.3 s to 0.4 s. While a pop is running, canScaleAnim blocks new tweens,
    /// but the number still updates on every collect.
    /// </summary>
    public void AddCollectNum()
    {
        this.collectNum++;
        this.collectTextL.text = this.collectNum.ToString();
        if (canScaleAnim)
        {
            canScaleAnim = false;
            iTween.ScaleTo(collectImageL.gameObject, iTween.Hash("scale", Vector3.one * 0.8f, "time", 0.1f, "easeType", "linear", "loopType", "none"));
            iTween.ScaleTo(collectImageL.gameObject, iTween.Hash("scale", Vector3.one * 0.6f, "time", 0.2f, "easeType", "linear", "loopType", "none", "delay", 0.1f));
            // iTween calls ResetCanScaleAnim by name on this gameObject when the last tween ends.
            // Renaming that method would leave canScaleAnim false, and the icon would never pop
            // again.
            iTween.ScaleTo(collectImageL.gameObject, iTween.Hash("scale", Vector3.one * 0.7f, "time", 0.1f, "easeType", "linear", "loopType", "none", "delay", 0.3f, "oncomplete", "ResetCanScaleAnim", "oncompletetarget", this.gameObject));
        }
    }

    private void ResetCanScaleAnim()
    {
        canScaleAnim = true;
    }

    /// <summary>
    /// Slots with an id of zero or below are skipped without leaving a gap. With only taskId1 and
    /// taskId3 set, the list is [taskNeedNum1, taskNeedNum3], so its index does not always equal
    /// the slot number.
    /// </summary>
    public static List<int> GetTaskNeedNums() {
        BrLevelData brData = CRMgrGame.Instance.brLevelData;
        List<int> needList = new List<int>();
        if (brData.taskId1 > 0)
        {
            needList.Add(brData.taskNeedNum1);
        }
        if (brData.taskId2 > 0)
        {
            needList.Add(brData.taskNeedNum2);
        }
        if (brData.taskId3 > 0)
        {
            needList.Add(brData.taskNeedNum3);
        }
        if (brData.taskId4 > 0)
        {
            needList.Add(brData.taskNeedNum4);
        }
        return needList;
    }

    private void SetTaskImage() {
        Vector2 offPos = new Vector2(1000f, 1000f);
        for (int i = 0; i < 4; i++)
        {
            RectTransform rt = taskTexts[i].transform.parent.GetComponent<RectTransform>();
            if (i >= needNum.Count)
            {
                // Slots beyond the number of tasks are parked at (1000, 1000), outside the visible
                // panel.
                rt.anchoredPosition = offPos;
            }
            else
            {
                float startX = 55f;
                float dX = 80f;
                // Centres the used slots on x = 55 with 80 between them. With two tasks, i = 0
                // gives 55 + (1 - 2) * 40 = 15 and i = 1 gives 95; a single task sits at 55.
                float x = startX + (i * 2 + 1 - needNum.Count) * 0.5f * dX;
                rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
            }
            this.taskFinishs[i].gameObject.SetActive(false);
        }


        int[] taskIdList = new int[4] { brData.taskId1, brData.taskId2, brData.taskId3, brData.taskId4 };
        // Icons are chosen by each slot's own id, separately from the compacted needNum list.
        for (int i = 0; i < 4; i++)
        {
            if (taskIdList[i] > 0)
            {
                taskImages[i].sprite = BridgeMgr.Instance.UIBridgeImp.GetCollectSpr(taskIdList[i]);
                taskImages[i].SetNativeSize();
            }
        }
    }

    // Update is called once per frame
    void Update () {
		if(this.uiObjMoveList.Count>0)
        {
            timeCount += Time.deltaTime;
            if(timeCount>0.07f)
            {
                // Walking the list from the end keeps the loop valid if an entry is removed from
                // the list during its own step.
                for (int i = uiObjMoveList.Count - 1; i >= 0; i--)
                {
                    this.uiObjMoveList[i].MoveUiGameObjProcess();
                }
            }
        }


        BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        if (bpm == BrPlayModel.DropCollect)
        {
            // Moves the fill toward topFillAmount at 1 per second and snaps to it once within one
            // frame's step, so it never overshoots. Going from 0 to 0.5 takes about half a second.
            float speed = 1f;
            float delta = speed * Time.deltaTime;
            if(Mathf.Abs(this.topProgress.fillAmount- this.topFillAmount)<=delta)
            {
                this.topProgress.fillAmount = this.topFillAmount;
            }
            else if(this.topProgress.fillAmount< this.topFillAmount)
            {
                this.topProgress.fillAmount += delta;
            }
            else if (this.topProgress.fillAmount > this.topFillAmount)
            {
                this.topProgress.fillAmount -= delta;
            }
        }
    }

    public void SetSlideCount() {
        // At five moves or fewer the count turns red. This method never sets the colour back.
        if (this.totleCount <= 5)
        {
            this.countTextScript.color = Color.red;
        }
        this.countTextScript.text = this.totleCount.ToString();

        BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        if (bpm == BrPlayModel.DropCollect)
        {
            remainNumText.text = this.totleCount.ToString();
            // The fill is measured against 20, the DropCollect budget set in Start.
            this.bottomProgress.fillAmount = this.totleCount / 20f;
            // Maps a fill of 0 to 1 onto -245 to +245. For example, 10 moves left gives a fill of
            // 0.5 and position 0, and 20 moves left gives 245.
            float fixPos = (this.bottomProgress.fillAmount * 2f - 1f) * halfWidth;
            remainNumText.transform.parent.localPosition = new Vector3(fixPos, 0, 0);
        }
    }

    public void SetScaleText() {
        // CountUpdate calls this after decrementing, so adding 1 hands the effect the count from
        // before the move.
        ScaleText.GetComponent<CRCounterEffect>().SetCounterEffect(this.totleCount + 1);
    }

    /// <summary>
    /// Unused slots move their text off the panel, then each used slot is refreshed through
    /// SetTaskText.
    /// </summary>
    public void SetTaskCount() {
        Vector2 offPos = new Vector2(1000f, 1000f);
        for (int i = 0; i < 4; i++)
        {
            if (needNum.Count <= i)
            {
                taskTexts[i].GetComponent<RectTransform>().anchoredPosition = offPos;
            }
        }
        for (int i = 0; i < needNum.Count; i++)
        {
            SetTaskText(i);
        }
    }

    public void SetTaskText(int index) {
        BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        int remainNum = 0;
        // DropCollect shows the amount collected. Other modes show how many are still needed: need
        // 12 with 5 collected shows 7, and the value goes negative once the need is exceeded.
        if (bpm == BrPlayModel.DropCollect)
        {
            remainNum = this.getTaskElementNum[index];
        }
        else
        {
            remainNum = needNum[index] - this.getTaskElementNum[index];
        }

        taskTexts[index].GetComponent<Text>().text = remainNum.ToString();
    }

    //检查任务是否达成
    public bool IsTaskComplete() {
        // In classic mode this always returns false. Otherwise every task must meet its need, and
        // a level with no tasks returns true.
        if (GUtils.IsClassicMode()) {
            return false;
        }
        for (int i = 0; i < this.needNum.Count; i++)
        {
            if (this.getTaskElementNumFlag[i] < this.needNum[i])
            {
                return false;
            }
        }
        
        return true;
    }

    //检查任务是否延时达成（只允许最后一步触发]
    public bool IsTaskCompleteDelay()
    {
        // The same test as IsTaskComplete, but on getTaskElementNum and without the classic-mode
        // exception.
        for (int i = 0; i < this.needNum.Count; i++)
        {
            if (this.getTaskElementNum[i] < this.needNum[i])
            {
                return false;
            }
        }

        return true;
    }

    //检查任务是否还剩下最后一步即将达成（）
    public bool IsLastCollect()
    {
        // Sums all four flag entries even when fewer tasks exist. With needs 10 and 5 the total is
        // 15, so exactly 14 collected returns true; collecting past a need makes the equality
        // fail.
        int totalNeed = 0;
        int totalGot = 0;
        for (int i = 0; i < this.needNum.Count; i++)
        {
            totalNeed += this.needNum[i];
        }
        for (int i = 0; i < this.getTaskElementNumFlag.Length; i++)
        {
            totalGot += this.getTaskElementNumFlag[i];
        }
        return totalGot == totalNeed - 1;
    }

    public void CountUpdate() {
        // A zero budget returns at once, so this never drives totleCount below zero. Once the task
        // is complete, no further moves are counted.
        if (this.totleCount == 0)
        {
            return;
        }
        if (!IsTaskComplete())//未完成任务
        {
            this.totleCount--;
            this.moveCount++;
            SetSlideCount();
            SetScaleText();
            // isValidMove is raised only for moves that were actually counted.
            CRMgrGame.Instance.isValidMove = true;

            BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
            if (bpm == BrPlayModel.DropCollect)
            {
                // sampleStep counts moves inside the current segment, and reaching
                // sampleList[sampleID] closes it. Segments 5, 6, 4 and 5 close after moves 5, 11,
                // 15 and 20, and no more close once sampleID reaches the list length.
                this.sampleStep++;
                if (this.sampleID < this.sampleList.Count && this.sampleStep >= this.sampleList[this.sampleID])
                {
                    this.sampleStep = 0;
                    this.sampleID++;
                    this.SampleScoreProcess();
                }

                //获取元素的表现计算
                this.gotCtrlStep++;
                // gotCtrlNum is cleared on every tenth counted move.
                if (this.gotCtrlStep >= 10)
                {
                    gotCtrlStep = 0;
                    this.gotCtrlNum = 0;
                }
            }
        }
    }

    /// <summary>
    /// Appends the gain since the last sample by subtracting all earlier entries from the current
    /// total: scores 100 and then 250 give [100, 150]. TimeScore samples gameScore, while
    /// DropCollect samples the first slot's flag count.
    /// </summary>
    public void SampleScoreProcess() {
        BrPlayModel bpm = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        if (bpm== BrPlayModel.TimeScore)
        {
            int diffScore = CRMgrGame.Instance.gameScore;
            for (int i = 0; i < this.scoreList.Count; i++)
            {
                diffScore = diffScore - this.scoreList[i];
            }
            this.scoreList.Add(diffScore);
        }
        else if (bpm == BrPlayModel.DropCollect)
        {
            int num = this.getTaskElementNumFlag[0];
            for (int i = 0; i < this.scoreList.Count; i++)
            {
                num = num - this.scoreList[i];
            }
            this.scoreList.Add(num);
        }
    }


    /// <summary>
    /// 去除UI对象移动控制脚本
    /// </summary>
    /// <param name="ctrlScript"></param>
    public void RemoveUiObjFromList(CRUiGameObjectMoveCtrl ctrlScript)
    {
        // Entries are compared by reference, so only the exact controller passed in is dropped,
        // and Update stops stepping it.
        for (int i = 0; i < this.uiObjMoveList.Count; i++)
        {
            if (uiObjMoveList[i] == ctrlScript)
            {
                uiObjMoveList.RemoveAt(i);
            }
        }
    }
}
