using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void DelayFunc();
public delegate void OnDoTransfer();
#endif

/// <summary>
/// Drives one level: owns the board grid, the vanish and transfer queues, touch and booster input,
/// tutorials, the two classic play models and the end-of-level flow. It is a scene singleton
/// reached through Instance.
/// </summary>
public class CRMgrGame : MonoBehaviour, LoadingTransitionDelegate
{
    // Log.
    private bool logTransfer = false;
    private bool logResult = false;

    // Setting signal.
    private bool isEditor = false;
    private bool isFinal = false;

    // Element parent.
    private GameObject levelGO;
    [HideInInspector]
    public GameObject elementLayer;

    // River parent.
    [HideInInspector]
    public Transform riverLayer;

    // DrinkOut parent.
    [HideInInspector]
    public Transform drinkOutLayer;

    // Doorlayer.
    [HideInInspector]
    public Transform doorLayer;
    [HideInInspector]
    public bool haveWall = false;
    // Judge.
    private GIElement lockElem = null;
    /// <summary>
    /// Used with lockElem and lockPos by CanVanishInTransfer to spot an element that stays
    /// logic-locked in the same place for three seconds.
    /// </summary>
    private float lockTimer = 0f;
    private Vector3 lockPos = Vector3.one;
    /// <summary>
    /// Seeded with the grid sizes, so the Mathf.Min calls in Awake can only lower them to the real
    /// occupied bounds.
    /// </summary>
    private int minRow = 10;
    private int minCol = 9;
    /// <summary>
    /// The bonus dialog is offered only once. Later passes go straight to ClassicBonusProcess.
    /// </summary>
    private bool judgeClassicBonus = true;

    // Instance for this component.
    private static CRMgrGame instance = null;

    // Operation element located.
    [HideInInspector]
    public List<GIVanish> vanishes = new List<GIVanish>();
    [HideInInspector]
    public List<GITransfer> transers = new List<GITransfer>();
    /// <summary>
    /// Board grid of 10 rows by 9 columns, row 0 at the top. A null seat means that cell is not
    /// part of the board.
    /// </summary>
    [HideInInspector]
    public Transform[][] seats = new Transform[10][];
    /// <summary>
    /// Per-cell stack kept sorted by descending priority through AddGElement, so index 0 is the
    /// element the player sees and touches. The list is null where the seat is null.
    /// </summary>
    [HideInInspector]
    public List<GIElement>[][] elements = new List<GIElement>[10][];
    [HideInInspector]
    public List<CRGTrGrassCutter> cutters = new List<CRGTrGrassCutter>();
    [HideInInspector]
    public List<CRGButterfly> butterflyList = new List<CRGButterfly>();
    [HideInInspector]
    public List<CRGFlower> flowerList = new List<CRGFlower>();
    [HideInInspector]
    public List<CRGMeadowBox> meadowBoxList = new List<CRGMeadowBox>();
    [HideInInspector]
    public List<CRGFistGlove> fistGloveList = new List<CRGFistGlove>();
    [HideInInspector]
    public List<CRGBubbleBox> bubbleBoxList = new List<CRGBubbleBox>();
    [HideInInspector]
    public List<CRGDrinkBottle> insectList = new List<CRGDrinkBottle>();
    /// <summary>
    /// Allows drink bottles to move up only once per settle cycle. DoTransfer clears it and
    /// WaitUser sets it again.
    /// </summary>
    private bool canInsectMove = true;
    [HideInInspector]
    public List<CRGBag> bagList = new List<CRGBag>();
    [HideInInspector]
    public List<CRGDwarf> dwarfList = new List<CRGDwarf>();

    // Door translate process.
    [HideInInspector]
    // Door transers.
    public List<GITransfer> doorTransers = new List<GITransfer>();

    // Property for this component.
    [HideInInspector]
    public bool needToAnalysis = true;
    [HideInInspector]
    public bool bPaused = true;

    // level final desgin
    private int levelID = 0;
    /// <summary>
    /// Inclusive bounds of the seats read from frameLayer. IsTouchInArea uses them to limit touches
    /// to the board.
    /// </summary>
    private int maxRow = 0;
    private int maxCol = 0;
    public GameObject uiContentGO = null;
    public GameObject bannerGO = null;
    public GameObject safeBarGO = null;
    [HideInInspector]
    public bool bannerPreShow = false;

    [HideInInspector]
    public BrLevelData brLevelData = default;
    [HideInInspector]
    public CRLevelData lData = null;
    [HideInInspector]
    public BrGameState brGameState = 0;
    /// <summary>
    /// Spawn weights per colour (seven entries), read by GetDynamicElemID.
    /// </summary>
    [HideInInspector]
    public int[] targetRatio = null;
    public AudioClip[] gameSound;
    public AudioClip backClip;
    public AudioClip uiClip;
    public AudioClip[] classicClips;
    private int classicClipID = 0;
    
    public GameObject prefabStopAndSettingsPanel;
    public GameObject prefabGuideSpinePanel;
    public GameObject prefabTrasitionPanel;
    public GameObject prefabTimeModeBonus;
    public GameObject prefabTimeModeScore;
    public GameObject prefabScoreFactor;

    // Touch process.
    private Vector3 touchBeganPos = Vector3.zero;
    [HideInInspector]
    public bool showTimeModeBonusEnd = false;

    // Reset skill.
    [HideInInspector]
    public Vector3[,] basePostion;
    public GameObject spadeCover;
    public GameObject resetBg = null;
    public Transform maskLayer;
    [HideInInspector]
    public bool resetMap = false;
    [HideInInspector]
    public int fillBombIndex = 0;
    [HideInInspector]
    public int fillBFIndex = 0;
    [HideInInspector]
    public int fillDropIndex = 0;
    [HideInInspector]
    public int totalAppleNum = 0;
    [HideInInspector]
    public int curAppleNum = 0;
    [HideInInspector]
    public int totalPearNum = 0;
    [HideInInspector]
    public int curPearNum = 0;

    // Animation.
    private List<GIAnimate> animates = new List<GIAnimate>();
    [HideInInspector]
    public bool isResetButterflyRise = false;
    [HideInInspector]
    public int step = 0;
    [HideInInspector]
    public bool isElementVanished = false;
    [HideInInspector]
    public bool inDoorTransNeedTransAgain = false;
    [HideInInspector]
    public bool startRiver = false;
    [HideInInspector]
    public bool isHoneyDis = false;
    [HideInInspector]
    public int getbFlyNum = 0;// number of ddl to be got.
    [HideInInspector]
    public bool isGamePause = false;
    [HideInInspector]
    public bool bInteractive = false;

    private float touchTime = 0f;
    [HideInInspector]
    public bool isMoved = false;
    private bool isBeginTouch = false;

    // animateCount
    private int animateCount = 0;

    // Element override or exchange.
    [HideInInspector]
    public GIFill fillRule;
    [HideInInspector]
    public GIElement exchangeTouch = null;
    [HideInInspector]
    public GIElement exchangeTo = null;
    [HideInInspector]
    public GSeatPass exchangeDir = GSeatPass.None;
    [HideInInspector]
    public bool isVanished = false;

    // Remind elem.
    [HideInInspector]
    public List<List<GIElement>> eRemindList = new List<List<GIElement>>();
    [HideInInspector]
    public List<GIElement> remindList = new List<GIElement>();
    private GIElement remindElem = null;
    public RectTransform CanvasRect;
    [HideInInspector]
    public GSeatPass remindDir = GSeatPass.None;
    [HideInInspector]
    public bool isFiveInLine = false;
    [HideInInspector]
    public float remindTime = 0f;

    //  Use spade process.
    [HideInInspector]
    public bool isUseSpade = false;
    [HideInInspector]
    public BombType propBombType = 0;
    private bool addSpadeSpine = false;
    private bool addMagicSpine = false;
    private List<Renderer> propRenderers = new List<Renderer>();

    // Level draw result. draw diamonds and game step can become bombs.
    [HideInInspector]
    public bool isLevelResult = false;
    [HideInInspector]
    public bool completeResult = false;
    [HideInInspector]
    public int resultStep = 0;
    [HideInInspector]
    public bool bombing = false;
    [HideInInspector]
    public List<GIElement> bombList = new List<GIElement>();
    [HideInInspector]
    public List<CRGBombs> newBombList = new List<CRGBombs>();
    [HideInInspector]
    public int starNum = 0;
    [HideInInspector]
    public bool isCounterOver = false;
    /// <summary>
    /// Shared pacing timer for the result phases. It must be cleared when switching phases, or the
    /// next phase fires early.
    /// </summary>
    private float bombDuration = 0;

    // Level End transfer transparent animation when LevelUp.
    [HideInInspector]
    public Vector3 levelPos = Vector3.zero; // level's original pos.
    private bool shouldShowWin = true;

    // Break transfer process.
    [HideInInspector]
    public bool elemBreakTrans = false;
    [HideInInspector]
    public bool bombBreakTrans = false;
    [HideInInspector]
    public bool magicBreakTrans = false;
    [HideInInspector]
    public bool flowerBreakTrans = false;
    /// <summary>
    /// Counts running booster or chain effects. DoTransfer and the bombing phase stay idle while it
    /// is above zero, so every increment needs a matching SubBreakTransNum or decrement.
    /// </summary>
    [HideInInspector]
    public int breakTransNum = 0; //break trans num.

    [HideInInspector]
    public bool isUsingProp = false;

    // status tag int
    // -3: level cutscene
    // -2: in game, but in guide prop state.
    // -1: begin Level tutorial.
    // 0: prepare state, props are set.
    // 1: In game.
    // 2: level won.
    // 3: level result process.
    // 4: game end
    // 5: disappear at gameover.
    // 6: finished.
    // 100: waiting for the transition.
    // 1000: normal state after guide prop tutorial.
    [HideInInspector]
    public int GameState;

    /// <summary>
    /// the state for rebon or not
    /// </summary>
    [HideInInspector]
    public int GiftStatus = 0; // -1 can rebon, -2 can not, 1 roll broden


    // Revert potion to game.
    [HideInInspector]
    public bool shouldSetPotion = false;
    [HideInInspector]
    public bool shouldSetPotionUI = true;

    // object pools
    public CRObjectPoolsRL candyEffectPool = null;
    public CRObjectPoolsRL collectPool = null;
    public CRObjectPoolsRL candyPool = null;
    public CRObjectPoolsRL numPools = null;
    public CRObjectPoolsRL bombPools = null;
    public CRObjectPoolsRL bombEffectPools = null;


    [HideInInspector]
    public int[] curElemsNum = new int[7];
    [HideInInspector]
    public List<string> levelElementSpines = new List<string>();
    [HideInInspector]
    public bool addLifeSuccess = false;

    [HideInInspector]
    public int tutorialStatus = 0;
    // 0: not start tutorial.
    // 1: in tutorial.
    // 2: end turorial.
    [HideInInspector]
    public CRGameTutorial gTutorial = null;
    [HideInInspector]
    public int tutorialTimes = 0; // Tutorial step interval.
    private int waitingNum = 0;
    [HideInInspector]
    public int tutorialCount = 1; //教程关需要教程的步数
    [HideInInspector]
    public List<GIElement> disBySpadeList = new List<GIElement>();
    /// <summary>
    /// Zero makes the next DoVanish skip the vanish queue and go straight to DoTransfer. It is set
    /// back to 1 before that call.
    /// </summary>
    private int checkVanishTimes = 1;
    [HideInInspector]
    public List<GIElement> changeToBombByAidList = new List<GIElement>();

    // Vanish for bubble.
    [HideInInspector]
    public bool isVanishBubble = false;

    // Ten in continue combo.
    [HideInInspector]
    public int comboTimes = 0;
    [HideInInspector]
    public GIElement selectElem = null;

    // Score.
    [HideInInspector]
    public int gameScore = 0;   // Game score int.
    [HideInInspector]
    public int levelMaxScore = 0;   // MaxScore for this level.
    [HideInInspector]
    public bool startChangeScore = false;   // Start Score process.

    // Double FAK bomb object.
    [HideInInspector]
    public CRDoubleFAKBombCtrl DFAKCtrl = null;

    // Judge bubble.
    [HideInInspector]
    public bool isValidMove = false;
    [HideInInspector]
    public bool isTouchMove = false;

    // hint process（判断无法继续游戏）
    private int hintFrozenNum = 0;
    [HideInInspector]
    public bool canSkip = false;
    [HideInInspector]
    public bool isLevelMoved = false;

    // tutorial
    [HideInInspector]
    public bool canLogicInTutorial = false;

    [HideInInspector]
    public bool gameOverByButterfly = false;

    // Exchange temp.
    [HideInInspector]
    public int collectAinmationNum = 0;
    [HideInInspector]
    public bool isBombLevelUp = false;
    private GameObject fingerGO = null;
    private int guidePropID = 0;
    private int guidePropRow = 0;
    private int guidePropCol = 0;
    private bool isGuideProp = false;
    [HideInInspector]
    public bool isTutorialLevel = false;

    // For test.
    public GameObject setButtonGO = null;
    public InputField typeField;
    public InputField colorField;
    private int toBombType = 0;
    private int toBombColor = 0;
    public Text testText;
    [HideInInspector]
    public bool isInitOpti = false;
    [HideInInspector]
    public bool isDropOpti = false;
    private bool dropDifficulty = false;

    // Touch can be done now.
    [HideInInspector]
    public bool canTouch = true;

    // Classic mode judge move slide by mouth.
    private bool canPlaySoundNoMove = true;
    [HideInInspector]
    public bool canPlayDownAudio = true;

    // Scale for map.
    [HideInInspector]
    public float mapScale = 1f;
    private bool isFirstMove = true;
    [HideInInspector]
    public float taskScale = 1f;

    [HideInInspector]
    public List<BrPropId> infiProps = new List<BrPropId>();

    /// <summary>
    /// The last two spawned colour ids, oldest first, with -1 meaning empty. GetDynamicElemID uses
    /// them to avoid three of the same colour in a row.
    /// </summary>
    private int[] preElemIndexes = { -1, -1 };

    [HideInInspector]
    public Component fairyComp = null;
    private float fairyTimer = 0f;
    [HideInInspector]
    public int fairyCollectNum = 0;
    [HideInInspector]
    public int fairyCollectTimes = 0;
    [HideInInspector]
    public bool isFairyReleasing = false;

    // fairyCollect
    public GameObject fairyBallGO = null;
    [HideInInspector]
    public List<GameObject> fairyBeams = new List<GameObject>();
    [HideInInspector]
    public List<GIElement> fairyBasicElems = new List<GIElement>();
    [HideInInspector]
    public bool fairyRelease = false;
    private SpriteMask mask = null;
    private TrailRenderer render = null;
    [HideInInspector]
    public Dictionary<string, RuntimeAnimatorController> animDict = new Dictionary<string, RuntimeAnimatorController>();

    public static CRMgrGame Instance
    {
        get
        {
            return instance;
        }
    }

    // Other event.
    public event OnDoTransfer eventTransfer;

    // class method.
    /// <summary>
    /// 背景音乐，如果音频不为空，则强制播放
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void PlaySound(AudioClip clip, GameObject canvasGO = null, float volumeScale = 1f)
    {
        // Falls back to the "AudioSound" object when no canvas is given. The sound is skipped
        // quietly when that object or its AudioSource is missing.
        if (BridgeMgr.Instance.UIBridgeImp.IsSoundOn())
        {
            if (canvasGO == null)
            {
                canvasGO = GameObject.Find("AudioSound");
            }

            if (canvasGO != null && canvasGO.GetComponent<AudioSource>() != null)
            {
                canvasGO.GetComponent<AudioSource>().PlayOneShot(clip, volumeScale);
            }
        }
    }

    /// <summary>
    /// 销毁DoubleMagic脚本
    /// </summary>
    public void DFKDestory()
    {
        // Deferred by 0.1 s, so DFAKCtrl and magicBreakTrans stay in place for that time and the
        // double-magic effect can finish.
        Invoke("DFKDestoryProcess", 0.1f);
    }

    private void DFKDestoryProcess()
    {
        magicBreakTrans = false;
        bombEffectPools.PutObject(DFAKCtrl.gameObject, 7);
        DFAKCtrl = null;
    }

    public void ChangeDownAudioFlag(float time)
    {
        Invoke("SetDownAudioFlag", time);
    }

    private void SetDownAudioFlag()
    {
        canPlayDownAudio = true;
    }

    /// <summary>
    /// 增加收集动画计数
    /// </summary>
    public void AddCollectAnimate()
    {
        collectAinmationNum++;
    }

    /// <summary>
    /// 移除收集动画计数
    /// </summary>
    public void RemoveCollectAnimate()
    {
        collectAinmationNum--;
    }

    /// <summary>
    /// 增加动画
    /// </summary>
    /// <param name="animate">Animate.</param>
    public void AddAnimate(GIAnimate animate)
    {
        animates.Add(animate);
    }

    /// <summary>
    /// 清理动画
    /// </summary>
    public void ClearAnimate()
    {
        if (animates.Count > 0)
            animates.Clear();

        // After animates is cleared this sets animateCount to 0, but only when it was positive. It
        // never makes a negative count positive.
        if (animateCount > 0)
            animateCount = animates.Count;
    }

    /// <summary>
    /// Keeps vanishes sorted by descending priority. A new entry goes after existing entries of
    /// equal priority, so equal priorities run in the order they were added.
    /// </summary>
    public void AddVanish(GIVanish vanish)
    {
        int pos = vanishes.Count;
        for (int i = 0; i < vanishes.Count; i++)
        {
            if (vanishes[i].priority < vanish.priority)
            {
                pos = i;
                break;
            }
        }
        vanishes.Insert(pos, vanish);
    }

    public void RemoveVanish(GIVanish vanish)
    {
        vanishes.Remove(vanish);
    }

    /// <summary>
    /// Also sorted by descending priority, but the &lt;= test puts a new entry before existing ones
    /// of equal priority. This is the reverse of AddVanish.
    /// </summary>
    public void AddTransfer(GITransfer transfer)
    {
        int pos = transers.Count;
        for (int i = 0; i < transers.Count; i++)
        {
            if (transers[i].priority <= transfer.priority)
            {
                pos = i;
                break;
            }
        }
        transers.Insert(pos, transfer);
    }

    public void RemoveTransfer(GITransfer transfer)
    {
        transers.Remove(transfer);
    }

    /// <summary>
    /// Finds a move to hint at. It returns the element to highlight, or null when the board has no
    /// move. It also sets remindList and remindDir as side effects.
    /// </summary>
    private GIElement FrozenAnalysis()
    {
        // Get 2 in line number.
        GMapAnalysis.Instance.DoAnalysis(2);
        // A two-in-line with a swap that completes a line gives a normal hint.
        // GUtils.GetRemindList is expected to fill remindList from these.
        eRemindList = GMapAnalysis.Instance.GetVanishElementByNum(2);

        remindDir = GSeatPass.None;
        isFiveInLine = false;
        GUtils.GetRemindList(eRemindList);

        if (remindList == null || remindList.Count == 0)
        {
            GIElement eleme = GMapRemind.Instance.GetSameLineThreeElement();
            if (eleme == null)
            {
                // auto three in line.
                for (int row = 9; row >= 0; row--)
                {
                    for (int column = 0; column < 9; column++)
                    {
                        List<GIElement> gList = elements[row][column];
                        if (gList != null && gList.Count > 0)
                        {
                            // select active bomb.
                            if (gList[0].IsActiveBomb())
                            {
                                BombType eBombType = gList[0].gElement.bombType;

                                // These active bomb types count as usable alone. Any other active
                                // bomb needs a neighbour that holds a gElement.
                                bool showBombImg = (eBombType == BombType.Squib) || (eBombType == BombType.ActArea) || (eBombType == BombType.ActHor) || (eBombType == BombType.ActVer);

                                List<GIElement> adjacent4List = GUtils.GetAdjacent4Elems(gList[0], true);
                                for (int i = 0; i < adjacent4List.Count; i++)
                                {
                                    if (adjacent4List[i].gElement != null)
                                    {
                                        showBombImg = true;
                                        break;
                                    }
                                }

                                if (showBombImg)
                                {
                                    remindDir = GSeatPass.None;
                                    return gList[0];
                                }
                            }

                            // 两个被动炸弹相邻
                            else if (IsPassiveAndNotPlane(row, column))
                            {
                                remindDir = GSeatPass.None;
                                remindList = new List<GIElement>();
                                // Neighbours are tried in the order left, right, up, down. The
                                // first passive non-plane bomb found becomes the swap partner and
                                // sets remindDir.
                                if (IsPassiveAndNotPlane(row, column - 1))
                                {
                                    remindDir = GSeatPass.Left;
                                    remindList.Add(elements[row][column - 1][0]);
                                }
                                else if (IsPassiveAndNotPlane(row, column + 1))
                                {
                                    remindDir = GSeatPass.Right;
                                    remindList.Add(elements[row][column + 1][0]);
                                }
                                else if (IsPassiveAndNotPlane(row - 1, column))
                                {
                                    remindDir = GSeatPass.Up;
                                    remindList.Add(elements[row - 1][column][0]);
                                }
                                else if (IsPassiveAndNotPlane(row + 1, column))
                                {
                                    remindDir = GSeatPass.Down;
                                    remindList.Add(elements[row + 1][column][0]);
                                }

                                if (remindDir != GSeatPass.None)
                                {
                                    remindList.Insert(0, gList[0]);
                                    return gList[0];
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // return same line three element.
                return eleme;
            }
        }
        else
        {
            // The hint element comes from the top of the board cell at remindList[0], not from
            // remindList itself.
            List<GIElement> cList = elements[remindList[0].row][remindList[0].column];
            return cList[0];
        }
        return null;
    }

    /// <summary>
    /// 判断是否是被动炸弹且不是飞机
    /// </summary>
    /// <param name="row">Row.</param>
    /// <param name="col">Col.</param>
    private bool IsPassiveAndNotPlane(int row, int col)
    {
        // Bounds check against the 10x9 grid, so callers can pass neighbours that lie off the
        // board.
        if (row >= 0 && row < 10 && col >= 0 && col < 9)
        {
            List<GIElement> gList = elements[row][col];
            if (gList != null && gList.Count > 0)
            {
                if (gList[0].IsPassiveBomb() && gList[0].gElement.bombType != BombType.Plane)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the board has no move. Unless force is set, the check runs only in
    /// play (1) or guide-prop (-2) state, and it returns false in any other state.
    /// </summary>
    public bool CheckFrozen(bool force = false)
    {
        // A side effect is that remindElem is set, so every call also refreshes the hint target.
        bool isEndStep = GameState == 1 || GameState == -2;
        if (isEndStep || force == true)
        {
            remindElem = FrozenAnalysis();
            if (remindElem == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shuffles the board, then reshuffles up to ten more times while no move exists. After the
    /// tenth retry the board is kept even if it is still frozen.
    /// </summary>
    public void BreakFrozenProcese(float animTime = 1f)
    {
        GMapReset.Instance.CountAndSetElementNumBeforeRandom();
        GMapReset.Instance.ResetMapAllRandom(animTime);

        // Time to avoidding frozen..
        int repeatTime = 0;
        while (CheckFrozen(false))
        {
            GMapReset.Instance.ResetAllElementChangeStatus();
            GMapReset.Instance.ResetMapAllRandom(animTime);
            repeatTime++;
            if (repeatTime >= 10)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 打乱提示时的动画处理
    /// </summary>
    private void BeforBreakeFrozenProcess()
    {
        resetMap = true;
        resetBg.SetActive(true);
        spadeCover.SetActive(true);

        RectTransform rTransform = resetBg.GetComponent<RectTransform>();
        Vector3 pos = rTransform.localPosition;
        // Starts the shuffle banner off-screen at y = -1000 before tweening. The 1 s delay on the
        // scale-out keeps it visible before ComleteBreakFrozen runs.
        rTransform.localPosition = new Vector3(pos.x, -1000f, pos.z);
        rTransform.localScale = Vector3.one;

        float scaleTime = 0.5f;
        iTween.MoveBy(resetBg, iTween.Hash("y", 10f, "time", scaleTime, "easeType", "easeOutCubic", "loopType", "none"));
        iTween.ScaleTo(resetBg, iTween.Hash("scale", Vector3.zero, "delay", 1f, "time", scaleTime, "easeType", "easeOutCubic", "loopType", "none", "oncomplete", "ComleteBreakFrozen", "oncompletetarget", this.gameObject));
    }

    private void ComleteBreakFrozen()
    {
        BreakFrozen();

        resetBg.SetActive(false);
        spadeCover.SetActive(false);

        // After the shuffle, analysis for three-in-line runs before BeginVanish, so any lines the
        // shuffle created clear at once.
        GMapAnalysis.Instance.DoAnalysis(3);
        BeginVanish();

        // resetMap stays true for 1.2 s longer, which keeps Update idle while the post-shuffle
        // matches settle.
        Invoke("AfterBreakTishi", 1.2f);
    }

    private void AfterBreakTishi()
    {
        resetMap = false;
    }

    public void BreakFrozen()
    {
        BreakFrozenProcese();
        BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[16]);
    }

    // 传送消除时，判断可继续
    public bool CheckCanTransAfterTrans()
    {
        // True only when no three-in-line is left and GUtils.canEndTrans allows it, so the board
        // is fully settled.
        GMapAnalysis.Instance.DoAnalysis(3);
        List<List<GIElement>> eRemindList = GMapAnalysis.Instance.GetVanishElementByNum(3);
        if (eRemindList.Count > 0 || GUtils.canEndTrans() == false)
        {
            return false;
        }
        return true;
    }

    bool CheckCanVanish3()
    {
        GMapAnalysis.Instance.DoAnalysis(3);
        List<List<GIElement>> list = GMapAnalysis.Instance.GetVanishElementByNum(3);
        return list.Count > 0;
    }

    /// <summary>
    /// One step of the settle loop. High-priority transfers (above 100) run first, then
    /// vanish-level transfers (100 and below), count bombs, insects and the pending swap. The
    /// player regains control only when all of these are idle.
    /// </summary>
    public void DoTransfer(bool waiting = false)
    {
        // Any booster or break effect still running blocks this step. The loop retries on a later
        // frame.
        if (elemBreakTrans || bombBreakTrans || flowerBreakTrans || magicBreakTrans || breakTransNum > 0)
        {
            return;
        }
        if (eventTransfer != null)
        {
            eventTransfer();
        }
        // trans again.
        inDoorTransNeedTransAgain = false;

        if (isVanished)
        {
            // 填充计数器统计
            fillRule.DoFillLine(elementLayer);
            // Only transfers with the same priority as the first one that succeeds may run this
            // pass. Later lower-priority transfers wait for the next pass.
            int priority = 0;
            for (int i = 0; i < transers.Count; i++)
            {
                if (transers[i].priority > 100)
                {
                    if (transers[i].priority == priority || priority == 0)
                    {
                        if (transers[i].Transfer())
                        {
                            priority = transers[i].priority;
                        }
                    }
                }
            }
            if (priority != 0)
            {
                // Something moved, so the next DoVanish goes straight back to DoTransfer
                // (checkVanishTimes = 0) and the board is re-analysed.
                checkVanishTimes = 0;
                needToAnalysis = true;
                // Set by a door transfer during the pass above. The doors run again and gravity is
                // applied to the door's column.
                if (inDoorTransNeedTransAgain)
                {
                    for (int i = 0; i < doorTransers.Count; i++)
                    {
                        if (doorTransers[i].Transfer())
                        {
                            int column = doorTransers[i].GetComponent<CRGTrDoor>().fColumn;
                            CRGTrGravity.ColumnGravityTransfer(column);
                        }
                    }
                }
                return;
            }
            else
            {
                // A call with waiting set from DoVanish stops here so a locked board does not move
                // on to the end-of-settle checks.
                if (waiting == true)
                {
                    return;
                }
            }
        }

        if (CheckCanTransAfterTrans() == false)
        {
            return;
        }
        // Holds off the rest of the step for waitingNum passes after the board looks settled.
        // Boosters set this to give their effects time.
        if (waitingNum > 0)
        {
            waitingNum--;
            return;
        }
        // Sorting orders are refreshed once here, on a settled board, instead of per element
        // during movement.
        SetSortingOrder();

        // 传送打开礼包盒子的动画
        for (int i = 0; i < bagList.Count; i++)
        {
            // A bag collecting this pass stops the step. The collection is expected to start a new
            // settle.
            if (bagList[i].CheckCollect())
            {
                return;
            }
        }

        int vanishPriority = 0;
        for (int i = 0; i < transers.Count; i++)
        {
            if (transers[i].priority <= 100)
            {
                if (transers[i].priority == vanishPriority || vanishPriority == 0)
                {
                    if (transers[i].Transfer())
                    {
                        vanishPriority = transers[i].priority;
                    }
                }
            }
        }
        if (vanishPriority != 0)
        {
            return;
        }
        // A count bomb that ticked starts a new process. One waiting pass is added so its effect
        // can begin.
        if (CountBombsProcess())
        {
            waitingNum = 1;
            return;
        }

        if (fairyRelease == true)
        {
            fairyRelease = false;
            isFairyReleasing = true;
            GUtils.DoFairyAnim(FairyAnimType.Release);
        }

        if (isVanished)
        {
            fillRule.DoFillButterFly(elementLayer);
            if (canInsectMove)
            {
                canInsectMove = false;
                bool isMoved = false;
                // Each bottle gets one chance per cycle to move up. If any moved and that made a
                // line, the vanish loop runs again.
                for (int i = 0; i < insectList.Count; i++)
                {
                    if (insectList[i].MoveUp())
                    {
                        isMoved = true;
                    }
                }
                if (isMoved)
                {
                    if (CheckCanVanish3())
                        return;
                }
            }
        }
        // A swap is pending. With no partner yet the step waits. Otherwise only plain pairs, or a
        // rainbow with a non-gElement partner, are swapped back here. Other pairs are left to
        // their own bomb logic.
        if (exchangeTouch != null)
        {
            if (exchangeTo == null)
            {
                return;
            }
            if (!exchangeTouch.IsActiveBomb() && !exchangeTo.IsActiveBomb()
                || (exchangeTouch.IsActiveBomb() && exchangeTouch.gElement.bombType == BombType.Rainbow && exchangeTo.gElement == false)
                || (exchangeTouch.gElement == false && exchangeTo.IsActiveBomb() && exchangeTo.gElement.bombType == BombType.Rainbow)
                )
            {
                // The swap is reverted because it made no match. The call uses exchangeTo first,
                // with the same arguments as in DoVanish.
                exchangeTouch.ChangeElemProcess(exchangeTo, exchangeTouch, true, exchangeDir, true);
                exchangeTouch = null;
                exchangeTo = null;
                isMoved = false;
                BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[0]);

            }
            return;
        }
        // At this transfer is over. interactive (act for transer over, interactive).
        CheckInteractive();
    }

    // 循环调用层级比较耗时，该处进行排序优化
    private void SetSortingOrder()
    {
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    // resort order
                    List<GIElement> gList = elements[row][column];
                    if (gList != null && gList.Count > 0)
                    {
                        CRGElement gElem = gList[0].gElement;
                        if (gElem != null)
                        {
                            gElem.ResetSortingOrder();
                        }
                        else
                        {
                            // zhenzi check.
                            CRGZhenzi ziGElem = gList[0].GetComponent<CRGZhenzi>();
                            if (ziGElem != null && ziGElem.spr != null)
                            {
                                // A cell whose top entry has no gElement but has a CRGZhenzi with
                                // a sprite gets a fixed order of 30.
                                ziGElem.spr.sortingOrder = 30;
                            }
                        }
                    }
                }
            }
        }
    }

    // bomb (countbombs)
    private bool CountBombsProcess()
    {
        bool startProcess = false;
        if (isVanished)
        {
            for (int row = 0; row < 10; row++)
            {
                for (int column = 0; column < 9; column++)
                {
                    Transform seat = seats[row][column];
                    if (seat != null)
                    {
                        List<GIElement> gList = elements[row][column];
                        if (gList != null)
                        {
                            for (int i = 0; i < gList.Count; i++)
                            {
                                if (gList[i].IsCountBomb())
                                {
                                    if (gList[i].gElement.CountProcess())
                                    {
                                        startProcess = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return startProcess;
    }

    /// <summary>
    /// Returns false while any element on the board is logic-locked. An element that stays locked
    /// and does not move for about three seconds is cleared by force so play cannot stall.
    /// </summary>
    private bool CanVanishInTransfer()
    {
        for (int row = 9; row >= 0; row--)
        {
            for (int column = 0; column < 9; column++)
            {
                if (seats != null && seats[row] != null)
                {
                    Transform seat = seats[row][column];
                    if (seat != null)
                    {
                        List<GIElement> gList = elements[row][column];
                        if (gList != null && gList.Count > 0)
                        {
                            // can not move all element are needed to move.
                            for (int i = gList.Count - 1; i >= 0; i--)
                            {
                                if (gList[i].isLogicLock == true)
                                {
                                    if(lockElem == null)
                                    {
                                        lockElem = gList[i];
                                        lockPos = gList[i].transform.position;
                                    }
                                    // lockTimer runs on per-frame time, so the three seconds add
                                    // up across calls that saw a lock, even when the locked
                                    // element changes.
                                    lockTimer += Time.deltaTime;
                                    // 在3秒内是同一个元素lock，则清理该元素。
                                    if(lockTimer >= 3.0f){
                                        // The lock is cleared only when the same element is still
                                        // locked and has moved less than 0.01 units in those three
                                        // seconds.
                                        if(lockElem == gList[i] && Vector3.Distance(lockPos, gList[i].transform.position) <= 0.01f){
                                            ClearLogicLockElems();
                                        }
                                        lockTimer = 0.0f;
                                        lockElem = null;
                                        lockPos = Vector3.one;
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }
        return true;
    }

    // do vanish.
    public void DoVanish()
    {
        // Called each frame while unpaused. With a locked board it only tries the waiting transfer
        // path.
        bool can = CanVanishInTransfer();
        if (can == false)
        {
            DoTransfer(true);
            return;
        }
        if (isUseSpade)
        {
            isVanished = true;
            // 特殊处理敲打消除
            isElementVanished = true;
            isUseSpade = false;
            GUtils.RefreshProps();

            GMapAnalysis.Instance.DoAnalysis(3);
        }
        else
        {
            if (checkVanishTimes == 0)
            {
                checkVanishTimes++;
                isVanished = true;
                DoTransfer(false);
            }
            else
            {
                for (int i = 0; i < vanishes.Count; i++)
                {
                    bool canDoAnimation = true;
                    // Priorities below 35 are held while a double-magic effect runs, and those
                    // below 230 while a flower is opening. Higher priorities still run.
                    if (vanishes[i].priority < 35 && magicBreakTrans == true)
                    {
                        canDoAnimation = false;
                    }
                    // 开花中不触发消除
                    if (vanishes[i].priority < 230 && flowerBreakTrans == true)
                    {
                        canDoAnimation = false;
                    }
                    if (canDoAnimation)
                    {
                        // Analysis runs again just before the low-priority (line) vanishes, and
                        // only when the board changed since the last one.
                        if (needToAnalysis && vanishes[i].priority < 35)
                        {
                            GMapAnalysis.Instance.DoAnalysis(3);
                        }
                        // Only one vanish runs per call. The first that reports work ends the call
                        // and marks the board as vanished.
                        if (vanishes[i].Vanish())
                        {
                            isVanished = true;
                            return;
                        }
                    }

                }
                // No vanish found after a swap: the swap is reverted, the same way DoTransfer does
                // it.
                if (exchangeTouch != null)
                {
                    exchangeTouch.ChangeElemProcess(exchangeTo, exchangeTouch, true, exchangeDir, true);
                    exchangeTouch = null;
                    exchangeTo = null;
                    isMoved = false;
                    BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[0]);
                }
                else
                {
                    DoTransfer(false);
                }
            }
        }
    }
    // useless in normal level state.
    public void MouthThingProcess()
    {
    }

    private void ClassicResetProp()
    {
        // 强制使用set类型的道具
        if (propBombType != BombType.Not)
        {
            UsePropBombEffect(false);
            UseSpadeEffect(false);
            isUseSpade = false;
            ResetPropBombType();
        }
    }

    /// <summary>
    /// Classic end step. It fires all bombs on the board and turns numbered elements into line
    /// bombs. When nothing is left it ends the round, offering revive only once.
    /// </summary>
    private void ClassicBonusProcess()
    {
        bool hasElem = ChangeNumElemToBomb(true);
        if (hasElem)
        {
            BeginVanish();
        }
        else
        {
            // end.
            isCounterOver = true;

            // canClassicReborn is cleared before the Over event, so the revive offer shows once
            // per game.
            if (CRMrgGameTask.Instance.canClassicReborn)
            {
                CRMrgGameTask.Instance.canClassicReborn = false;
                brGameState = BrGameState.Over;
                BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
            }
            else
            {
                ClassicBalanceProcess();
            }

        }
    }

    void ClassicBonusCallback(DG.UIDialog dialog, string button)
    {
        ClassicBonusProcess();
    }

    /// <summary>
    /// Classic revive. A coin revive gives back 60 % of the base amount, others 40 %. Example:
    /// TimeScore 60 s gives 36 s by coin and 24 s otherwise, and DropCollect 20 gives 12 or 8.
    /// </summary>
    public void ClassicReborn(BrRebornType rebornType)
    {
        if (rebornType == BrRebornType.NoReborn)
        {
            ClassicBalanceProcess();
        }
        else
        {
            brGameState = BrGameState.Playing;
            isCounterOver = false;
            float factor = rebornType == BrRebornType.CoinReborn ? 0.6f : 0.4f;
            CRMrgGameTask.Instance.curFillNum = 0;
            CRMrgGameTask.Instance.boardElemNum = 0;
            BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();

            // 剩余回复
            if (playModel == BrPlayModel.TimeScore)
            {
                int count = Mathf.FloorToInt(60f * factor);
                CRMrgGameTask.Instance.curTotalNum = count;
                CRMrgGameTask.Instance.curRemainNum = count;
                // Input stays off until the halo refill animation ends. _ClassicResetTouch turns
                // it on again.
                canTouch = false;
                CRMrgGameTask.Instance.canUpdateProgress = false;
                ClassicHaloEffect();
            }
            else if (playModel == BrPlayModel.DropCollect)
            {
                int count = Mathf.FloorToInt(20f * factor);
                CRMrgGameTask.Instance.curTotalNum = count;
                CRMrgGameTask.Instance.totleCount = count;
                canTouch = false;
                ClassicHaloEffect();
            }
        }
    }
    /// <summary>
    /// 经典模式结算处理，上传做弊检测数据
    /// </summary>
    public void ClassicBalanceProcess()
    {
        // A final score sample is taken before the samples are packed, so scoreList holds the end
        // state.
        CRMrgGameTask.Instance.SampleScoreProcess();
        ClassicUploadScore();

        LevelMoveRight();
        brGameState = BrGameState.Balance;
        BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
    }

    /// <summary>
    /// Builds five values: one for each of the four (sample, score) pairs, and a fifth from a
    /// clipped score sum merged with scoreList[4].
    /// </summary>
    public void ClassicUploadScore()
    {
        CRMrgGameTask.Instance.antiCheatList = new List<uint>();
        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        
        uint scoreSum = 0;
        // Assumes sampleList and scoreList hold at least five entries. The first four pairs are
        // packed and summed.
        for (int i = 0; i < 4; i++)
        {
            uint randNumber = (uint)CRMrgGameTask.Instance.sampleList[i];
            uint score = (uint)CRMrgGameTask.Instance.scoreList[i];
            uint value = DG.Security.Merage(randNumber, score);
            CRMrgGameTask.Instance.antiCheatList.Add(value);
            scoreSum += score;
        }

        uint cutScore = 0;
        uint fairyScore = (uint)CRMrgGameTask.Instance.scoreList[4];
        if (playModel == BrPlayModel.TimeScore)
        {
            // TimeScore keeps the first two digits of the sum, for example 12345 gives 12. Sums
            // below 10 use the constant 56.
            if (scoreSum < 10)
            {
                cutScore = 56;
            }
            else
            {
                cutScore = scoreSum;
                for (; cutScore >= 100; cutScore /= 10)
                {
                }
            }
        }
        else if (playModel == BrPlayModel.DropCollect)
        {
            // DropCollect keeps the leading digit, for example 987 gives 9. A zero sum uses the
            // constant 5.
            if (scoreSum == 0)
            {
                cutScore = 5;
            }
            else
            {
                cutScore = scoreSum;
                for (; cutScore >= 10; cutScore /= 10)
                {
                }
            }
        }

        uint value2 = DG.Security.Merage(cutScore, fairyScore);
        CRMrgGameTask.Instance.antiCheatList.Add(value2);
    }

    /// <summary>
    /// End of a settle. It handles combos, the result and bomb phase, goal checks, the classic
    /// refill and bonus logic, and frozen boards, and then hands control to the player.
    /// </summary>
    public void CheckInteractive()
    {
        // A combo effect shows only when more than one chain ran in this settle.
        if (comboTimes > 1)
        {
            GUtils.CreateComboScoreEffect();
            comboTimes = 0;

            GUtils.DoFairyAnim(FairyAnimType.Combo);
        }
        if (completeResult == true)
        {
            // Levels 1 to 6 skip the leftover-bomb finale and go straight to game end.
            if (levelID <= 6)
            {
                GameState = 4;
                return;
            }
            // 爆炸特效在这里发出，退出时不在爆炸
            GameObject[] bombGOs = GameObject.FindGameObjectsWithTag("bombProp");
            for (int i = 0; i < bombGOs.Length; i++)
            {
                // Only bombs that still have a parent (still on the board) are collected for the
                // finale.
                if (bombGOs[i].transform.parent != null)
                {
                    bombList.Add(bombGOs[i].GetComponent<GIElement>());
                }
            }
            if (bombList.Count == 0)
            {
                GameState = 4;
                return;
            }
            for (int i = bombList.Count - 1; i >= 0; i--)
            {
                GIElement elem = bombList[i];
                if (elem)
                {
                    CRGBombs bomb = elem.GetComponent<CRGBombs>();
                    if (bomb)
                    {
                        bomb.isbombing = true;
                    }
                }
            }
            bombList.Clear();

            completeResult = false;
            isLevelResult = true;
        }
        else
        {
            bool isTaskComplete = CRMrgGameTask.Instance.IsTaskComplete();

            // The win waits until every collect animation has landed, so the last target is
            // counted before state 2.
            if (isTaskComplete && GameState == 1)
            {
                if (collectAinmationNum <= 0)
                {
                    GameState = 2;
                    MouthThingProcess();
                }
                return;
            }
            else
            {
                //判断是否是掉落收集模式	
                BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
                if (playModel == BrPlayModel.DropCollect)
                {
                    // 如果经典收集目标为0了，自动刷新匹配进度条
                    if (CRMrgGameTask.Instance.totleCount <= 0 && CRMrgGameTask.Instance.curGotNum > 0)
                    {
                        CRMrgGameTask.Instance.curTotalNum = CRMrgGameTask.Instance.curGotNum;
                        CRMrgGameTask.Instance.totleCount = CRMrgGameTask.Instance.curGotNum;
                        CRMrgGameTask.Instance.curGotNum = 0;
                        CRMrgGameTask.Instance.curFillNum = 0;
                        CRMrgGameTask.Instance.scoreFactor++;

                        CRMrgGameTask.Instance.gotNumText.text = "+0";

                        canTouch = false;
                        ShowScoreFactor(CRMrgGameTask.Instance.scoreFactor);
                    }
                    if (CRMrgGameTask.Instance.totleCount <= 0)
                    {
                        ClassicResetProp();
                        if (ShouldClassicBonus())
                        {
                            // The bonus dialog shows only once. ClassicBonusCallback then runs the
                            // bonus when the dialog is closed.
                            if (judgeClassicBonus)
                            {
                                judgeClassicBonus = false;
                                ShowTimeModeBonus(ClassicBonusCallback);
                            }
                            else
                            {
                                ClassicBonusProcess();
                                return;
                            }
                        }
                        else
                        {
                            ClassicBonusProcess();
                        }
                    }
                }
                else
                {
                    // Moves ran out in a normal level without reaching the goal: the out-of-moves
                    // flow starts once the collect animations are done.
                    if (playModel != BrPlayModel.TimeScore && CRMrgGameTask.Instance.totleCount == 0 && isCounterOver == false && isTaskComplete == false)
                    {
                        if (collectAinmationNum <= 0)
                        {
                            PopAddCounter();
                        }
                        return;
                    }
                }
            }

            if (CheckFrozen(false))
            {
                // Five frozen boards in a row within one cycle end the game by setting the moves
                // to zero. Fewer trigger a shuffle.
                hintFrozenNum++;
                if (hintFrozenNum >= 5)
                {
                    hintFrozenNum = 0;
                    CRMrgGameTask.Instance.totleCount = 0;
                    CRMrgGameTask.Instance.SetSlideCount();
                    PopAddCounter();

                }
                else
                {
                    BeforBreakeFrozenProcess();
                }
                return;
            }
            if (addLifeSuccess)
            {
                addLifeSuccess = false;
            }
            WaitUser();
        }
    }

    /// <summary>
    /// 恢复状态，并查找提示道具、检测无法继续游戏
    /// </summary>
    public void WaitUser()
    {
        // Vanish after throw.
        if (isVanishBubble)
        {
            isVanishBubble = false;
            isValidMove = false;
        }
        else
        {
            if (isValidMove)
            {
                isValidMove = false;
                // 随机活动盒子
                List<int> boxIdList = new List<int>();
                List<int> finalBoxIdList = new List<int>();
                for (int i = 0; i < bubbleBoxList.Count; i++)
                {
                    boxIdList.Add(i);
                }
                
                for (int i = 0; i < bubbleBoxList.Count; i++)
                {
                    int val = boxIdList[UnityEngine.Random.Range(0, boxIdList.Count)];
                    finalBoxIdList.Add(val);
                    boxIdList.Remove(val);
                }
                
                for (int i = 0; i < bubbleBoxList.Count; i++)
                {
                    float time = 0.3f;
                    if (bubbleBoxList[finalBoxIdList[i]].SpawnBubble(time))
                    {
                        canTouch = false;
                        Invoke("SetCanTouchTrue", time);
                        break;
                    }
                }

                if (CheckFrozen(false))
                {
                    BeforBreakeFrozenProcess();
                    return;
                }

            }
        }

        // 发射出拳头
        bool startLauch = false;
        for (int i = fistGloveList.Count - 1; i >= 0; i--)
        {
            if (fistGloveList[i].CheckLaunch())
            {
                startLauch = true;
            }
        }

        // A fist launch starts a new board change, so input stays locked until it settles and this
        // runs again.
        if (startLauch == true)
        {
            return;
        }

        bInteractive = true;

        startRiver = false;
        bPaused = true;
        needToAnalysis = true;
        remindTime = Time.time;
        isElementVanished = false;
        startChangeScore = false;
        hintFrozenNum = 0;
        CRMrgGameTask.Instance.canClassic = true;
        // A move is counted only when no numbered elements are left on the board.
        if (CRMrgGameTask.Instance.boardElemNum <= 0)
        {
            CRMrgGameTask.Instance.classicMoves++;
        }
        GUtils.ResetJudgeTrans();
        for (int i = 0; i < transers.Count; i++)
        {
            transers[i].ResetTransfer();
        }
        for (int i = meadowBoxList.Count - 1; i >= 0; i--)
        {
            meadowBoxList[i].SpawnMeadows();
        }
        canInsectMove = true;
        for (int i = 0; i < insectList.Count; i++)
        {
            insectList[i].RefreshPos();
        }


        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();

        if (playModel == BrPlayModel.DropCollect && isVanished)
        {
            for (int row = 0; row < 10; row++)
            {
                for (int column = 0; column < 9; column++)
                {
                    List<GIElement> gList = elements[row][column];
                    if (gList != null && gList.Count > 0)
                    {
                        GIElement elem = gList[0];
                        // DropCollect: each settled turn, numbered elements on the board count
                        // down by one. canSubElemNum lets a newly placed element skip its first
                        // turn.
                        if (elem.IsCommon() && elem.gElement.elemNum > 0)
                        {
                            if (elem.gElement.canSubElemNum)
                            {
                                elem.gElement.SetElemNum(elem.gElement.elemNum - 1);
                                CRMrgGameTask.Instance.curFillNum--;
                                CRMrgGameTask.Instance.boardElemNum--;
                            }
                            elem.gElement.canSubElemNum = true;
                        }
                    }
                }
            }
        }

        if (playModel == BrPlayModel.DropCollect)
        {
            // Moves to the next progress target when the current one is met. The index is clamped
            // to the last entry, so the final target repeats.
            if (lData.progressNeedNum.Length > 0)
            {
                int needNum = lData.progressNeedNum[CRMrgGameTask.Instance.progressIndex];
                if (CRMrgGameTask.Instance.progressGotNum >= needNum)
                {
                    CRMrgGameTask.Instance.progressGotNum = 0;
                    CRMrgGameTask.Instance.progressIndex++;
                    if (CRMrgGameTask.Instance.progressIndex > lData.progressNeedNum.Length - 1)
                    {
                        CRMrgGameTask.Instance.progressIndex = lData.progressNeedNum.Length - 1;
                    }
                    CRMrgGameTask.Instance.topFillAmount = 0.0f;
                    needNum = lData.progressNeedNum[CRMrgGameTask.Instance.progressIndex];
                    CRMrgGameTask.Instance.topProgressText.text = "0/" + needNum;
                    float moveTime = 1f;
                    float unfoldTime = 1f;
                    GUtils.ReleasePlanes(moveTime, unfoldTime);
                    canTouch = false;
                    Invoke("SetCanTouchTrue", moveTime + unfoldTime);
                }
            }
        }
        comboTimes = 0;

        if (isVanished)
        {
            fillBombIndex++;
            fillDropIndex++;
            fillBFIndex++;
            isVanished = false;
            isMoved = false;
        }
        isTouchMove = false;

        if (resultStep == 0)
        {
            bombing = false;
        }

        if (newBombList.Count > 0)
        {
            for (int i = 0; i < newBombList.Count; i++)
            {
                newBombList[i].isNewBomb = false;
            }
            newBombList.Clear();
        }

        //教程流程
        NextTutorial();
    }

    private void SetCanTouchTrue()
    {
        canTouch = true;
    }

    public bool CanInteractive()
    {
        if (bInteractive == false)
            return false;

        if (animateCount > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Inserts into the cell stack by descending priority. Equal priorities keep insertion order,
    /// and index 0 stays the top element.
    /// </summary>
    public void AddGElement(int row, int column, GIElement gelement)
    {
        // get seat.
        List<GIElement> seat = elements[row][column];
        // get index by priority.
        int pos = seat.Count;
        for (int i = 0; i < seat.Count; i++)
        {
            if (seat[i].priority < gelement.priority)
            {
                pos = i;
                break;
            }
        }
        gelement.setPoInfo(row, column);
        seat.Insert(pos, gelement);
    }

    private void AddElementSpinePath(string path)
    {
        for (int i = 0; i < levelElementSpines.Count; i++)
        {
            if (levelElementSpines[i] == path)
            {
                return;
            }
        }
        levelElementSpines.Add(path);
    }

    public void OnListenDialogPop()
    {
        isGamePause = true;
    }

    public void OnListenDialogDestroy()
    {
        isGamePause = false;
        if (GameState == 1 || GameState == -2)
        {
            GUtils.RefreshProps();
        }
    }

    private void OnDestroy()
    {
        instance = null;

        UIDialog.eventPop -= OnListenDialogPop;
        UIDialog.eventDestroy -= OnListenDialogDestroy;

        StopAllCoroutines();
    }


    /// <summary>
    /// 获取关卡路径
    /// </summary>
    /// <returns>The level path.</returns>
    public static string GetLevelPath(ref bool shouldInitOpti, ref bool shouldDropOpti)
    {
        int levelID = BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId();
        BrLevelData brLevelData = GUtils.GetLevelData(levelID);
        string levelPath = string.Empty;
        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();

        if (playModel == BrPlayModel.TimeScore)
        {
            levelPath = "Classic/timeScore1";
        }
        else if (playModel == BrPlayModel.DropCollect)
        {
            levelPath = "Classic/dropCollect1";
        }
        else
        {
            if (GData.activityNO == 0)
            {
                // Levels are grouped by twenty per pack. Example: level 45 uses pack3.
                levelPath = "GuanKa/pack" + ((levelID - 1) / 20 + 1) + "/guanka" + brLevelData.guanka;
            }
            else if (GData.activityNO == 1)
            {
                levelPath = "Huodong/huodong" + brLevelData.guanka;
            }
        }
        int addTimes = 0;
        int optiTimes1 = 0;
        int optiTimes2 = 0;
        int loseTime = BridgeMgr.Instance.UIBridgeImp.GetLevelLoseTimes(levelID);

        // Optimize get support numbers.
        float percent = brLevelData.passRatio;
        SaStaPayType payType = SaStaRecord.GetPayType();

        // Levels with a lower pass ratio get more allowed losses before the easier variant, taken
        // from the config by pay tier. Levels above 0.5 get none.
        if (percent <= 0.2f)
        {
            if (payType == SaStaPayType.R1)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerSVeryHard();
            }
            else if (payType == SaStaPayType.R2)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerMVeryHard();
            }
            else if (payType == SaStaPayType.R3)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerLVeryHard();
            }
            optiTimes1 = SaGameConfig.GetOptimizeInfiniteLifeVeryHard();
            optiTimes2 = SaGameConfig.GetOptimizeInfiniteItemVeryHard();
        }
        else if (percent <= 0.3f)
        {
            if (payType == SaStaPayType.R1)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerSHard();
            }
            else if (payType == SaStaPayType.R2)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerMHard();
            }
            else if (payType == SaStaPayType.R3)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerLHard();
            }
            optiTimes1 = SaGameConfig.GetOptimizeInfiniteLifeHard();
            optiTimes2 = SaGameConfig.GetOptimizeInfiniteItemHard();
        }
        else if (percent <= 0.5f)
        {
            if (payType == SaStaPayType.R1)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerSNormal();
            }
            else if (payType == SaStaPayType.R2)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerMNormal();
            }
            else if (payType == SaStaPayType.R3)
            {
                addTimes = SaGameConfig.GetOptimizeRMTPlayerLNormal();
            }
            optiTimes1 = SaGameConfig.GetOptimizeInfiniteLifeNormal();
            optiTimes2 = SaGameConfig.GetOptimizeInfiniteItemNormal();
        }
        // With unlimited lives or props active, the larger of the tier value and the
        // unlimited-mode value is used.
        if (CRMgrGame.IsInfiLifeMode())
        {
            addTimes = Mathf.Max(addTimes, optiTimes1);
        }
        if (CRMgrGame.IsInfiPropMode())
        {
            addTimes = Mathf.Max(addTimes, optiTimes2);
        }

        // A threshold of 0 turns this off. Example: initOpti 3 and addTimes 2 means the easier
        // layout loads from the fifth loss.
        shouldInitOpti = loseTime >= (brLevelData.initOpti + addTimes) && brLevelData.initOpti > 0;

        if (shouldInitOpti)
        {
            levelPath += "-1";
        }
        shouldDropOpti = loseTime >= (brLevelData.dropOpti + addTimes) && brLevelData.dropOpti > 0;
        return levelPath;
    }

    /// <summary>
    /// 系统是否启用了永久生命功能
    /// </summary>
    /// <returns><c>true</c>, if life mode was ised, <c>false</c> otherwise.</returns>
    public static bool IsInfiLifeMode()
    {
        BrProp[] props = BridgeMgr.Instance.UIBridgeImp.GetProps();

        if (props != null)
        {
            for (int i = 0; i < props.Length; i++)
            {
                BrPropId k = props[i].propId;
                if (k == BrPropId.InfiLife && GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(k)) == false)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 永久道具是否可用
    /// </summary>
    /// <returns><c>true</c>, if prop mode was ised, <c>false</c> otherwise.</returns>
    public static bool IsInfiPropMode()
    {

        BrProp[] props = BridgeMgr.Instance.UIBridgeImp.GetProps();

        if (props != null)
        {
            for (int i = 0; i < props.Length; i++)
            {
                BrPropId k = props[i].propId;
                if (k == BrPropId.InfiBombHV2)
                {
                    if (GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(k)) == false)
                    {
                        return true;
                    }
                }
                else if (k == BrPropId.InfiBombArea2)
                {
                    if (GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(k)) == false)
                    {
                        return true;
                    }
                }
                else if (k == BrPropId.InfiBombColors)
                {
                    if (GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(k)) == false)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// 横幅桥的高度
    /// </summary>
    /// <returns>The banner height.</returns>
    public float GetBannerHeight()
    {
        // Total bottom reserve is the banner height (when a banner shows) plus the notch inset on
        // iPhone X class devices.
        float adHeight = ShouldShowBanner() ? DDJni.GetAdHeight() : 0.0f;
        return adHeight + GetIpxHeight();
    }

    /// <summary>
    /// 获取刘海地高度
    /// </summary>
    /// <returns></returns>
    private float GetIpxHeight()
    {
        float h = 0f;
        if (DDJni.IsIphoneX())
        {
            h = (Utils.GetCanvasSize().y) - DDJni.GetSafetyArea(true).yMax;
        }
        return h;
    }

    /// <summary>
    /// 横幅桥是否会出现
    /// </summary>
    /// <returns><c>true</c>, if show banner was shoulded, <c>false</c> otherwise.</returns>
    public bool ShouldShowBanner()
    {
        int openLevel = BridgeMgr.Instance.UIBridgeImp.GetBannerAppearLevel();
        if (levelID < openLevel || DDJni.IsIAPNoAD() || BridgeMgr.IsNoAdsDevice())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 设置横幅桥显示
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void ShowBanner(bool show)
    {
        bool shouldShow = ShouldShowBanner();
        float bannerHeight = GetBannerHeight();
        if (shouldShow)
        {
            //move up hight
            var ct = uiContentGO.GetComponent<RectTransform>();
            ct.offsetMin = new Vector2(ct.offsetMin.x, bannerHeight);

        }
        else
        {
            show = false;
        }
        bannerGO.SetActive(show);
        var sizeDelt = bannerGO.GetComponent<RectTransform>();
        sizeDelt.sizeDelta = new Vector2(sizeDelt.sizeDelta.x, bannerHeight);


        var propBgRect = CRMrgGameTask.Instance.propBg.GetComponent<RectTransform>();
        propBgRect.anchoredPosition = new Vector2(0f, bannerHeight + (shouldShow ? 8 : 0));

        var dePropBgRect = CRMrgGameTask.Instance.guidePropBg.GetComponent<RectTransform>();
        dePropBgRect.anchoredPosition = new Vector2(0f, bannerHeight + (shouldShow ? 8 : 0));
        // The impression is logged unless the banner was already showing. Hiding it is also
        // logged.
        if (!(bannerPreShow && show))
        {
            //收集SDK广告权限统计展示量
            var token = DGSta.GetToken(64, levelID);
            SaStaRecord.ShowAD(show, false, token, SaStaBannerTracker.Banner);
        }
        bannerPreShow = show;
    }

    /// <summary>
    /// Builds the level: loads the prefab, places it, indexes seats and elements into the grid,
    /// collects obstacle lists, prepares fill and masks, and arms start boosters. It returns early,
    /// with lData left null, when the prefab fails to load.
    /// </summary>
    private void Awake()
    {
        instance = this;

        // For dialog
        UIDialog.currentParent = uiContentGO.transform;
        // Show some level content.
        isFinal = true;
        // Must run before SetLevelPos and the layout code, because GData.scaledElemSize depends on
        // mapScale.
        MapScaleSet();


        GameState = 100;
        levelID = BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId();
        brLevelData = GUtils.GetLevelData(levelID);

        //加载关卡
        string levelPath = GetLevelPath(ref isInitOpti, ref isDropOpti);

        Object res = ABMgr.Load(levelPath, typeof(GameObject));
        if (res == null)
        {
            if (isEditor)
            {
                Debug.LogError("Level is null: " + levelPath);
            }
            return;
        }

        levelGO = (GameObject)GameObject.Instantiate(res, transform.parent);
        lData = levelGO.GetComponent<CRLevelData>();
        fillRule = levelGO.GetComponent<GIFill>();
        SetLevelPos();
        levelGO.transform.localScale = Vector3.one * mapScale;

        gameScore = 0;
        // Max score is the three-star score divided by 0.9. Example: 9000 gives 10000.
        levelMaxScore = (int)(brLevelData.threeStarScore * 1.0f / 0.9f);


        elementLayer = levelGO.transform.Find("elementLayer").gameObject;

        // The easier drop table is used only when the level defines one. Otherwise the normal
        // ratios stay.
        targetRatio = isFinal ? brLevelData.ratio1 : lData.targetElemRatio;
        if (isDropOpti)
        {
            if (isFinal && brLevelData.ratio2.Length > 0)
            {
                targetRatio = brLevelData.ratio2;
            }
            else if (isFinal == false && lData.targetElemRatio1.Length > 0)
            {
                targetRatio = lData.targetElemRatio1;
            }
        }

        ShowBanner(true);

        if (DDJni.IsIphoneX())
        {
            safeBarGO.SetActive(true);
            var rt = safeBarGO.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, GetIpxHeight());
        }

        var tapSkipRect = CRMrgGameTask.Instance.tapSkipGO.GetComponent<RectTransform>();
        tapSkipRect.anchoredPosition = new Vector2(0f, GetBannerHeight());


        // For board logic. get all seats & init elements.
        Transform frameLayer = levelGO.transform.Find("frameLayer");
        for (int row = 0; row < 10; row++)
        {
            Transform[] columns = new Transform[9];
            seats[row] = columns;
            List<GIElement>[] cColumns = new List<GIElement>[9];
            elements[row] = cColumns;

        }
        for (int i = 0; i < frameLayer.childCount; i++)
        {
            // fetch seat info & set seat info.
            Transform trans = frameLayer.GetChild(i);
            Vector3 tv3 = trans.position;
            int ir, ic;
            // CalcIndex turns a world position into row and column. The seat arrays must be
            // allocated first, and a seat that falls outside the 10x9 grid would go out of range
            // here.
            GUtils.CalcIndex(ref tv3, out ir, out ic);
            seats[ir][ic] = trans;
            elements[ir][ic] = new List<GIElement>();
            minRow = Mathf.Min(minRow, ir);
            minCol = Mathf.Min(minCol, ic);
            maxRow = Mathf.Max(maxRow, ir);
            maxCol = Mathf.Max(maxCol, ic);
        }

        drinkOutLayer = levelGO.transform.Find("drinkOutLayer");

        float isIpad = (float)Screen.height / (float)Screen.width;
        // On wider screens (height to width below 1.8), the task bar uses the map scale when the
        // board fills nine rows or more. At eight rows it does so only when the board has a drink
        // exit or any fill column.
        if (isIpad < 1.8f)
        {
            if (maxRow - minRow >= 9)
            {
                taskScale = mapScale;
            }
            else if (maxRow - minRow >= 8)
            {
                // 下边框支撑处理
                if (drinkOutLayer != null && drinkOutLayer.childCount > 0)
                {
                    taskScale = mapScale;
                }
                else
                {
                    for (int i = 0; i < fillRule.fillTypes.Length; i++)
                    {
                        if (fillRule.fillTypes[i] != EFillType.None)
                        {
                            taskScale = mapScale;
                            break;
                        }
                    }
                }
            }
        }
        GUtils.AllUsedSpineIntoList();
        for (int fi = 0; fi < elementLayer.transform.childCount; fi++)
        {
            Transform transfs = elementLayer.transform.GetChild(fi);
            for (int i = 0; i < transfs.childCount; i++)
            {
                // set element pos.
                Transform trans = transfs.GetChild(i);
                if (trans.GetComponent<CRGDwarf>() != null)
                {
                    dwarfList.Add(trans.GetComponent<CRGDwarf>());
                    continue;
                }

                bool canAdd = true;
                CRGFlower fDec3Color = trans.GetComponent<CRGFlower>();
                if (fDec3Color != null)
                {
                    flowerList.Add(fDec3Color);
                    // A big-area flower is not placed in a single cell. SetEggArea handles its
                    // area.
                    if (fDec3Color.IsBigArea())
                    {
                        canAdd = false;
                        fDec3Color.SetEggArea();
                    }
                }
                else if (trans.GetComponent<CRGButterfly>() != null)
                {
                    butterflyList.Add(trans.GetComponent<CRGButterfly>());
                }
                else if (trans.GetComponent<CRGBag>() != null)
                {
                    bagList.Add(trans.GetComponent<CRGBag>());
                }
                else if (trans.GetComponent<CRGBubbleBox>() != null)
                {
                    bubbleBoxList.Add(trans.GetComponent<CRGBubbleBox>());
                }
                else if (trans.GetComponent<CRGWall>() != null)
                {
                    haveWall = true;
                }
                if (canAdd)
                {
                    Vector3 tv32 = trans.position;
                    int ir, ic;
                    GUtils.CalcIndex(ref tv32, out ir, out ic);
                    GIElement gelem = trans.GetComponent<GIElement>();
                    // Elements whose position maps to no cell (-1) are skipped and are not added
                    // to the grid.
                    if (ir != -1 && ic != -1)
                    {
                        AddGElement(ir, ic, gelem);
                        if (trans.GetComponent<CRGMeadow>() != null)
                        {
                            AddElementSpinePath("ActionPrefab/E_nailao");
                        }
                        if (trans.GetComponent<CRGChain>() != null)
                        {
                            AddElementSpinePath("ActionPrefab/E_tielian");
                        }
                    }
                }
            }
        }

    
        riverLayer = levelGO.transform.Find("riverLayer");
        if (riverLayer != null)
        {
            for (int i = 0; i < riverLayer.childCount; i++)
            {
                Transform trans1 = riverLayer.GetChild(i);
                if (trans1.GetComponent<CRGWater>() != null)
                {
                    Vector3 tv33 = trans1.position;
                    int ir, ic;
                    GUtils.CalcIndex(ref tv33, out ir, out ic);
                    GIElement gelem = trans1.GetComponent<GIElement>();
                    AddGElement(ir, ic, gelem);
                }
                else
                {
                    for (int j = 0; j < trans1.transform.childCount; j++)
                    {
                        Transform trans = trans1.transform.GetChild(j);
                        Vector3 tv33 = trans.position;
                        int ir, ic;
                        GUtils.CalcIndex(ref tv33, out ir, out ic);
                        GIElement gelem = trans.GetComponent<GIElement>();
                        AddGElement(ir, ic, gelem);
                    }
                }
            }
        }

        doorLayer = levelGO.transform.Find("doorLayer");
        if (doorLayer == null)
        {
            // Both spellings of the door layer name are accepted.
            doorLayer = levelGO.transform.Find("doorlayer");
        }

        Transform spawnLayer = levelGO.transform.Find("spawnLayer");

        if (spawnLayer != null)
        {
            for (int i = 0; i < spawnLayer.childCount; i++)
            {
                Transform trans = spawnLayer.GetChild(i);
                CRGMeadowBox c = trans.GetComponent<CRGMeadowBox>();
                if (c != null)
                {
                    meadowBoxList.Add(c);
                }
            }

        }
        remindTime = Time.time;


        CreateDoorMask();
        CreateRiverMask();

        // Prepare element of level.
        GUtils.PreLoadSpineResource();
        // Get fill pos info.
        fillRule.GetFillPosInfo();
        fillRule.DoFillInit(elementLayer);
        fillRule.CreateMaskBlockByFillPos();

        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        if (GUtils.IsClassicMode() == true)
        {
            BridgeMgr.Instance.UIBridgeImp.PlayMusic(classicClips[classicClipID]);
        }
        else
        {
            BridgeMgr.Instance.UIBridgeImp.PlayMusic(backClip);
        }

        // calculate elementsnum.
        CalcElemsNum();
        // 统计挤牛奶的数量
        GalcDropNum();

        // Start play this level.
        if (isFinal == true)
        {
            GameState = 100;
        }
        else
        {
            SetCutSceneAction();
        }

        SaGameConfig.OnPlayLevel(levelID);
        isTutorialLevel = GUtils.IsLevelNeedTutorial();
        
        if (levelID == 1 && isTutorialLevel)
        {
            setButtonGO.SetActive(false);
        }

        SetSortingOrder();

        BrPropId[] cmpProps = { BrPropId.GHammer, BrPropId.GTrain, BrPropId.GRocket, BrPropId.GBombColors, BrPropId.GBombArea };
        for (int i = 0; i < cmpProps.Length; i++)
        {
            if (GUtils.IsPropInfi(cmpProps[i]))
            {
                infiProps.Add(cmpProps[i]);
            }
        }

        // The first pass only records active unlimited props in infiProps. Bombs are placed later
        // by the isReal passes in state 0.
        SetPotionProcess(false);
    }

    private void MapScaleSet()
    {
        float maxScale = 0.8f;
        float standard = 1.5f;
        float nowScale = (float)Screen.height / (float)Screen.width;
        // Scale follows the aspect ratio: 0.8 × (height/width) / 1.5, clamped to 0.78–1.0.
        // Example: ratio 2.0 gives 1.07 and clamps to 1.0, and ratio 1.33 gives 0.71 and clamps to
        // 0.78.
        mapScale = Mathf.Clamp(maxScale * nowScale / standard, 0.78f, 1.0f);
        GData.scaledElemSize = 0.7f * mapScale;
    }

    private void SetLevelPos()
    {
        Transform frameLayer = levelGO.transform.Find("frameLayer");
        // min and max start at 0, so the x range always includes 0. The offset centres the board
        // only when seats lie on both sides of the origin.
        float min = 0f;
        float max = 0f;
        for (int i = 0; i < frameLayer.childCount; i++)
        {
            // fetch seat info & set seat info.
            Transform trans = frameLayer.GetChild(i);
            Vector3 tv3 = trans.position;
            min = Mathf.Min(min, tv3.x);
            max = Mathf.Max(max, tv3.x);
        }

        Transform spawnLayer = levelGO.transform.Find("spawnLayer");
        if (spawnLayer != null)
        {
            for (int i = 0; i < spawnLayer.childCount; i++)
            {
                Transform trans = spawnLayer.GetChild(i);
                Vector3 tv3 = trans.position;
                min = Mathf.Min(min, tv3.x);
                max = Mathf.Max(max, tv3.x);
            }
        }

        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        float centerY = (min + max) / 2.0f;
        // The board sits higher when a banner shows. Levels with a fairy prop and the classic
        // modes use their own offsets, and notched devices drop it another 0.2.
        float posy = ShouldShowBanner() ? -0.2f : -0.8f;

        if (lData.fairyPropType != FairyPropType.None)
        {
            posy = ShouldShowBanner() ? -0.7f : -1.3f;
        }
        else
        {
            if (playModel == BrPlayModel.TimeScore || playModel == BrPlayModel.DropCollect)
            {
                posy = ShouldShowBanner() ? -0.3f : -0.9f;
            }
        }

        if (DDJni.IsIphoneX())
        {
            posy -= 0.2f;
        }
        levelGO.transform.position = new Vector3(-centerY, posy, 0f);
        levelPos = levelGO.transform.position;

        InitBasePos();
    }

    /// <summary>
    /// Ideal cell centres without the per-level seats. Row 0 is at +5 cells and column 4 is centred
    /// on x. Example: size 0.7 puts row 0 at y = 3.5 + level y.
    /// </summary>
    private void InitBasePos()
    {
        basePostion = new Vector3[10, 9];
        for (int i = 0; i < 10; i++)
        {
            float iy = (5 - i) * GData.scaledElemSize;
            for (int j = 0; j < 9; j++)
            {
                float jx = (j - 4) * GData.scaledElemSize;
                basePostion[i, j] = new Vector3(jx + levelPos.x, iy + levelPos.y, 0f);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Listen dialog event.
        UIDialog.eventPop += OnListenDialogPop;
        UIDialog.eventDestroy += OnListenDialogDestroy;

    }

    public void OnEnter()
    {
        if (isFinal == true)
        {
            SetCutSceneAction();
        }
    }

    private void SetCutSceneAction()
    {
        // 销毁transit特效
        Destroy(GameObject.Find("chuanglianSpine"));
        GameState = -3;
    }

    private void DoorTransTutorialProcess(int row, int column, Transform trans)
    {
        Vector3 pos = trans.position;
        int arow, acolumn;
        GUtils.CalcIndex(ref pos, out arow, out acolumn);
        if (row == arow && column == acolumn)
        {
            Renderer render = trans.GetComponent<Renderer>();
            render.sortingOrder += 150;
        }
    }

    private void DoorTransTutorial(int row, int column)
    {

    }

    private void CreateDoorMask()
    {
        //创建门的遮挡块
        if (doorLayer)
        {
            for (int i = 0; i < doorLayer.childCount; i++)
            {
                GameObject parent = doorLayer.GetChild(i).gameObject;
                for (int j = 0; j < parent.transform.childCount; j++)
                {
                    GameObject childObj = parent.transform.GetChild(j).gameObject;
                    Vector3 pos = childObj.transform.position;
                    Object res = ABMgr.Load("Prefabs/gui/maskBlock", typeof(GameObject));
                    GameObject obj = (GameObject)GameObject.Instantiate(res, maskLayer);
                    Vector3 tarPos = Vector3.zero;
                    // Each door end gets a mask one cell outside it: below "from" and above "to".
                    if (childObj.name == "from")
                    {
                        tarPos = new Vector3(pos.x, pos.y - GData.scaledElemSize, obj.transform.position.z);
                    }
                    else if (childObj.name == "to")
                    {
                        tarPos = new Vector3(pos.x, pos.y + GData.scaledElemSize, obj.transform.position.z);
                    }
                    obj.transform.position = tarPos;

                }

            }
        }
    }

    private void CreateRiverMask()
    {
        if (riverLayer != null)
        {
            for (int m = 0; m < riverLayer.childCount; m++)
            {
                Transform riverChild = riverLayer.GetChild(m);
                // A CRGWater directly under riverLayer means a flat layout, so riverLayer itself
                // is scanned. The return at m == 1 stops it from being scanned again for each
                // child.
                if (riverChild.GetComponent<CRGWater>() != null)
                {
                    riverChild = riverLayer;
                    if (m == 1)
                    {
                        return;
                    }
                }

                for (int i = 0; i < riverChild.transform.childCount; i++)
                {

                    Transform trans1 = riverChild.transform.GetChild(i);
                    CRGWater water = trans1.GetComponent<CRGWater>();
                    if (water.dir != GSeatPass.None)
                    {
                        Vector3 pos = trans1.position;
                        Object res = ABMgr.Load("Prefabs/gui/maskBlock", typeof(GameObject));
                        GameObject obj = (GameObject)GameObject.Instantiate(res, maskLayer);
                        Vector3 tarPos = Vector3.zero;
                        // The first water cell is masked one cell upstream, against its flow.
                        // Later cells are masked one cell in the flow direction.
                        if (i == 0)
                        {
                            if (water.dir == GSeatPass.Up)
                            {
                                tarPos = new Vector3(pos.x, pos.y + GData.scaledElemSize, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Down)
                            {
                                tarPos = new Vector3(pos.x, pos.y - GData.scaledElemSize, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Left)
                            {
                                tarPos = new Vector3(pos.x - GData.scaledElemSize, pos.y, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Right)
                            {
                                tarPos = new Vector3(pos.x + GData.scaledElemSize, pos.y, obj.transform.position.z);
                            }

                        }
                        else
                        {
                            if (water.dir == GSeatPass.Up)
                            {
                                tarPos = new Vector3(pos.x, pos.y - GData.scaledElemSize, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Down)
                            {
                                tarPos = new Vector3(pos.x, pos.y + GData.scaledElemSize, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Left)
                            {
                                tarPos = new Vector3(pos.x + GData.scaledElemSize, pos.y, obj.transform.position.z);
                            }
                            else if (water.dir == GSeatPass.Right)
                            {
                                tarPos = new Vector3(pos.x - GData.scaledElemSize, pos.y, obj.transform.position.z);
                            }
                        }
                        obj.transform.position = tarPos;
                    }
                }
            }
        }
    }

    // Tutorial logic.
    private bool IsInCorrectTutorial(ref int[] tutorialId, ref int tTimes, out int fingerIndex)
    {
        fingerIndex = 0;
        for (int i = 0; i < tutorialId.Length; i++)
        {
            if (tutorialId[i] == tTimes)
            {
                fingerIndex = i;
                return true;
            }
        }
        return false;
    }

    private string GetTutorialPopAnimation()
    {
        string popAnm = "normalT";
        return popAnm;
    }

    private void TruorialRemindProcess(int tutoriallevel)
    {
        remindList.Clear();
        remindDir = GSeatPass.None;
        for (int row = 9; row >= 0; row--)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    CRGSeatInfo info = seat.GetComponent<CRGSeatInfo>();
                    if (info.isTutorial)
                    {
                        int i = 0;
                        bool isRightTutorial = IsInCorrectTutorial(ref info.tutorialId, ref tutorialTimes, out i);
                        if (isRightTutorial)
                        {
                            List<GIElement> list = elements[row][column];
                            if (list != null && list.Count > 0)
                            {
                                // 自锁判断　
                                bool stuck = true;
                                if (stuck)
                                {
                                    gTutorial.highLists.Add(list);
                                    gTutorial.highSeats.Add(seat);
                                    seat.GetComponent<Renderer>().sortingOrder += 149;
                                    seat.GetComponent<Renderer>().sortingLayerName = "element";
                                    SetTurorialElementOrder(list);
                                    // set finger.
                                    if (info.isFinger[i])
                                    {
                                        gTutorial.fingerObj = instance.SetFinger(seat.position, info.moveDir[i]);
                                        // For tutorial levels before 7, the finger cell goes first
                                        // in remindList and the other highlighted cells follow.
                                        if (tutoriallevel < 7)
                                        {
                                            remindList.Insert(0, list[0]);
                                        }
                                        remindDir = info.moveDir[i];
                                    }
                                    else
                                    {

                                        if (tutoriallevel < 7)
                                        {
                                            remindList.Add(list[0]);
                                        }
                                    }

                                    DoorTransTutorial(row, column);
                                }
                            }
                        }
                    }
                }
            }
        }
        // create remind.
        TutorialRemind();
    }

    private void TutorialGameProcess()
    {
        // The cover blocks input until the tutorial pop animation has played.
        spadeCover.SetActive(true); // 防止玩家操作，弹窗动画播放之后才有交互。

        string popAnm = GetTutorialPopAnimation();
        gTutorial.InitTutorial(levelID, popAnm);

        gTutorial.SetTutorialCanTouch();

        // remind and hight lighting.
        TruorialRemindProcess(levelID);
    }

    /// <summary>
    /// 教程关提示
    /// </summary>
    private void TutorialRemind()
    {
        bool need = GUtils.TutorialLevelNeedRemind();
        if (need)
        {
            for (int i = 0; i < remindList.Count; i++)
            {
                GIElement gElem = remindList[i];
                GUtils.AddRemindSpine(gElem, i, remindDir, true);
            }

            // Repeats every three seconds while the tutorial wants the hint. When that stops, a
            // final frozen check may start a shuffle.
            Invoke("TutorialRemind", 3f);
        }
        else
        {
            remindList.Clear();
            if (CheckFrozen(false))
            {
                BeforBreakeFrozenProcess();
                return;
            }
        }
    }

    public bool IsIphoneFour()
    {
        // Width to height above 0.6 is treated as a short, wide screen.
        float isIpad = (float)Screen.width * 1.0f / (Screen.height * 1.0f);
        if (isIpad > 0.6f)
        {
            return true;
        }
        return false;
    }
    // 教程关的 步数 和 时间 教学
    private void SetStepAndTimeTutorial()
    {
        if (Utils.IsIpad())
        {
            gTutorial.uiPanel = gTutorial.ShowSemiBlacks(0, 925f, 0, 570f);
        }
        else if (DDJni.IsIphoneX())
        {
            gTutorial.uiPanel = gTutorial.ShowSemiBlacks(50, 810, 0f, 490f);
        }
        else if (IsIphoneFour())
        {
            gTutorial.uiPanel = gTutorial.ShowSemiBlacks(0, 820, 0f, 490f);
        }
        else
        {
            gTutorial.uiPanel = gTutorial.ShowSemiBlacks(0, 840f, 0, 490f);
        }
    }

    private void TutorialUiProcess()
    {
        string popAnm = GetTutorialPopAnimation();

        gTutorial.InitTutorial(levelID, popAnm);

        gTutorial.SetTutorialCanTouch();
    }

    public void NextTutorial()
    {
        if (tutorialStatus == 1)
        {
            canTouch = false;
            Invoke("TutorialProcess", 0.3f);
        }
    }

    private void TutorialPropProcess()
    {
        if (fingerGO != null)
        {
            return;
        }
        for (int row = 9; row >= 0; row--)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    CRGSeatInfo info = seat.GetComponent<CRGSeatInfo>();
                    if (info.isTutorial && info.guidePropID > 0)
                    {
                        int i = 0;
                        bool isRightTutorial = IsInCorrectTutorial(ref info.tutorialId, ref tutorialTimes, out i);
                        if (isRightTutorial)
                        {
                            // 找到这三个关键值
                            guidePropID = info.guidePropID;
                            guidePropRow = row;
                            guidePropCol = column;
                        }
                    }
                }
            }


        }
        // Assumes a matching seat was found. With none, guidePropID stays at its last value and
        // guidePropObj[guidePropID - 1] would be read with a stale or zero id.
        isGuideProp = true;
        spadeCover.SetActive(true);
        Transform target = CRMrgGameTask.Instance.guidePropObj[guidePropID - 1].transform;
        target.parent.parent.gameObject.SetActive(true);
        target.parent.gameObject.SetActive(true);
        Vector3 targetPos = target.position;
        fingerGO = instance.SetFinger(targetPos, GSeatPass.None);
    }

    // Process tutorial.
    public void TutorialProcess()
    {
        canTouch = true;
        GameState = -2;
        tutorialCount = lData.guideTypes.Length;
        GuideType type = lData.guideTypes[tutorialTimes];
        if (type == GuideType.game)
        {
            canLogicInTutorial = false;
            GameObject tutorialObj = GUtils.CreateTutorialObj();
            gTutorial = tutorialObj.GetComponent<CRGameTutorial>();
            TutorialStyle style = GUtils.GetTutorialStyle();
            if (style == TutorialStyle.TutorialStyleClone)
            {
                TutorialUiProcess();
                tutorialObj.transform.SetAsLastSibling();
            }
            else if (style == TutorialStyle.TutorialStyleGame)
            {
                TutorialGameProcess();
            }
        }
        else if (type == GuideType.prop)
        {
            TutorialPropProcess();
        }
        else if (type == GuideType.guideSpine)
        {
            ShowGuideSpinePanel(OnGuideSpineDismiss);
        }

    }

    private void OnGuideSpineDismiss(DG.UIDialog dialog, string button)
    {
        tutorialTimes++;
        if (tutorialTimes < tutorialCount)
        {
            TutorialProcess();
        }
        else
        {
            GameState = 0;
            tutorialStatus = 2;
        }
    }

    public GameObject SetFinger(Vector3 pos, GSeatPass dir)
    {
        Object res = ABMgr.Load("JIaoCheng/fingerBg", typeof(GameObject));
        GameObject tempGo = (GameObject)GameObject.Instantiate(res, elementLayer.transform);
        Transform showT = tempGo.GetComponent<Transform>();
        // The finger is drawn offset from the target (+0.5 x, -0.15 y) so it does not hide the
        // element.
        showT.position = new Vector3(pos.x + 0.5f, pos.y - 0.15f, pos.z);

        Component comp = tempGo.GetComponent("SkeletonAnimation");
        string anm = "finger_an";
        if (dir == GSeatPass.Up)
        {
            anm = "finger_up";
        }
        else if (dir == GSeatPass.Down)
        {
            anm = "finger_down";
        }
        else if (dir == GSeatPass.Left)
        {
            anm = "finger_left";
        }
        else if (dir == GSeatPass.Right)
        {
            anm = "finger_right";
        }
        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(comp, 0, anm, true);
        return tempGo;
    }

    /// <summary>
    /// Lifts highlighted tutorial elements and their child renderers by 150 orders, above the
    /// tutorial dim layer.
    /// </summary>
    private void SetTurorialElementOrder(List<GIElement> eList)
    {
        for (int i = 0; i < eList.Count; i++)
        {
            if (eList[i].IsBomb())
            {
                GUtils.ChangeSortingLayer(eList[i].gameObject, 150);
            }
            else if (eList[i].gElement)
            {
                if (eList[i].GetComponent<CRGButterfly>() != null)
                {
                    eList[i].GetComponent<Renderer>().sortingOrder += 150;
                    eList[i].transform.Find("jiakeL/chong1_2").GetComponent<Renderer>().sortingOrder += 150;
                    eList[i].transform.Find("jiakeR/chong1_2").GetComponent<Renderer>().sortingOrder += 150;
                }
                else if (eList[i].gElement.candy)
                {
                    eList[i].gElement.candy.GetComponent<Renderer>().sortingOrder += 150;
                }
            }
            else if (eList[i].GetComponent<CRGDwarf>() == null)
            {
                if (eList[i].GetComponent<CRGZhenzi>() != null)
                {
                    SpriteRenderer ziGElem = eList[i].GetComponentInChildren<SpriteRenderer>();
                    ziGElem.sortingOrder += 150;
                }
                else
                {
                    eList[i].GetComponent<Renderer>().sortingOrder += 150;
                }
            }
            //特效的处理
            for (int j = 0; j < eList[i].transform.childCount; j++)
            {
                Transform trans = eList[i].transform.GetChild(j);
                Renderer render = trans.GetComponent<Renderer>();
                if (render)
                {
                    render.sortingOrder += 150;
                }
            }
        }
    }

    private void OnAnimateDone()
    {
        animateCount--;
    }

    // Touch process.
    /// <summary>
    /// 判断触摸点是否在元素的范围内
    /// </summary>
    /// <returns><c>true</c>, if touch in area was ised, <c>false</c> otherwise.</returns>
    private bool IsTouchInArea(bool judgeBoard = false)
    {
        Vector3 touch = Input.mousePosition;
        if (!isEditor)
        {
            // On device the first touch is read, so it must only be called while a touch exists.
            touch = Input.GetTouch(0).position;
        }
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(touch);
        Vector3 pos = mousePosition;
        int row, column;
        GUtils.CalcIndex(ref pos, out row, out column);

        if (judgeBoard)
        {
            if (row >= minRow && row <= maxRow && column >= minCol && column <= maxCol)
            {
                return true;
            }
        }
        else if (row >= 0 && row < 10 && column >= 0 && column < 9)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// touch process.
    /// </summary>
    private void TouchNormalProcess()
    {
        bool isInArea = IsTouchInArea();
        if (!isInArea)
        {
            return;
        }
        Vector3 touch = Input.mousePosition;
        if (!isEditor)
        {
            touch = Input.GetTouch(0).position;
        }
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(touch);
        Vector3 pos = mousePosition;
        int row, column;
        GUtils.CalcIndex(ref pos, out row, out column);
        List<GIElement> list = elements[row][column];
        GIElement g = null;
        if (list != null && list.Count > 0)
        {
            g = list[0];
            // just a wall.
            if (list[0].GetComponent<CRGWall>() != null)
            {
                g = list[0].GetMoveElement();
            }
            if (g)
            {
                g.TouchProcess(g);
            }
        }
    }

    /// <summary>
    /// 将触摸点赋值给touchBeganPos，并判断触摸到的位置是否为元素，更新触摸到的元素的信息
    /// </summary>
    private void TouchBegan()
    {
        bool isInArea = IsTouchInArea();
        if (!isInArea)
        {
            return;
        }
        Vector3 touch = Input.mousePosition;
        if (!isEditor)
        {
            touch = Input.GetTouch(0).position;
        }
        touchBeganPos = Camera.main.ScreenToWorldPoint(touch);
        // Test mode: with a bomb type and colour entered, a tap turns the tapped element into that
        // bomb and clears the fields.
        if (toBombType > 0 && toBombColor >= 0)
        {
            int row, column;
            GUtils.CalcIndex(ref touchBeganPos, out row, out column);
            Transform seat = seats[row][column];
            if (seat != null)
            {
                List<GIElement> list = elements[row][column];
                if (list != null && list.Count > 0)
                {
                    GIElement g = list[0];
                    g.DeleteElement();
                    g.animatorCtrl.PlayAnimation("vanish", "animation/candy");
                    g.gElement.typeIndex = toBombColor;
                    GIElement newG = GUtils.AddBombAnimation(g, (BombType)toBombType);
                    newG.gElement.InitElement(toBombColor);
                    newG.GetComponent<CRGBombs>().isNewBomb = false;

                    // when test.
                    ResetChangeBomb();

                    // find remind.
                    remindElem = FrozenAnalysis();
                }
            }
        }
        else
        {
            touchTime = Time.time;
            isBeginTouch = true;
        }
    }

    /// <summary>
    /// 不可移动效果
    /// </summary>
    private void DoBalkSpine(List<GIElement> gList, GSeatPass dir, bool showAudio)
    {
        if (gList.Count > 0)
        {
            GIElement g = gList[0].GetMoveElement();

            // 考拉无碰撞动画。
            if (g.GetComponent<CRGButterfly>() != null)
            {
            }
            else
            {
                GUtils.AddBalkSpine(g, dir);
            }

            if (showAudio)
            {
                if (canPlaySoundNoMove)
                {
                    canPlaySoundNoMove = false;
                    CancelInvoke("ResetSoundNoMove");
                    // The blocked-move sound plays at most once every 0.5 s.
                    Invoke("ResetSoundNoMove", 0.5f);
                    BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[22]);
                }
            }

        }
    }

    private void ResetSoundNoMove()
    {
        canPlaySoundNoMove = true;
    }

    /// <summary>
    /// True when the target cell holds an element that cannot be swapped into: wood, ice or soil, a
    /// chain or a bubble. A chain also plays its idle animation.
    /// </summary>
    private bool ChangedElementDoBalkSpine(List<GIElement> cList)
    {
        bool found = false;

        CRGWoodIceSoil woodIceSoil = cList[0].GetComponent<CRGWoodIceSoil>();
        if (woodIceSoil != null)
        {
            found = true;
        }
        CRGChain chain = cList[0].GetComponent<CRGChain>();
        if (chain != null)
        {
            chain.AddIdleSpine();
            found = true;
        }
        CRGBubble bubble = cList[0].GetComponent<CRGBubble>();
        if (bubble != null)
        {
            found = true;
        }

        return found;
    }


    /// <summary>
    /// 当移动开始时，根据方向判断出可以移动的元素
    /// </summary>
    private void TouchMovedProcess(GSeatPass dir)
    {
        Vector3 pos = touchBeganPos;
        int row, column;
        GUtils.CalcIndex(ref pos, out row, out column);

        // 方向判断(教学阶段)
        if (tutorialStatus == 1)
        {
            Transform seat = seats[row][column];
            if (seat != null)
            {
                CRGSeatInfo info = seat.GetComponent<CRGSeatInfo>();
                if (info.moveDir.Length == 0)
                {
                    return;
                }
                int index = 0;
                bool correct = IsInCorrectTutorial(ref info.tutorialId, ref tutorialTimes, out index);
                if (correct == false || info.moveDir[index] != dir)
                {
                    return;
                }
            }
        }

        List<GIElement> gList = elements[row][column];
        if (gList == null || gList.Count <= 0)
        {
            return;
        }
        GIElement g = gList[0];
        if (gList[0].GetComponent<CRGWall>() != null && gList.Count > 1)
        {
            // Under a wall the movable element is expected at index 1; a wall alone stays g and
            // is not exchanged.
            g = gList[1];
        }
        if (g.exchanged == false)
        {
            return;
        }

        // 冰块不能被拖拽
        CRGWoodIceSoil ices = gList[0].GetComponent<CRGWoodIceSoil>();
        if (ices != null && ices.type == 1)
            return;

        TimeModeBeginCounterAgain();

        int nRow = row;
        int nColumn = column;
        if (dir == GSeatPass.Up)
        {
            nRow--;
        }
        else if (dir == GSeatPass.Down)
        {
            nRow++;
        }
        else if (dir == GSeatPass.Right)
        {
            nColumn++;
        }
        else if (dir == GSeatPass.Left)
        {
            nColumn--;
        }
        // A swipe off the board or into an empty seat shows the blocked effect with no sound.
        if (nRow < 0 || nRow >= 10 || nColumn < 0 || nColumn >= 9 || seats[nRow][nColumn] == null)
        {
            DoBalkSpine(gList, dir, false);
            return;
        }

        List<GIElement> cList = elements[nRow][nColumn];
        if (cList == null || cList.Count <= 0)
        {
        }
        else
        {
            bool found = ChangedElementDoBalkSpine(cList);
            if (found)
            {
                DoBalkSpine(gList, dir, true);
                return;
            }
        }

        //玩家的触摸位置
        GIElement temp = null;
        GSeatProperty s0 = GUtils.GetSeatProperty(row, column);
        GSeatPass spass0 = s0.SeatPass;
        GSeatProperty s1 = GUtils.GetSeatProperty(nRow, nColumn);
        GSeatPass spass1 = s1.SeatPass;
        // Seat pass rules decide whether the move may cross between these two cells in this
        // direction.
        if (GUtils.canBlankThrough(spass0, spass1, dir))
        {
            // check square panel.
            if (gList.Count > 0)
            {
                temp = gList[0].GetMoveElement();

                if (temp && temp.exchanged)
                {
                    SendPlayingEvent();
                    isTouchMove = true;
                    temp.TouchMoveProcess(temp, dir, nRow, nColumn);
                    BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[0]);
                    needToAnalysis = true;
                    isMoved = true;

                }

                if (tutorialStatus == 1)
                {
                    // The first real move in a tutorial cancels all pending Invokes, including the
                    // repeating hint, and removes the overlay.
                    CancelInvoke();
                    if (gTutorial)
                    {
                        gTutorial.DestoryTutorial();
                    }
                }
            }
        }
        else
        {
            DoBalkSpine(gList, dir, true);
        }
    }

    private void SendPlayingEvent()
    {
        // The Playing event goes out only once per level, on the first move or first booster use.
        // In TimeScore this is also when the clock starts.
        if (isFirstMove)
        {
            isFirstMove = false;
            brGameState = BrGameState.Playing;
            BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);

            BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
            if (playModel == BrPlayModel.TimeScore)
            {
                CRMrgGameTask.Instance.canUpdateProgress = true;
            }
        }
    }
    /// <summary>
    /// 判断是否可以拖动，并触发TouchExchangeProcess
    /// </summary>
    private void TouchMove()
    {
        // A swipe needs more than 0.15 world units on one axis and less than that on the other.
        // Diagonal drags are ignored.
        float len = 0.15f;
        GSeatPass dir = GSeatPass.None;
        if (isBeginTouch && !isMoved)
        {
            bool canMove = false;
            Vector3 touch = Input.mousePosition;
            if (!isEditor)
            {
                touch = Input.GetTouch(0).position;
            }
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(touch);
            float diffX = mousePosition.x - touchBeganPos.x;
            float diffY = mousePosition.y - touchBeganPos.y;
            if (Mathf.Abs(diffX) < len && Mathf.Abs(diffY) > len)
            {

                if (diffY > 0f)
                {
                    dir = GSeatPass.Up;
                }
                else
                {
                    dir = GSeatPass.Down;
                }
                canMove = true;
            }
            else if (Mathf.Abs(diffY) < len && Mathf.Abs(diffX) > len)
            {
                if (diffX > 0f)
                {
                    dir = GSeatPass.Right;
                }
                else
                {
                    dir = GSeatPass.Left;
                }
                canMove = true;
            }
            if (canMove)
            {
                TouchExchangeProcess(dir);
            }
        }
    }

    /// <param name="dir">Dir.</param>
    public void TouchExchangeProcess(GSeatPass dir)
    {
        GUtils.MoveBreakOffRemindAnimate();
        SetSelectElementRecove();
        TouchMovedProcess(dir);
        if (CRMrgGameTask.Instance.isTimeCounter && GameState == 1)
        {
            fillBFIndex += 1;
        }
        ResetButtlyRise();
    }
    // select element recover.
    public void SetSelectElementRecove()
    {
        if (selectElem != null)
        {
            selectElem.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            selectElem.isSelected = false;
            selectElem = null;
        }
    }
    /// <summary>
    /// 点击铲子按钮特效（道具）
    /// </summary>
    public void ClickSpadePropButton()
    {
        if (bPaused && isUseSpade == false)
        {
            isUseSpade = true;
            addSpadeSpine = true;
            CRMrgGameTask.Instance.CancelInvoke();
            checkVanishTimes = 0;

            // 建立铲子特效。
            UseSpadeEffect(true);

        }
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
    }

    /// <summary>
    /// 使用魔法道具，点击魔法道具按钮特效（道具）
    /// </summary>
    /// <param name="bombType">Bomb type.</param>
    public void ClickPropBombButton(BombType bombType)
    {
        // The area booster needs at least three basic elements to turn into bombs. With fewer it
        // cannot be armed.
        bool bubblePropOver = (bombType == BombType.Area) && (GUtils.GetBasicElementList(true).Count < 3);
        if (bPaused && (int)propBombType == 0 && !bubblePropOver)
        {
            propBombType = bombType;
            addMagicSpine = true;
            CRMrgGameTask.Instance.CancelInvoke();
            checkVanishTimes = 0;
            UsePropBombEffect(true);

        }
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
    }

    /// <summary>
    /// Sets the check vanish times.
    /// </summary>
    /// <param name="num">Number.</param>
    public void SetCheckVanishTimes(int num)
    {
        checkVanishTimes = num;
    }

    /// <summary>
    /// 等待处理
    /// </summary>
    /// <param name="num">Number.</param>
    public void SetWaitingNum(int num)
    {
        waitingNum = num;
    }

    /// <summary>
    /// 消除
    /// </summary>
    public void BeginVanish()
    {
        // step counts player turns. It goes up only on the change from paused to running.
        if (bPaused)
        {
            step++;
            bPaused = false;
        }
    }

    /// <summary>
    /// 获取可收集该元素的集合框
    /// </summary>
    /// <returns>The cutter process.</returns>
    /// <param name="element">Element.</param>
    public CRGTrGrassCutter GrassCutterProcess(GIElement element)
    {
        if (cutters.Count > 0)
        {
            for (int i = 0; i < cutters.Count; i++)
            {
                CRGTrGrassCutter c = cutters[i];

                CRGElement g = element.gElement;
                // Returns the first cutter of the element's colour that is not yet full.
                if (c.colorIndex == g.typeIndex && c.getElemNum < c.needEle)
                {
                    return c;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 提示
    /// </summary>
    private void remindProcess()
    {
        if (tutorialStatus == 1)
        {
            return;
        }

        float diff = Time.time - remindTime;
        // The hint appears after 1 s of idle time on level 1 and after 2.5 s elsewhere. It repeats
        // at that interval.
        float maxDiff = levelID == 1 ? 1f : 2.5f;
        if (diff > maxDiff && remindElem)
        {
            // 发现可移动元素。
            remindTime = Time.time;
            if (remindDir != GSeatPass.None)
            {
                for (int i = 0; i < remindList.Count; i++)
                {
                    GIElement gElem = remindList[i].GetMoveElement();
                    GUtils.AddRemindSpine(gElem, i, remindDir, false);
                    DestroyUselessComponent(gElem.gameObject);
                }
            }
            else
            {
                remindElem.RemindBreathProcess(remindElem.gameObject);
            }
        }
    }

    /// <summary>
    /// 获取可以被转换成炸弹的元素
    /// </summary>
    /// <param name="eList">E list.</param>
    private void GetCanChangeToBombElement(out List<GIElement> eList)
    {
        eList = new List<GIElement>();
        for (int row = 9; row >= 0; row--)
        {
            for (int column = 0; column < 9; column++)
            {
                List<GIElement> gList = elements[row][column];
                if (gList != null && gList.Count > 0 && gList[0].IsCommon())
                {
                    eList.Add(gList[0]);
                }
            }
        }
    }

    /// <summary>
    /// 关卡胜利后多余步长转化成特效
    /// </summary>
    /// <returns>The bomb level complete.</returns>
    /// <param name="position">Position.</param>
    /// <param name="bombType">Bomb type.</param>
    /// <param name="typeID">Type I.</param>
    public GameObject AddBombLevelComplete(Vector3 position, BombType bombType, int typeID)
    {

        GameObject bomballObj = bombPools.GetObject((int)bombType - 1);
        bomballObj.transform.parent = this.elementLayer.transform;
        bomballObj.transform.position = position;
        GIElement gElem = bomballObj.GetComponent<GIElement>();
        CRGBombs bomb = bomballObj.GetComponent<CRGBombs>();
        bomb.isNewBomb = true;
        gElem.animatorCtrl.PlayAnimation("Idle", "animation/Idle");

        bomb.ReSetVarible();
        if (bomb.IsPassiveBomb())
        {
            gElem.gElement.InitElement(typeID);
        }
        else
        {
            gElem.gElement.InitElement(0);
        }
        newBombList.Add(bomb);
        return bomballObj;
    }

    /// <summary>
    /// 步数转化成特效
    /// </summary>
    private void LevelResultProcessCreatBombs()
    {
        bombDuration += Time.deltaTime;
        if (bombDuration < 0.25f)
        {
            return;
        }
        int nScore = CRMrgGameTask.Instance.totleCount;
        List<GIElement> eList;
        GetCanChangeToBombElement(out eList);
        // The number of conversions is limited by the number of basic elements. Extra moves are
        // not converted.
        if (nScore > eList.Count)
        {
            nScore = eList.Count;
        }

        if (nScore > 0)
        {
            int i = Random.Range(0, eList.Count);
            GIElement g = eList[i];
            int r = g.row;
            int c = g.column;

            List<GIElement> cList = elements[r][c];
            int j = 0;

            CRMrgGameTask.Instance.totleCount--;
            if (CRMrgGameTask.Instance.totleCount <= j)
            {
                CRMrgGameTask.Instance.totleCount = j;
            }

            CRMrgGameTask.Instance.SetSlideCount();
            BombType[] types = { BombType.Hor, BombType.Ver, BombType.Area };
            BombType bombType = types[Random.Range(0, types.Length)];
            RectTransform rTransform = CRMrgGameTask.Instance.countText.GetComponent<RectTransform>();
            int typeIndex = 0;
            if (g.gElement)
            {
                typeIndex = g.gElement.typeIndex;
            }
            GameObject bombObj = AddBombLevelComplete(rTransform.position, bombType, typeIndex);
            bombObj.GetComponent<CRGElement>().SetSortingOrder(50);
            CRGBombs script = bombObj.GetComponent<CRGBombs>();
            script.DoMoveAfterResultCreateBomb(g.transform.position, "SetBombAfterResult");
            bombList.Add(bombObj.GetComponent<GIElement>());
            // The grid entry is swapped right away, so the next pass does not pick the same cell
            // again.
            cList.RemoveAt(0);
            g.DeleteElement();
            g.ChangeToBombAtEnd(0.25f);

            AddGElement(r, c, bombObj.GetComponent<GIElement>());

            bombDuration = 0f;
            eList.RemoveAt(i);

            // The bomb made from the last convertible move is flagged lastResultBomb.
            if (nScore == 1)
            {
                script.lastResultBomb = true;
            }
        }
        else
        {
            if (bombList.Count == 0)
            {
                GameState = 4;
            }
            else
            {
                resultStep = 2;
                bombing = true;
            }
        }
    }

    /// <summary>
    /// 爆炸
    /// </summary>
    private void LevelResultProcessBombing()
    {
        bombDuration += Time.deltaTime;
        if (bombDuration < 1.2f)
        {
            return;
        }

        bombDuration = 0f;
        // May be Bomb to bomb now.
        if (elemBreakTrans || magicBreakTrans || bombBreakTrans || breakTransNum > 0)
        {
            return;
        }

        if (bombList.Count == 0)
        {
            completeResult = true;
            isLevelResult = false;
        }
        else
        {
            for (int i = bombList.Count - 1; i >= 0; i--)
            {
                int index = i;
                GIElement elem = bombList[i];
                if (elem)
                {
                    CRGBombs bomb = elem.GetComponent<CRGBombs>();
                    if (bomb)
                    {
                        bomb.isbombing = true;
                    }
                }
            }
            bombList.Clear();
        }
    }

    /// <summary>
    /// 复活
    /// </summary>
    public void ResurrectionSuccess()
    {
        addLifeSuccess = true;
        AddCounterProcess();
        GMapAnalysis.Instance.DoAnalysis(3);
        // 道具生成炸弹
        BrProp[] props = BridgeMgr.Instance.UIBridgeImp.GetProps();
        if (props != null)
        {
            for (int i = 0; i < props.Length; i++)
            {
                // Each revive boost is applied once per unit owned.
                for (int j = 0; j < props[i].propNum; j++)
                {
                    if (props[i].propId == BrPropId.ABombHV1)
                    {
                        ChangeRandomElemToBomb(Random.value < 0.5 ? BombType.Hor : BombType.Ver);
                    }
                    else if (props[i].propId == BrPropId.ABombArea)
                    {
                        ChangeRandomElemToBomb(BombType.Area);
                    }
                    else if (props[i].propId == BrPropId.ABombColors)
                    {
                        ChangeRandomElemToBomb(BombType.Rainbow);
                    }
                    
                }
            }
        }
    }
    /// <summary>
    /// 时间结束处理
    /// </summary>
    public void PopAddCounter()
    {
        isCounterOver = true;
        brGameState = BrGameState.Over;
        BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
        GUtils.DoFairyAnim(FairyAnimType.Lose);
    }

    /// <summary>
    /// 处理重生（加步数）
    /// </summary>
    public void AddCounterProcess()
    {
        int extraStep = BridgeMgr.Instance.UIBridgeImp.GetRebornExtraStep();
        if (extraStep > 0)
        {
            CRMrgGameTask.Instance.totleCount += extraStep;
            CRMrgGameTask.Instance.SetSlideCount();
        }
        isCounterOver = false;
    }

    /// <summary>
    /// 关卡开始使用道具
    /// </summary>
    /// <param name="isReal">If set to <c>true</c> is real.</param>
    private void SetPotionProcess(bool isReal, bool isActivity = false)
    {
        float delay = 0f;
        BrProp[] props = isActivity ? BridgeMgr.Instance.UIBridgeImp.GetActivityProps() : BridgeMgr.Instance.UIBridgeImp.GetProps();

        if (props != null)
        {
            List<GIElement> changedList = new List<GIElement>();

            for (int i = 0; i < props.Length; i++)
            {
                BrPropId propId = props[i].propId;
                for (int j = 0; j < props[i].propNum; j++)
                {
                    switch (propId)
                    {
                        case BrPropId.BombHV2:
                            if (isReal)
                            {
                                if (isActivity)
                                {
                                    delay = 0.5f;
                                }
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Hor, changedList, delay);
                                GameObject bombObj1 = ChangeRandomElemToBomb(BombType.Ver, changedList, delay);
                                if (isActivity)
                                {
                                    FlyActivityBomb(bombObj0, delay);
                                    FlyActivityBomb(bombObj1, delay);
                                }
                            }
                            break;
                        case BrPropId.BombArea2:
                            if (isReal)
                            {
                                if (isActivity)
                                {
                                    delay = 0.5f;
                                }
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Area, changedList, delay);
                                GameObject bombObj1 = ChangeRandomElemToBomb(BombType.Area, changedList, delay);
                                if (isActivity)
                                {
                                    FlyActivityBomb(bombObj0, delay);
                                    FlyActivityBomb(bombObj1, delay);
                                }
                            }
                            break;
                        case BrPropId.BombColors:
                            if (isReal)
                            {
                                if (isActivity)
                                {
                                    delay = 0.5f;
                                }
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Rainbow, changedList, delay);
                                if (isActivity)
                                {
                                    FlyActivityBomb(bombObj0, delay);
                                }
                            }
                            break;

                        case BrPropId.InfiBombHV2:
                            if (!GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(propId)))
                            {
                                if (isReal)
                                {
                                    if (isActivity)
                                    {
                                        delay = 0.5f;
                                    }
                                    GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Hor, changedList, delay);
                                    GameObject bombObj1 = ChangeRandomElemToBomb(BombType.Ver, changedList, delay);
                                    if (isActivity)
                                    {
                                        FlyActivityBomb(bombObj0, delay);
                                        FlyActivityBomb(bombObj1, delay);
                                    }
                                }
                                else
                                {
                                    // 特权优先
                                    infiProps.Add(propId);
                                }
                            }
                            break;
                        case BrPropId.InfiBombArea2:
                            if (!GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(propId)))
                            {
                                if (isReal)
                                {
                                    if (isActivity)
                                    {
                                        delay = 0.5f;
                                    }
                                    GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Area, changedList, delay);
                                    GameObject bombObj1 = ChangeRandomElemToBomb(BombType.Area, changedList, delay);
                                    if (isActivity)
                                    {
                                        FlyActivityBomb(bombObj0, delay);
                                        FlyActivityBomb(bombObj1, delay);
                                    }
                                }
                                else
                                {
                                    infiProps.Add(propId);
                                }
                            }

                            break;
                        case BrPropId.InfiBombColors:
                            if (!GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(propId)))
                            {
                                if (isReal)
                                {
                                    if (isActivity)
                                    {
                                        delay = 0.5f;
                                    }
                                    GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Rainbow, changedList, delay);
                                    if (isActivity)
                                    {
                                        FlyActivityBomb(bombObj0, delay);
                                    }
                                }
                                else
                                {
                                    infiProps.Add(propId);
                                }
                            }

                            break;
                        case BrPropId.InfiLife:
                            if (!GUtils.IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(propId)) && !isReal)
                            {
                                infiProps.Add(propId);
                            }
                            break;
                        case BrPropId.WinningBombSmall:
                            if (isReal)
                            {
                                delay = 0.5f;
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.Squib, changedList, delay);
                                FlyActivityBomb(bombObj0, delay);
                            }
                            break;
                        case BrPropId.WinningBombH:
                            if (isReal)
                            {
                                delay = 0.5f;
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.ActHor, changedList, delay);
                                FlyActivityBomb(bombObj0, delay);
                            }
                            break;
                        case BrPropId.WinningBombV:
                            if (isReal)
                            {
                                delay = 0.5f;
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.ActVer, changedList, delay);
                                FlyActivityBomb(bombObj0, delay);
                            }
                            break;
                        case BrPropId.WinningBombArea:
                            if (isReal)
                            {
                                delay = 0.5f;
                                GameObject bombObj0 = ChangeRandomElemToBomb(BombType.ActArea, changedList, delay);
                                FlyActivityBomb(bombObj0, delay);
                            }
                            break;
                        case BrPropId.WinningExtraStep1:
                            if (isReal)
                            {
                                delay = 0.4f;
                                IncreaseMove(delay, 1);
                            }
                            break;
                        case BrPropId.WinningExtraStep2:
                            if (isReal)
                            {
                                delay = 0.4f;
                                IncreaseMove(delay, 2);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        if (isReal && isActivity)
        {
            // Activity props start play themselves. Play begins 0.2 s after the last fly-in delay.
            StartCoroutine(_StartGame(delay + 0.2f));
        }
    }

    private void FlyActivityBomb(GameObject bombGO, float flyTime)
    {
        Vector3 startPos = new Vector3(-5f, 0f, 0f);
        Vector3 endPos = bombGO.transform.position;
        bombGO.transform.position = startPos;
        // The control points lie on the straight line at 30 % and 70 %, so the Bezier path is a
        // straight flight from the left edge.
        Vector3 pos0 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.3f, startPos.y + (endPos.y - startPos.y) * 0.3f, 0f);
        Vector3 pos1 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.7f, startPos.y + (endPos.y - startPos.y) * 0.7f, 0f);
        List<Vector3> loc = new List<Vector3>() { startPos, pos0, pos1, endPos };
        GUtils.RunBezier(bombGO, loc, flyTime);
    }

    private void IncreaseMove(float flyTime, int addMove)
    {
        string[] strs = { "Y", "G", "P", "R", "B", "O" };
        string str = strs[Random.Range(0, strs.Length)];
        Object res = ABMgr.Load("ActionPrefab/guangshu_" + str, typeof(GameObject));
        GameObject lightGO = (GameObject)GameObject.Instantiate(res);
        lightGO.transform.position = CRMrgGameTask.Instance.taskbg.transform.position;
        lightGO.GetComponent<CRParticleOrderSet>().order = 151;
        lightGO.transform.Find("guangshu").GetComponent<CRParticleOrderSet>().order = 152;
        Vector3 startPos = lightGO.transform.position;
        Vector3 endPos = CRMrgGameTask.Instance.countText.transform.position;
        Vector3 pos0 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.3f, startPos.y + (endPos.y - startPos.y) * 0.3f, 0f);
        Vector3 pos1 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.7f, startPos.y + (endPos.y - startPos.y) * 0.7f, 0f);
        List<Vector3> loc = new List<Vector3>() { startPos, pos0, pos1, endPos };
        GUtils.RunBezier(lightGO, loc, flyTime);
        // The light object is removed when it lands, and the coroutine adds the moves at that
        // moment.
        Destroy(lightGO, flyTime);

        StartCoroutine(_IncreaseMove(flyTime, addMove));
    }

    private IEnumerator _IncreaseMove(float delay, int addMove)
    {
        yield return new WaitForSeconds(delay);
        CRMrgGameTask.Instance.totleCount += addMove;
        CRMrgGameTask.Instance.SetSlideCount();
        iTween.ScaleTo(CRMrgGameTask.Instance.countText, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.15f, "easeType", "linear", "loopType", "none"));
        iTween.ScaleTo(CRMrgGameTask.Instance.countText, iTween.Hash("scale", Vector3.one * 1.0f, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", 0.15f));
    }

    private IEnumerator _StartGame(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameState = 1;

        // The board is checked right at start. A frozen start board is shuffled without the banner
        // animation.
        if (CheckFrozen(false))
        {
            ComleteBreakFrozen();
        }
    }

    public GameObject ChangeRandomElemToBomb(BombType bt, List<GIElement> changedList = null, float destroyDelay = 0f)
    {
        List<GIElement> tlist = GUtils.GetBasicElementList(true);
        if (tlist.Count > 0)
        {
            int i = Random.Range(0, tlist.Count);
            int r = tlist[i].row;
            int c = tlist[i].column;

            if (changedList != null)
            {
                bool found = false;
                // Up to 250 tries to find a cell away from earlier picks. The minimum distance
                // drops as k/50 (integer) grows: 5 for k < 50 down to 1 for k ≥ 200. The last try
                // is used even if it is too close.
                for (int k = 0; found == false && k < 250; k++)
                {
                    bool pass = true;
                    i = Random.Range(0, tlist.Count);
                    r = tlist[i].row;
                    c = tlist[i].column;
                    for (int j = 0; j < changedList.Count; j++)
                    {
                        Vector2 v0 = new Vector2(changedList[j].row, changedList[j].column);
                        Vector2 v1 = new Vector2(r, c);
                        float diff = 5f - (k / 50); // 尝试次数越多，要求的距离越小
                        if (Vector2.Distance(v0, v1) < diff)
                        {
                            pass = false;
                            break;
                        }
                    }
                    if (pass)
                    {
                        found = true;
                    }
                }
            }
            List<GIElement> cList = elements[r][c];
            GIElement g = cList[0];
            g.DeleteElement();
            Destroy(g.gameObject, destroyDelay);
            int typeIndex = g.gElement != null ? g.gElement.typeIndex : -1;
            GIElement gElem = GUtils.AddBombAnimation(g, bt, typeIndex);
            gElem.transform.position = seats[r][c].position;
            if (changedList != null)
            {
                changedList.Add(gElem);
            }
            return gElem.gameObject;
        }
        return null;
    }

    public List<GIElement> GetBasicListByNum(int num)
    {
        List<GIElement> list = new List<GIElement>();
        List<GIElement> tlist = GUtils.GetBasicElementList(true);
        for (int i = 0; i < num; i++)
        {
            if (tlist.Count > 0)
            {
                GIElement temp = tlist[Random.Range(0, tlist.Count)];
                list.Add(temp);
                tlist.Remove(temp);
            }
        }

        return list;

    }

    public void ChangeElemToBomb(GIElement elem, BombType bt)
    {
        elem.DeleteElement();
        Destroy(elem.gameObject, 0f);
        int typeIndex = elem.gElement != null ? elem.gElement.typeIndex : -1;
        GIElement gElem = GUtils.AddBombAnimation(elem, bt, typeIndex);
        gElem.transform.position = seats[elem.row][elem.column].position;
    }

    public void TimeModeBeginCounterAgain()
    {
    }

    public void TransProcess()
    {
        if (animateCount > 0)
        {
            return;
        }
        DoVanish();
    }

    /// <summary>  
    /// reset butterfly rise.
    /// </summary>
    public void ResetButtlyRise()
    {
        if (isResetButterflyRise)
        {
            for (int i = 0; i < butterflyList.Count; i++)
            {
                butterflyList[i].isRise = false;
                butterflyList[i].isNewFly = false;
            }
            isResetButterflyRise = false;
        }
    }
    /// <summary>
    /// Each in-game frame: input while paused (settled), settle steps otherwise. Nothing runs once
    /// moves or time are over.
    /// </summary>
    private void InGameProcess()
    {
        if (isCounterOver)
        {
            return;
        }
        if (bPaused)
        {
            userOperationProcese();
            return;
        }
        TransProcess();
    }
    // elmeent disappearatend.
    public void ExcuseDisappear()
    {
        // Levels 1 to 6 skip the finale and the tap-to-skip prompt.
        if (levelID > 6)
        {
            if (isLevelResult == false)
            {
                isLevelResult = true;
            }
            ShowTapSkip();
        }
        else
        {
            completeResult = true;
            isLevelResult = false;
        }

        if (fairyComp != null)
        {
            fairyComp.transform.localScale = Vector3.zero;
        }
        if (fairyBallGO != null)
        {
            fairyBallGO.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// 判断关卡结束
    /// </summary>
    private void LevelResutProcess()
    {
        // The settle loop keeps running during the finale, so bomb chains can clear.
        TransProcess();
        if (isLevelResult)
        {
            if (resultStep == 0)
            {
                bPaused = false;
                if (!bombing)
                {
                    // Phase 0 fires existing bombs one per settle, bottom rows first. When none
                    // are left, phase 1 converts moves.
                    LevelResultProcessExistBombs();
                    bombing = true;
                }
            }
            else if (resultStep == 1)
            {
                LevelResultProcessCreatBombs();
            }
            else if (resultStep == 2)
            {
                if (bombing)
                {
                    LevelResultProcessBombing();
                }
            }
        }
    }

    /// <summary>
    /// convers bombs
    /// </summary>
    private void LevelResultProcessExistBombs()
    {
        for (int row = 9; row >= 0; row--)
        {
            for (int column = 0; column < 9; column++)
            {

                List<GIElement> gList = elements[row][column];
                if (gList != null && gList.Count > 0)
                {
                    if (gList[0].IsBomb())
                    {
                        gList[0].GetComponent<CRGBombs>().isbombing = true;
                        BeginVanish();
                        return;
                    }
                }
            }
        }
        resultStep = 1;
    }

    /// <summary>
    /// winning process
    /// </summary>
    private void SetWinTransitPanel()
    {
        // Runs once per level. shouldShowWin is never set back.
        if (shouldShowWin)
        {
            shouldShowWin = false;
            StartCoroutine(_ShowTransitionPanel());
            if (isTutorialLevel)
            {
                PlayerPrefs.SetInt(GData.tutorialKey + levelID, 1);
            }
        }
    }

    private IEnumerator _ShowTransitionPanel()
    {
        yield return new WaitForSeconds(0.3f);
        // Each move left is worth 585 points. The bonus is added before the move-to-bomb finale
        // spends those moves.
        gameScore += CRMrgGameTask.Instance.totleCount * 585;
        CRMrgGameTask.Instance.scoreProcess.GameScoreProcess();
        // winning.
        GameState = 3;
        brGameState = BrGameState.Won;
        BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
        BridgeMgr.Instance.UIBridgeImp.StopMusic();
        BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[21]);
        BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[48]);
        ShowTransitionPanel(ExcuseDisappear);
        GUtils.DoFairyAnim(FairyAnimType.Win);
    }

    private void ShowTapSkip()
    {
        canSkip = true;
        CRMrgGameTask.Instance.tapSkipGO.SetActive(true);
        Component spineComp = CRMrgGameTask.Instance.tapSkipGO.transform.Find("spine").GetComponent("SkeletonGraphic");
        BridgeMgr.Instance.SpineBridgeImp.SG_SetAnimation(spineComp, 0, "animation_in", false);
        BridgeMgr.Instance.SpineBridgeImp.SG_AddAnimation(spineComp, 0, "animation_wait", true, 0f);
        iTween.MoveBy(CRMrgGameTask.Instance.propBg.gameObject, iTween.Hash("y", -5, "time", 1.2f, "easeType", "easeOutCubic", "loopType", "none"));
    }

    public void OnTapSkip()
    {
        // Skipping is ignored once the board has slid away.
        if (isLevelMoved == false)
        {
            GameState = 4;
        }
    }

    /// <summary>
    /// 移动动画
    /// </summary>
    private void LevelMoveRight()
    {
        isLevelMoved = true;
        if (CRMrgGameTask.Instance.tapSkipGO.activeSelf)
        {
            Component spineComp = CRMrgGameTask.Instance.tapSkipGO.transform.Find("spine").GetComponent("SkeletonGraphic");
            BridgeMgr.Instance.SpineBridgeImp.SG_SetAnimation(spineComp, 0, "animation_out", false);
        }
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    List<GIElement> gList = elements[row][column];
                    if (gList != null && gList.Count > 0)
                    {
                        for (int i = 0; i < gList.Count; i++)
                        {
                            Patrol patr = gList[i].gameObject.GetComponent<Patrol>();
                            if (patr != null)
                            {
                                Destroy(patr);
                            }
                        }
                    }
                }
            }
        }

        // The board and its bars slide 10 units right over 1.6 s. Patrol components are removed
        // first so elements stop moving on their own.
        float moveValue = 10.0f;
        float moveTime = 1.6f;
        iTween.MoveBy(levelGO, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));
        iTween.MoveBy(CRMrgGameTask.Instance.taskbg.gameObject, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));
        iTween.MoveBy(CRMrgGameTask.Instance.propBg.gameObject, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));
        iTween.MoveBy(CRMrgGameTask.Instance.guidePropBg, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));

        if (GUtils.IsClassicMode())
        {
            iTween.MoveBy(CRMrgGameTask.Instance.classicTop.gameObject, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));
            iTween.MoveBy(CRMrgGameTask.Instance.classicBottom.gameObject, iTween.Hash("x", moveValue, "time", moveTime, "easeType", "easeOutCubic", "loopType", "none"));
        }
    }

    // End...
    public void ShowTaskDisappear()
    {
        spadeCover.SetActive(false);
        if (isTutorialLevel)
        {
            tutorialStatus = 1;
            GameState = -1;
        }
        else
        {
            tutorialStatus = 2;
            GameState = 0;
        }
    }

    void Update()
    {
        // A shuffle in progress or an open dialog stops all per-frame logic, including the
        // TimeScore clock.
        if (resetMap)
        {
            return;
        }
        if (isGamePause)
        {
            return;
        }
        if (GameState == 1)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.QuitGame);
            }
        }

        if (GameState == -3)
        {
            brGameState = BrGameState.Prepare;
            BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
            GameState = 100;
        }
        else if (GameState == -1)
        {
            TutorialProcess();
        }
        else if (GameState == 0)
        {
            if (shouldSetPotionUI)
            {
                shouldSetPotionUI = false;
                BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.ProcessProps);
            }
            if (shouldSetPotion)
            {
                shouldSetPotion = false;
                SetPotionProcess(true);
                SetPotionProcess(true, true);
            }
        }
        else if (GameState == 1 || GameState == -2)
        {
            InGameProcess();
            fairyTimer += Time.deltaTime;
            if (fairyTimer >= 7.5f)
            {
                fairyTimer = 0.0f;
                GUtils.DoFairyAnim(FairyAnimType.Special);
            }

            //判断是否是经典模式、显示进度条
            BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
            if (playModel == BrPlayModel.TimeScore)
            {
                if (!isCounterOver)
                {
                    if (CRMrgGameTask.Instance.canUpdateProgress)
                    {
                        // The TimeScore clock runs only while canUpdateProgress is set. It is
                        // paused during refills and dialogs.
                        CRMrgGameTask.Instance.curRemainNum = Mathf.Max(CRMrgGameTask.Instance.curRemainNum - Time.deltaTime, 0.0f);
                        CRMrgGameTask.Instance.gotCtrlTimer += Time.deltaTime;
                        // The gotCtrl counters reset every 20 s of play.
                        if (CRMrgGameTask.Instance.gotCtrlTimer >= 20f)
                        {
                            CRMrgGameTask.Instance.gotCtrlTimer = 0f;
                            CRMrgGameTask.Instance.gotCtrlNum = 0;
                        }
                        CRMrgGameTask.Instance.sampleTimer += Time.deltaTime;
                        bool inSampling = CRMrgGameTask.Instance.sampleID < CRMrgGameTask.Instance.sampleList.Count;
                        if (inSampling)
                        {
                            float sampleTime = 0f;
                            // Sample points are cumulative. Example: intervals {10, 15} fire at 10
                            // s and 25 s. sampleID is expected to stay within sampleList, since
                            // the check comes before the index.
                            for (int i = 0; i <= CRMrgGameTask.Instance.sampleID; i++)
                            {
                                sampleTime += CRMrgGameTask.Instance.sampleList[i];
                            }
                            if (CRMrgGameTask.Instance.sampleTimer >= sampleTime)
                            {
                                CRMrgGameTask.Instance.sampleID++;
                                CRMrgGameTask.Instance.SampleScoreProcess();
                            }
                        }
                    }
                    // 如果经典收集目标为0了，则刷新预计得分（*系数变化）
                    if (CRMrgGameTask.Instance.curRemainNum <= 0f && CRMrgGameTask.Instance.curGotNum > 0)
                    {
                        CRMrgGameTask.Instance.curTotalNum = CRMrgGameTask.Instance.curGotNum;
                        CRMrgGameTask.Instance.curRemainNum = CRMrgGameTask.Instance.curGotNum;
                        CRMrgGameTask.Instance.curGotNum = 0;
                        CRMrgGameTask.Instance.curFillNum = 0;
                        CRMrgGameTask.Instance.scoreFactor++;
                        CRMrgGameTask.Instance.gotNumText.text = "+" + GUtils.GetTimeString(0f);

                        canTouch = false;
                        CRMrgGameTask.Instance.canUpdateProgress = false;
                        ShowScoreFactor(CRMrgGameTask.Instance.scoreFactor);
                    }
                    if (CRMrgGameTask.Instance.curRemainNum > 0f)
                    {
                        if (CRMrgGameTask.Instance.canUpdateProgress)
                        {
                            TimeScoreUpdateProgress();
                        }
                    }
                    else
                    {
                        // Time is up: the end bonus waits until the board is settled.
                        if (bPaused)
                        {
                            ClassicResetProp();
                            if (judgeClassicBonus)
                            {
                                judgeClassicBonus = false;
                                if (ShouldClassicBonus())
                                {
                                    ShowTimeModeBonus();
                                }
                                else
                                {
                                    showTimeModeBonusEnd = true;
                                }
                            }
                            if (showTimeModeBonusEnd)
                            {
                                ClassicBonusProcess();
                            }
                        }
                    }
                }
            }
        }
        else if (GameState == 2)
        {
            SetWinTransitPanel();
        }
        else if (GameState == 3)
        {
            LevelResutProcess();
        }
        else if (GameState == 4)
        {
            GetStartDisAppearPosAtGameOver();
        }
        else if (GameState == 5)
        {
            GameDisappearAtEnd();
        }
        else if (GameState == 1000)
        {
            // After the booster tutorial, play goes on until the board settles, then returns to
            // the prepare state.
            InGameProcess();
            if (bPaused)
            {
                GameState = 0;
            }
        }
    }

    private void TimeScoreUpdateProgress()
    {
        // Fill is remaining time over 60 s, and the label moves along a 490-unit bar. Example: 30
        // s gives 0.5 and x = 0.
        float tempCtrl = CRMrgGameTask.Instance.curRemainNum / 60f;
        float uiPosX = (tempCtrl * 2f - 1f) * 245f;
        CRMrgGameTask.Instance.bottomProgress.fillAmount = tempCtrl;
        CRMrgGameTask.Instance.remainNumText.transform.parent.localPosition = new Vector3(uiPosX, 0, 0);
        CRMrgGameTask.Instance.remainNumText.text = GUtils.GetTimeString(CRMrgGameTask.Instance.curRemainNum);
    }

    private void AddSpadeAndMagicAnimation(GIElement element, bool isMagic)
    {
        Object res = ABMgr.Load("ActionPrefab/langtou", typeof(GameObject));
        GameObject spadeObj = (GameObject)GameObject.Instantiate(res, element.transform.parent.transform);
        spadeObj.transform.position = element.transform.position;
        spadeObj.GetComponentInChildren<Animator>().Play("langtou2");
        // Update(0) applies the first frame at once, so the hammer does not show in its default
        // pose for one frame.
        spadeObj.GetComponentInChildren<Animator>().Update(0.0f);
        spadeObj.GetComponentInChildren<CRHammerAniCtrl>().spadeElemet = element;

        Destroy(spadeObj, 2f);
    }

    public void OnSetting()
    {
        if (GameState != 1)
        {
            return;
        }
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
        ShowPausePanel();
    }

    private void UseSpadeProcess()
    {
        if (addSpadeSpine || isGuideProp)
        {
            addSpadeSpine = false;
            Vector3 touch = Input.mousePosition;
            if (!isEditor)
            {
                touch = Input.GetTouch(0).position;
            }
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(touch);
            Vector3 pos = mousePosition;
            int row, column;
            GUtils.CalcIndex(ref pos, out row, out column);
            bool canUse = false;
            List<GIElement> gList = null;
            if (row >= 0 && row < 10 && column >= 0 && column < 9)
            {
                gList = elements[row][column];
                // In the booster tutorial only the scripted cell is accepted.
                canUse = gList != null && gList.Count > 0 && gList[0].canDisBySpade;
                if (isGuideProp)
                {
                    canUse = row == guidePropRow && column == guidePropCol;
                }
            }
            if (canUse)
            {
                BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[11]);
                SendPlayingEvent();
                isUsingProp = true;
                if (GUtils.IsPropInfi(BrPropId.GHammer) == false)
                {
                    BridgeMgr.Instance.UIBridgeImp.UseProp(BrPropId.GHammer);
                }
                AddSpadeAndMagicAnimation(gList[0], false);

                TimeModeBeginCounterAgain();
                if (isGuideProp)
                {
                    tutorialTimes++;
                    ResetPropBombType();
                    Destroy(fingerGO);
                    fingerGO = null;
                    isGuideProp = false;
                }
                fillRule.IncreaseGaps();
                // The hammer holds the settle loop for three passes while its animation plays.
                waitingNum = 3;
            }
            else if (!isGuideProp)
            {
                isUseSpade = false;
                GUtils.RefreshProps();
            }
            if (!isGuideProp)
            {
                UseSpadeEffect(false);
            }
        }
    }

    private void UsePropProcess()
    {
        if (addMagicSpine || isGuideProp)
        {
            addMagicSpine = false;
            Vector3 touch = Input.mousePosition;
            if (isEditor == false)
            {
                touch = Input.GetTouch(0).position;
            }
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(touch);
            Vector3 pos = mousePosition;
            int row, column;
            GUtils.CalcIndex(ref pos, out row, out column);
            bool canUse = false;
            if (row >= 0 && row < 10 && column >= 0 && column < 9)
            {
                canUse = GUtils.CanUsePropInPos(row, column, propBombType);
                if (isGuideProp)
                {
                    canUse = row == guidePropRow && column == guidePropCol;
                }
            }

            if (canUse)
            {
                BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[19]);
                SendPlayingEvent();
                isUsingProp = true;
                if (propBombType == BombType.Hor)
                {
                    if (GUtils.IsPropInfi(BrPropId.GTrain) == false)
                    {
                        BridgeMgr.Instance.UIBridgeImp.UseProp(BrPropId.GTrain);
                    }
                }
                else if (propBombType == BombType.Ver)
                {
                    if (GUtils.IsPropInfi(BrPropId.GRocket) == false)
                    {
                        BridgeMgr.Instance.UIBridgeImp.UseProp(BrPropId.GRocket);
                    }
                }
                else if (propBombType == BombType.Area)
                {
                    if (GUtils.IsPropInfi(BrPropId.GBombArea) == false)
                    {
                        BridgeMgr.Instance.UIBridgeImp.UseProp(BrPropId.GBombArea);
                    }
                }
                else if (propBombType == BombType.Rainbow)
                {
                    if (GUtils.IsPropInfi(BrPropId.GBombColors) == false)
                    {
                        BridgeMgr.Instance.UIBridgeImp.UseProp(BrPropId.GBombColors);
                    }
                }
                List<GIElement> gList = elements[row][column];
                CreateBombByProp(gList[0], propBombType, row, column);
                if (isGuideProp)
                {
                    tutorialTimes++;
                    ResetPropBombType();
                    Destroy(fingerGO);
                    fingerGO = null;
                    isGuideProp = false;
                }
                // The area booster does not call IncreaseGaps.
                if (propBombType != BombType.Area)
                {
                    fillRule.IncreaseGaps();
                }

            }
            else if (!isGuideProp)
            {
                ResetPropBombType();
            }
            if (!isGuideProp)
            {
                UsePropBombEffect(false);
            }
        }
    }

    /// <summary>
    /// 特效
    /// </summary>
    /// <param name="elem">Element.</param>
    /// <param name="propBT">Property bt.</param>
    /// <param name="propRow">Property row.</param>
    /// <param name="propCol">Property col.</param>
    private void CreateBombByProp(GIElement elem, BombType propBT, int propRow, int propCol)
    {
        GMapAnalysis.Instance.DoAnalysis(3);
        if (propBT == BombType.Hor)
        {
            Invoke("PlayTrainSound", 0f);
            Object res = ABMgr.Load("ActionPrefab/huoche", typeof(GameObject));
            GameObject trainObj = (GameObject)GameObject.Instantiate(res, elementLayer.transform);
            trainObj.transform.position = new Vector3(0f, basePostion[propRow, propCol].y, 0f);
            float waiTime = 1.45f;
            Destroy(trainObj, waiTime);
            List<GIElement> cList = new List<GIElement>();
            for (int r = 0; r < 10; r++)
            {
                for (int c = 0; c < 9; c++)
                {
                    List<GIElement> gList = elements[r][c];
                    if (gList != null && gList.Count > 0)
                    {
                        GIElement g = gList[0];
                        if (g != null && r == propRow && !g.addedByBomb)
                        {
                            g.addedByBomb = true;
                            cList.Add(g);
                        }
                    }
                }
            }
            GUtils.SortCollectElement(cList);
            for (int i = 0; i < cList.Count; i++)
            {
                List<GIElement> tempList = new List<GIElement>();
                GIElement temp = cList[i];
                temp.vanishByType = BombVanishType.Row1;
                tempList.Add(temp);
                // Cells are hit right to left, 0.07 s apart, following the train. Example: column
                // 8 at 0.1 s, column 0 at 0.66 s.
                float delay = 0.1f + (8 - temp.column) * 0.07f;

                VanishWithDelay(delay, tempList);
            }
            // Holds the settle loop until the effect ends. _TrainRocketVanishEnd decrements it
            // after waiTime.
            breakTransNum++;
            StartCoroutine(_TrainRocketVanishEnd(waiTime));
        }
        else if (propBT == BombType.Ver)
        {
            Invoke("PlayRocketSound", 0.6f);
            Object res = ABMgr.Load("ActionPrefab/huojian", typeof(GameObject));
            GameObject rocketObj = (GameObject)GameObject.Instantiate(res, elementLayer.transform);
            rocketObj.transform.position = new Vector3(basePostion[propRow, propCol].x, 3f, 0f);
            float waiTime = 1.8f;
            Destroy(rocketObj, waiTime);
            List<GIElement> cList = new List<GIElement>();
            for (int r = 0; r < 10; r++)
            {
                for (int c = 0; c < 9; c++)
                {
                    List<GIElement> gList = elements[r][c];
                    if (gList != null && gList.Count > 0)
                    {
                        GIElement g = gList[0];
                        if (g != null && c == propCol && !g.addedByBomb)
                        {
                            g.addedByBomb = true;
                            cList.Add(g);
                        }
                    }
                }
            }
            GUtils.SortCollectElement(cList);
            for (int i = 0; i < cList.Count; i++)
            {
                List<GIElement> tempList = new List<GIElement>();
                GIElement temp = cList[i];
                temp.vanishByType = BombVanishType.Col1;
                tempList.Add(temp);
                // Cells are hit bottom to top after 0.7 s, 0.03 s apart. Example: row 9 at 0.7 s,
                // row 0 at 0.97 s.
                float delay = 0.7f + (9 - temp.row) * 0.03f;
                VanishWithDelay(delay, tempList);
            }
            breakTransNum++;
            StartCoroutine(_TrainRocketVanishEnd(waiTime));
        }
        else if (propBT == BombType.Rainbow)
        {
            Object res = ABMgr.Load("ActionPrefab/caitang", typeof(GameObject));
            GameObject propGO = (GameObject)GameObject.Instantiate(res, elementLayer.transform);
            propGO.transform.position = basePostion[propRow, propCol];
            Destroy(propGO, 1.9f); // 勺子飞向炸弹动画等待时间
            InstantiateBomb(elem, propBT, 0.7f);
            StartCoroutine(_DoCaitangAnim(propGO));
        }
        else if (propBT == BombType.Area)
        {
            StartCoroutine(_SetUsingProp(1.0f, false));

            if (GUtils.GetBasicElementList(true).Count >= 3)
            {
                // 随机位置出现炸弹，有飞行特效
                for (int i = 0; i < 3; i++)
                {
                    List<GIElement> tlist = GUtils.GetBasicElementList(true);
                    int k = Random.Range(0, tlist.Count);
                    int r = tlist[k].row;
                    int c = tlist[k].column;
                    List<GIElement> cList = elements[r][c];
                    GIElement g = cList[0];
                    g.DeleteElement();
                    g.animatorCtrl.PlayAnimation("vanish", "animation/candy");
                    // Seeds the three bombs. Each slot is then replaced: a random line bomb, an
                    // area bomb and a rainbow.
                    BombType[] types = { BombType.Squib, BombType.Ver, BombType.Area };
                    if (i == 0)
                    {
                        types[i] = Random.value < 0.5f ?
                            BombType.Hor : BombType.Ver;
                    }
                    else if (i == 1)
                    {
                        types[i] = BombType.Area;
                    }
                    else if (i == 2)
                    {
                        types[i] = BombType.Rainbow;
                    }
                    GIElement gelem = GUtils.AddBombAnimation(g, types[i]);
                    gelem.transform.position = CRMrgGameTask.Instance.PropObj[4].transform.position;
                    Vector3 pos = seats[r][c].position;
                    iTween.MoveTo(gelem.gameObject, iTween.Hash(
                            "position", pos,
                            "time", 0.5f,
                            "easeType", "easeOutCubic",
                            "loopType", "none"
                        ));
                }
                ResetPropBombType();
                CheckFrozen(false);
            }
        }
    }

    private void PlayTrainSound()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[47]);
    }

    private void PlayRocketSound()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(gameSound[46]);
    }

    private IEnumerator _DoCaitangAnim(GameObject propGO)
    {
        yield return new WaitForSeconds(0.8f);
        Animator animator = propGO.GetComponent<Animator>();
        animator.Play("caitang2");
        yield return new WaitForSeconds(0.8f);
        animator.Play("caitang3");
        yield return new WaitForSeconds(0.8f);
        isUsingProp = false;
    }

    public void VanishWithDelay(float delay, List<GIElement> vList, bool isEntire = false)
    {
        StartCoroutine(_VanishWithDelay(delay, vList, isEntire));
    }

    private IEnumerator _VanishWithDelay(float delay, List<GIElement> vList, bool isEntire)
    {
        yield return new WaitForSeconds(delay);
        GUtils.VanishChainProcess(vList, false, isEntire);
    }

    private IEnumerator _TrainRocketVanishEnd(float delay)
    {
        yield return new WaitForSeconds(delay);
        ResetPropBombType();
        // 特殊处理敲打消除
        isElementVanished = true;
        checkVanishTimes = 0;
        waitingNum = 1;
        BeginVanish();
        breakTransNum--;
        isUsingProp = false;
    }

    private void InstantiateBomb(GIElement elem, BombType propBT, float delay = 0f)
    {
        StartCoroutine(_InstantiateBomb(elem, propBT, delay));
    }

    private IEnumerator _InstantiateBomb(GIElement elem, BombType propBT, float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject bombObj = bombPools.GetObject((int)propBT - 1);
        bombObj.transform.position = elem.transform.position;
        bombObj.transform.parent = this.elementLayer.transform;
        CRGBombs bombScript = bombObj.GetComponent<CRGBombs>();
        bombScript.ReSetVarible();
        bombScript.replaceElement = elem;
        bombScript.EndScaleThenMove();
    }

    private IEnumerator _SetUsingProp(float delay, bool isUsing)
    {
        yield return new WaitForSeconds(delay);
        isUsingProp = isUsing;
    }

    public void ResetPropBombType()
    {
        propBombType = BombType.Not;
        if (isGuideProp)
        {
            GUtils.RefreshProps();
            spadeCover.SetActive(false);
            CRMrgGameTask.Instance.guidePropObj[guidePropID - 1].transform.parent.parent.gameObject.SetActive(false);
            CRMrgGameTask.Instance.guidePropObj[guidePropID - 1].transform.parent.gameObject.SetActive(false);
            // After the last scripted booster step, a normal turn runs in state 1000 a second
            // later.
            if (tutorialTimes == tutorialCount)
            {
                StartCoroutine(_SetGameState(1.0f, 1000));
                tutorialStatus = 2;
            }
        }
        else
        {
            GUtils.RefreshProps();
        }
    }

    private IEnumerator _SetGameState(float delay, int state)
    {
        yield return new WaitForSeconds(delay);
        GameState = state;
    }

    /// <summary>
    /// 处理触摸阶段逻辑
    /// </summary>
    private void userOperationProceseEditor()
    {
        // Check exchange status.
        if (isUseSpade)
        {
            if (Input.GetMouseButtonDown(0))
            {
                UseSpadeProcess();
            }
        }
        else if ((int)propBombType != 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                UsePropProcess();
            }
        }
        else
        {
            remindProcess();
            if (!canTouch)
            {
                return;
            }
            if (isFairyReleasing)
            {
                return;
            }
            // Touch-begen.
            if (Input.GetMouseButtonDown(0))
            {
                TouchBegan();
            }
            else if (Input.GetMouseButton(0))
            {
                TouchMove();
            }

            // TouchEnd.
            if (Input.GetMouseButtonUp(0))
            {
                float diff = Time.time - touchTime;
                // A tap is a release within 0.15 s with no swap. Longer presses reset the touch.
                if (!isMoved && diff < 0.15f)
                {
                    TouchNormalProcess();
                }
                else
                {
                    SetTouchRecover();
                }
            }
        }
    }

    public void SetTouchRecover()
    {
        touchTime = 0f;
        touchBeganPos = Vector3.zero;
        isMoved = false;
        isBeginTouch = false;
    }

    /// <summary>
    /// 处理触摸阶段逻辑
    /// </summary>
    private void userOperationProceseDevice()
    {
        // Check exchange status.
        if (isUseSpade)
        {
            // Touch-begen.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    UseSpadeProcess();
                }
            }
        }
        else if ((int)propBombType != 0)
        {
            // Touch-begen.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    UsePropProcess();
                }
            }
        }
        else
        {
            remindProcess();
            if (!canTouch)
            {
                return;
            }
            if (isFairyReleasing)
            {
                return;
            }
            // Touch-begen.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    TouchBegan();
                }
            }

            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    TouchMove();
                }
            }

            // TouchEnd.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    float diff = Time.time - touchTime;
                    if (!isMoved && diff < 0.15f)
                    {
                        TouchNormalProcess();
                    }
                    else
                    {
                        // On device a long press clears the touch but leaves isMoved as it is.
                        touchTime = 0f;
                        touchBeganPos = Vector3.zero;
                        isBeginTouch = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 判断是哪个平台，分别用不同的方法处理触摸事件
    /// </summary>
    private void userOperationProcese()
    {
        // Input is ignored while the tutorial runs its own logic.
        if (canLogicInTutorial == true)
        {
            return;
        }
        if (isEditor)
        {
            userOperationProceseEditor();
        }
        else
        {
            userOperationProceseDevice();
        }
    }
    /// <summary>
    /// 播放动画
    /// </summary>
    void LateUpdate()
    {
        // Animations queued this frame start together. bInteractive stays false until each calls
        // OnAnimateDone.
        if (animates.Count > 0)
        {
            bInteractive = false;
            animateCount = animates.Count;
            for (int i = 0; i < animates.Count; i++)
            {
                animates[i].execute(gameObject, "OnAnimateDone");
            }
            animates.Clear();
        }
    }

    /// <summary>
    /// Game end. Moves to 5 and then 6 in one call, reports Balance, and slides the board away.
    /// </summary>
    private void GetStartDisAppearPosAtGameOver()
    {
        GameState = 5;
        bombDuration = 0f;
        GameDisappearAtEnd();
        SetStarAndLevel();
        LevelMoveRight();
    }

    public void SetStarAndLevel()
    {
    }

    /// <summary>
    /// 游戏结束处理
    /// </summary>
    private void GameDisappearAtEnd()
    {
        GameState = 6;

        brGameState = BrGameState.Balance;
        BridgeMgr.Instance.UIBridgeImp.OnGameEvent(BrGameEvent.StateChanged);
    }

    /// <summary>
    /// 消除铲子动画
    /// </summary>
    /// <param name="isUse">If set to <c>true</c> is use.</param>
    private void UseSpadeEffect(bool isUse)
    {
        if (isGuideProp == false)
        {
            spadeCover.SetActive(isUse);
        }

        if (isUse)
        {
            propRenderers.Clear();
            for (int r = 9; r >= 0; r--)
            {

                for (int c = 0; c < 9; c++)
                {
                    Transform seat = seats[r][c];
                    if (seat != null)
                    {
                        bool areaCan = GUtils.CanUseSpadeInPos(r, c);
                        if (isGuideProp)
                        {
                            areaCan = (r == guidePropRow && c == guidePropCol);
                            fingerGO.transform.position = seats[guidePropRow][guidePropCol].position + new Vector3(0.7f, 0f, 0f);
                        }

                        if (areaCan)
                        {
                            List<GIElement> gList = elements[r][c];
                            for (int i = 0; i < gList.Count; i++)
                            {
                                if (gList[i].GetComponent<CRGWater>() == null)
                                {
                                    Renderer[] renderers = gList[i].GetComponentsInChildren<Renderer>();
                                    for (int j = 0; j < renderers.Length; j++)
                                    {
                                        AddToPropRenderers(renderers[j]);
                                    }
                                }
                            }

                            GIElement gFan = GUtils.GetWaterInPos(r, c);
                            if (gFan != null)
                            {
                                AddToPropRenderers(gFan.GetComponent<Renderer>());
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < propRenderers.Count; i++)
        {
            // Highlighting adds 200 orders above the cover, and turning it off takes them away
            // again. Both calls must be paired, or orders drift.
            propRenderers[i].sortingOrder += isUse ? 200 : -200;
        }
        if (!isUse)
        {
            propRenderers.Clear();
        }
    }

    /// <summary>
    /// 道具可用元素高亮
    /// </summary>
    /// <param name="isUse">If set to <c>true</c> is use.</param>
    private void UsePropBombEffect(bool isUse)
    {
        if (isGuideProp == false)
        {
            spadeCover.SetActive(isUse);
        }

        if (isUse)
        {
            propRenderers.Clear();
            for (int r = 9; r >= 0; r--)
            {

                for (int c = 0; c < 9; c++)
                {
                    Transform seat = seats[r][c];
                    if (seat != null)
                    {
                        bool areaCan = GUtils.CanUsePropInPos(r, c, propBombType);
                        if (isGuideProp)
                        {
                            areaCan = (r == guidePropRow && c == guidePropCol);
                            fingerGO.transform.position = seats[guidePropRow][guidePropCol].position + new Vector3(0.7f, 0f, 0f);
                        }

                        if (areaCan)
                        {
                            List<GIElement> gList = elements[r][c];
                            for (int i = 0; i < gList.Count; i++)
                            {
                                if (gList[i].GetComponent<CRGDwarf>() == null && gList[i].GetComponent<CRGWater>() == null)
                                {
                                    Renderer[] renderers = gList[i].GetComponentsInChildren<Renderer>();
                                    for (int j = 0; j < renderers.Length; j++)
                                    {
                                        AddToPropRenderers(renderers[j]);
                                    }
                                }
                            }

                            GIElement gFan = GUtils.GetWaterInPos(r, c);
                            if (gFan != null)
                            {
                                AddToPropRenderers(gFan.GetComponent<Renderer>());
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < flowerList.Count; i++)
            {
                CRGFlower g = flowerList[i];
                if (g.spawnType == SpawnType.BasicCandy || g.spawnType == SpawnType.ColorCandy)
                {
                    for (int k = 0; k < g.elemGOs.Count; k++)
                    {
                        AddToPropRenderers(g.elemGOs[k].GetComponent<Renderer>());
                    }
                }
            }
        }

        for (int i = 0; i < propRenderers.Count; i++)
        {
            propRenderers[i].sortingOrder += isUse ? 200 : -200;

        }
        if (!isUse)
        {
            propRenderers.Clear();
        }
    }

    /// <summary>
    /// 设置layer
    /// </summary>
    /// <param name="render">Render.</param>
    private void AddToPropRenderers(Renderer render)
    {
        // Duplicates are skipped, so a renderer does not get the 200 shift twice.
        if (!Utils.ArrayContains<Renderer>(propRenderers.ToArray(), render))
        {
            propRenderers.Add(render);
        }
    }

    /// <summary>
    /// 点击选择
    /// </summary>
    public void OnChangeBomb()
    {
        if (typeField.text.Length > 0 && colorField.text.Length > 0)
        {
            // Debug input. int.Parse throws on text that is not a number.
            toBombType = int.Parse(typeField.text);
            toBombColor = int.Parse(colorField.text);
        }
    }

    /// <summary>
    /// 恢复选择（防止逻辑混乱）
    /// </summary>
    private void ResetChangeBomb()
    {
        toBombType = 0;
        toBombColor = 0;
        typeField.text = string.Empty;
        colorField.text = string.Empty;
    }

    public void OnDifficulty()
    {
        dropDifficulty = !dropDifficulty;
        testText.text = dropDifficulty ? "Difficulty" : string.Empty;
    }

    public void OnTest()
    {
        logTransfer = !logTransfer;
    }

    /// <summary>
    /// 清除逻辑锁定
    /// </summary>
    private void ClearLogicLockElems()
    {
        // Check transfer is end like locked.
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    List<GIElement> gList = elements[row][column];
                    if (gList != null)
                    {
                        // Elements whose position no longer matches their cell are removed from
                        // it, and elements that are still locked are destroyed. Cells are scanned
                        // from the back so removal is safe.
                        for (int i = gList.Count - 1; i >= 0; i--)
                        {
                            GIElement g = gList[i];
                            if (g.transform != null)
                            {
                                Vector3 tv3 = g.transform.position;
                                int ir, ic;
                                GUtils.CalcIndex(ref tv3, out ir, out ic);
                                if (ir != row || ic != column)
                                {
                                    elements[row][column].Remove(g);
                                }
                                else
                                {
                                    if (g.isLogicLock)
                                    {
                                        Destroy(g.gameObject);
                                        elements[row][column].Remove(g);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public GameObject GetCandy(int index)
    {
        // Tracks how many of each colour are on the board. PutCandy decrements using the element's
        // current typeIndex.
        curElemsNum[index]++;
        GameObject candyGO = candyPool.GetObject(0);
        DestroyUselessComponent(candyGO);
        return candyGO;

    }

    /// <summary>
    /// 把元素放回池里
    /// </summary>
    /// <param name="candyGO">Candy GO.</param>
    public void PutCandy(GameObject candyGO)
    {
        int i = candyGO.GetComponent<CRGElement>().typeIndex;
        curElemsNum[i]--;
        DestroyUselessComponent(candyGO);
        candyPool.PutObject(candyGO, 0);
    }

    /// <summary>
    /// 销毁没有用的组件
    /// </summary>
    /// <param name="GO">Go.</param>
    private void DestroyUselessComponent(GameObject GO)
    {
        Patrol patr = GO.GetComponent<Patrol>();
        if (patr != null)
        {
            Destroy(patr);
        }
        ShakeElem shake = GO.GetComponent<ShakeElem>();
        if (shake != null)
        {
            Destroy(shake);
        }
        GO.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// 经典关进度条-所有关卡元素数目
    /// </summary>
    void CalcElemsNum()
    {
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    List<GIElement> gList = elements[row][column];
                    if (gList != null)
                    {
                        for (int i = 0; i < gList.Count; i++)
                        {
                            if (gList[i].gElement != null && !gList[i].IsBomb())
                            {
                                int index = gList[i].gElement.typeIndex;
                                if (index >= 0 && index < 7)
                                {
                                    curElemsNum[index]++;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 经典关进度条-得到关卡动态元素(留意程序性能)
    /// </summary>
    /// <returns>The dynamic elem I.</returns>
    public int GetDynamicElemID()
    {
        int totalScale = 0;
        List<int> easyList = GUtils.GetTargetIndexes(ref totalScale);
        int targetID = easyList[Random.Range(0, easyList.Count)];
        int curTotalNum = 0;
        for (int i = 0; i < curElemsNum.Length; i++)
        {
            curTotalNum += curElemsNum[i];
        }
        float[] eleScales = new float[7];
        float allScale = 0f;
        for (int i = 0; i < 7; i++)
        {
            // Example: 9 of 45 on board is a share of 0.2. With target 0.25 and thresholds {1.2,
            // 0.8, 0}, 0.2 ≥ 0.25×0.8 gives a weight of targetRatio × adjustRatio[1]. A colour
            // that meets no threshold gets weight 0.
            float cScale = (float)(curElemsNum[i]) / (float)(curTotalNum);
            float tScale = (float)(targetRatio[i]) / (float)(totalScale);
            for (int j = 0; j < lData.thresholdRatio.Length; j++)
            {
                if (cScale >= tScale * lData.thresholdRatio[j])
                {
                    eleScales[i] = targetRatio[i] * lData.adjustRatio[j];
                    break;
                }
            }
            allScale += eleScales[i];
        }
        float randValue = Random.value;
        float tempValue = 0f;
        for (int i = 0; i < eleScales.Length; i++)
        {
            tempValue += eleScales[i];
            if (tempValue / allScale >= randValue)
            {
                targetID = i;
                if (dropDifficulty && easyList.Count > 3)
                {
                    if (preElemIndexes[0] == i || preElemIndexes[1] == i)
                    {
                        easyList.Remove(preElemIndexes[0]);
                        easyList.Remove(preElemIndexes[1]);
                        if (easyList.Count > 0)
                        {
                            targetID = easyList[Random.Range(0, easyList.Count)];
                        }
                    }
                }
                else
                {
                    if (preElemIndexes[0] == i && preElemIndexes[1] == i)
                    {
                        easyList.Remove(i);
                        if (easyList.Count > 0)
                        {
                            targetID = easyList[Random.Range(0, easyList.Count)];
                        }
                    }
                }

                break;
            }
        }

        // 三个一样，则调整。
        if (preElemIndexes[0] == -1)
        {
            preElemIndexes[0] = targetID;
        }
        else if (preElemIndexes[1] == -1)
        {
            preElemIndexes[1] = targetID;
        }
        else
        {
            preElemIndexes[0] = preElemIndexes[1];
            preElemIndexes[1] = targetID;
        }

        return targetID;
    }

    /// <summary>
    /// 统计关卡有挤牛奶盒子的数量
    /// </summary>
    void GalcDropNum()
    {
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                Transform seat = seats[row][column];
                if (seat != null)
                {
                    List<GIElement> gList = elements[row][column];
                    if (gList != null)
                    {
                        for (int i = 0; i < gList.Count; i++)
                        {
                            CRGDrinkBottle drinkB = gList[i].GetComponent<CRGDrinkBottle>();
                            if (drinkB != null)
                            {
                                if (drinkB.dType == DrinkType.Apple)
                                {
                                    totalAppleNum++;
                                    curAppleNum++;
                                }
                                else if (drinkB.dType == DrinkType.Pear)
                                {
                                    totalPearNum++;
                                    curPearNum++;
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// 延迟执行
    /// </summary>
    /// <param name="delay">Delay.</param>
    /// <param name="func">Func.</param>
    public void DelayExecute(float delay, DelayFunc func)
    {
        StartCoroutine(_DelayExecute(delay, func));
    }

    private IEnumerator _DelayExecute(float delay, DelayFunc func)
    {
        yield return new WaitForSeconds(delay);
        if (func != null)
        {
            func();
        }
    }

    public void SubBreakTransNum()
    {
        breakTransNum--;
    }

    /// <summary>
    /// 显示暂停界面
    /// </summary>
    public void ShowPausePanel()
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject settingFrame = Object.Instantiate<GameObject>(prefabStopAndSettingsPanel);
        settingFrame.transform.SetParent(uicanvasGameObj.transform, false);
        settingFrame.GetComponent<CRStopAndSettingsPanel>().InitSetting(true);
    }

    public void ShowGuideSpinePanel(OnDialogDismiss callback = null)
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject settingFrame = Object.Instantiate<GameObject>(prefabGuideSpinePanel);
        settingFrame.transform.SetParent(uicanvasGameObj.transform, false);
        settingFrame.GetComponent<CRGuideSpinePanel>().guideType = lData.guideTypes[tutorialTimes];
        settingFrame.GetComponent<CRGuideSpinePanel>().delegateDismiss = callback;
    }

    public void ShowTransitionPanel(VoidCallBack closeCallfun)
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject settingFrame = Object.Instantiate(prefabTrasitionPanel);
        settingFrame.transform.SetParent(uicanvasGameObj.transform, false);
        settingFrame.GetComponent<CRTransitionScene>().close = closeCallfun;
    }

    /// <summary>
    /// 最后是否有奖励特效
    /// </summary>
    /// <returns><c>true</c>, if classic bonus was showd, <c>false</c> otherwise.</returns>
    private bool ShouldClassicBonus()
    {
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                List<GIElement> gList = elements[row][column];
                if (gList != null && gList.Count > 0)
                {
                    GIElement elem = gList[0];
                    if (elem.IsBomb())
                    {
                        return true;
                    }
                    else if (elem.IsCommon() && elem.gElement.elemNum > 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 炸弹转化
    /// </summary>
    /// <returns><c>true</c>, if n um  elem to bomb was changed, <c>false</c> otherwise.</returns>
    /// <param name="isFinal">If set to <c>true</c> is final.</param>
    private bool ChangeNumElemToBomb(bool isFinal)
    {
        bool readyToChange = false;
        for (int row = 0; row < 10; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                List<GIElement> gList = elements[row][column];
                if (gList != null && gList.Count > 0)
                {
                    GIElement elem = gList[0];
                    if (!elem.addedByBomb)
                    {
                        if (isFinal && elem.IsBomb())
                        {
                            readyToChange = true;
                            elem.GetComponent<CRGBombs>().isbombing = true;
                        }
                        else if (elem.IsCommon() && elem.gElement.elemNum > 0)
                        {
                            readyToChange = true;
                            elem.DeleteElement();
                            elem.animatorCtrl.PlayAnimation("vanish", "animation/candy");
                            BombType[] types1 = { BombType.ActHor, BombType.ActVer, BombType.ActArea };
                            BombType[] types2 = { BombType.Hor, BombType.Ver };
                            BombType[] types = isFinal ? types2 : types1;
                            BombType bombType = types[Random.Range(0, types.Length)];
                            GIElement bElem = GUtils.AddBombAnimation(elem, bombType);
                            if (isFinal)
                            {
                                bElem.GetComponent<CRGBombs>().isbombing = true;
                            }
                            // The board number count drops by the element's number.
                            CRMrgGameTask.Instance.boardElemNum -= elem.gElement.elemNum;
                        }

                    }
                }
            }
        }
        return readyToChange;
    }

    public void ShowTimeModeBonus(OnDialogDismiss callback = null)
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject settingFrame = Object.Instantiate(prefabTimeModeBonus);
        settingFrame.transform.SetParent(uicanvasGameObj.transform, false);
        settingFrame.GetComponent<CRTimeModeBonus>().delegateDismiss = callback;
    }

    public void ShowTimeModeScore(int score)
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject settingFrame = Object.Instantiate(prefabTimeModeScore);
        settingFrame.transform.SetParent(uicanvasGameObj.transform, false);
        settingFrame.GetComponent<CRTimeModeScore>().score = score;
    }

    /// <summary>
    /// 经典关得分倍数动画效果
    /// </summary>
    /// <param name="scoreFactor">Score factor.</param>
    public void ShowScoreFactor(int scoreFactor)
    {
        GameObject uicanvasGameObj = CanvasRect.gameObject;
        GameObject factorGO = Object.Instantiate(prefabScoreFactor);
        factorGO.transform.SetParent(uicanvasGameObj.transform, false);
        factorGO.transform.Find("factor").GetComponent<Text>().text = "*" + scoreFactor;
        float flyTime = 0.7f;
        float delay = 1f;
        Vector3 tarPos = CRMrgGameTask.Instance.scoreFactorText.transform.position;
        iTween.MoveTo(factorGO, iTween.Hash(
                "position", tarPos,
                "time", flyTime,
                "easeType", "easeOutCubic",
                "loopType", "none",
                "delay", delay
            ));
        iTween.ScaleTo(factorGO, iTween.Hash(
                "scale", Vector3.one * 0.1f,
                "time", flyTime - 0.2f,
                "easeType", "linear",
                "loopType", "none",
                "delay", delay + 0.2f
            ));
        // The popup flies in after 1 s over 0.7 s and is destroyed when it lands. The label pulse
        // is skipped while the label already has a tween.
        Destroy(factorGO, flyTime + delay);
        GameObject textGO = CRMrgGameTask.Instance.scoreFactorText.gameObject;
        iTween iTweenComp = textGO.GetComponent<iTween>();
        if (iTweenComp == null)
        {
            iTween.ScaleTo(textGO, iTween.Hash(
                    "scale", Vector3.one * 1.3f,
                    "time", 0.3f,
                    "easeType", "linear",
                    "loopType", "none",
                    "delay", flyTime + delay
                ));
            iTween.ScaleTo(textGO, iTween.Hash(
                    "scale", Vector3.one * 1.0f,
                    "time", 0.3f,
                    "easeType", "linear",
                    "loopType", "none",
                    "delay", flyTime + delay + 0.3f
                ));
        }

        StartCoroutine(_ScoreFactorFlyEnd(flyTime + delay));
    }

    private IEnumerator _ScoreFactorFlyEnd(float delay)
    {
        yield return new WaitForSeconds(delay);
        CRMrgGameTask.Instance.scoreFactorText.text = "*" + CRMrgGameTask.Instance.scoreFactor;
        ChangeNumElemToBomb(false);
        ClassicHaloEffect();

    }

    /// <summary>
    /// 辉光、进度条，经典模式的处理条件
    /// </summary>
    void ClassicHaloEffect()
    {
        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        Vector3 startPos = CRMrgGameTask.Instance.gotNumText.transform.position;
        Vector3 endPos = CRMrgGameTask.Instance.bottomProgress.transform.position;
        endPos = endPos - new Vector3(2.45f, 0f, 0f);
        // One halo per two seconds in TimeScore and one per item in DropCollect. Example: 36 s
        // makes 18 halos, 0.05 s apart.
        int initIncrease = playModel == BrPlayModel.TimeScore ? 2 : 1;
        int allNum = CRMrgGameTask.Instance.curTotalNum / initIncrease;
        int haloIndex = playModel == BrPlayModel.TimeScore ? 3 : 4;

        for (int i = 0; i < allNum; i++)
        {
            StartCoroutine(_ClassicHaloFly(i, 0.3f, haloIndex, startPos, endPos));
        }

        float iTotalTime = allNum * 0.05f + 0.3f;
        Object res = ABMgr.Load("ActionPrefab/E_line3", typeof(GameObject));
        CRMrgGameTask.Instance.lineEffectGO = (GameObject)(GameObject.Instantiate(res, CRMrgGameTask.Instance.classicBottom.transform));
        CRMrgGameTask.Instance.lineEffectGO.transform.position = endPos - new Vector3(0.6f, 0f, 0f);
        Transform p0 = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line1");
        Transform p1 = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line2");
        p0.localScale = new Vector3(0f, 0.5f, 1f);
        p1.localScale = new Vector3(0f, 0.5f, 1f);

        ParticleSystem.MainModule main0 = p0.GetComponent<ParticleSystem>().main;
        main0.startLifetime = iTotalTime;
        ParticleSystem.MainModule main1 = p1.GetComponent<ParticleSystem>().main;
        main1.startLifetime = iTotalTime;
        Destroy(CRMrgGameTask.Instance.lineEffectGO, iTotalTime);

        StartCoroutine(_ClassicResetTouch(iTotalTime));
    }

    private IEnumerator _ClassicHaloFly(int haloN, float flyTime, int haloIndex, Vector3 startPos, Vector3 endPos)
    {
        yield return new WaitForSeconds(haloN * 0.05f);
        GUtils.FlyHalo(flyTime, haloIndex, startPos, endPos);

        yield return new WaitForSeconds(flyTime);

        BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        int segNum = playModel == BrPlayModel.TimeScore ? 2 : 1;
        int initNum = playModel == BrPlayModel.TimeScore ? 60 : 20;
        // Each halo fills 2/60 of the bar (TimeScore) or 1/20 (DropCollect). The label moves
        // segment × 490 units.
        float segment = (float)segNum / (float)initNum;
        CRMrgGameTask.Instance.bottomProgress.fillAmount += segment;
        CRMrgGameTask.Instance.remainNumText.transform.parent.localPosition += new Vector3(segment * 245f * 2, 0f, 0f);

        if (playModel == BrPlayModel.TimeScore)
        {
            CRMrgGameTask.Instance.remainNumText.text = GUtils.GetTimeString(((haloN + 1) * segNum));
        }
        else if (playModel == BrPlayModel.DropCollect)
        {
            CRMrgGameTask.Instance.remainNumText.text = ((haloN + 1) * segNum).ToString();
        }

        if (CRMrgGameTask.Instance.lineEffectGO != null)
        {
            float value0a = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line1").localScale.x;
            float value0b = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line1").localScale.y;
            float value1a = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line2").localScale.x;
            float value1b = CRMrgGameTask.Instance.lineEffectGO.transform.Find("line2").localScale.y;
            float newValue0a = value0a + (segment * 5.4f);
            float newValue0b = value0b + (segment * 0.5f);
            float newValue1a = value1a + (segment * 5.3f);
            float newValue1b = value1b + (segment * 0.5f);
            CRMrgGameTask.Instance.lineEffectGO.transform.Find("line1").localScale = new Vector3(newValue0a, newValue0b, 1f);
            CRMrgGameTask.Instance.lineEffectGO.transform.Find("line2").localScale = new Vector3(newValue1a, newValue1b, 1f);
        }
    }

    private IEnumerator _ClassicResetTouch(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Input and the clock come back only after the last halo has landed.
        canTouch = true;
        CRMrgGameTask.Instance.canUpdateProgress = true;
        CRMrgGameTask.Instance.SetSlideCount();
    }
}
