/*
 * Sets up the level map scene and runs its start-up sequence of map tasks one after another. Awake
 * registers the singleton and preloads UI asset bundles. Start collects robot and friend portraits
 * for the level buttons, decides whether a level-up sequence should play, and fills the panel. It
 * then loads a PQueue with messages: check update and game launch when the map is entered from
 * start, otherwise the level-up steps and task notifications. HallItemStart and
 * OnMapTaskFinishedCallback both go through DeQueueDelay to take the next message, and OnPQMessage
 * runs the handler for its id. Each handler finishes by calling OnMapTaskFinishedCallback,
 * directly or through a callback it hands on, which moves the queue on again.
 */
using DG;
using Ixberex;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskMapLogic : MonoBehaviour, HallItemDelegate
{
    /// <summary>
    /// Asset tables searched by asset name through the Get...ByName lookups below; anims is only
    /// ever read at index 0.
    /// </summary>
    public Sprite[] featureSprite;
    public SkeletonDataAsset[] animationSpine;
    public RuntimeAnimatorController[] anims;
    public Font[] textFont;

    public GameObject buttonLayer;

    public GameObject itemIconText;
    public GameObject itemIcon;

    public GameObject petTimeBg;
    public Text petTimeText;
    public GameObject petOpenButton;

    public SaRank[] levelRanks;

    /// <summary>
    /// Highest reached level as read in Start; lastMaxLevel is the stored value from the previous
    /// visit, and comparing the two decides whether the level-up sequence plays.
    /// </summary>
    int curMaxLevel;
    int lastMaxLevel;
    List<UITask> tasks;
    public GameObject DisPanel;
    public GameObject RewardPanel;
    public GameObject PetButton;
    public GameObject petFinger;
    public GameObject guidancePre;
    public Sprite PetBgImage;
    /// <summary>
    /// Start-up queue of map tasks; each message pairs a TaskId with a TaskPriority and is handled
    /// in OnPQMessage.
    /// </summary>
    PQueue mapTaskQueue;
    /// <summary>
    /// The pending DeQueue coroutine, or null; DeQueueDelay checks it so only one dequeue is
    /// waiting at a time.
    /// </summary>
    Coroutine corTaskQueue;
    /// <summary>
    /// Holds the result of the last DeQueue call.
    /// </summary>
    bool handingTaskQueue;

    /// <summary>
    /// Portrait lookups keyed by level id (robots) or by the int-cast leaderboard score (friends);
    /// each stays null until a first entry is added, and that null is passed on to the level
    /// buttons.
    /// </summary>
    Dictionary<int, string> fixedRobotIcon;
    Dictionary<int, string> movingRobotIcon;
    Dictionary<int, string> fbFriendsIcon;

    public Transform uiContentTransform;

    [HideInInspector]
    public GameObject bottomBar;

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so Current is null outside this object's
    /// lifetime.
    /// </summary>
    static TaskMapLogic instance;

    /// <summary>
    /// Number of pet coin panels completed in this scene; scheduling stops once it reaches 2.
    /// </summary>
    public int getCoinTimes;

    TaskMapPanel m_pTaskMapPanel;

    public static TaskMapLogic Current
    {
        get
        {
            return instance;
        }
    }

    protected void Awake()
    {
        // New dialogs get their parent from UIDialog.currentParent, so it is set before any other
        // start-up work can open one.
        UIDialog.currentParent = uiContentTransform;

        instance = this;

        // Bundles preloaded as one batch; the daily task bundle is added only while that task is
        // open.
        List<string> list = new List<string>();
        list.Add(SaConst.kAssetBundlePublicUI);
        list.Add(SaConst.kAssetBundleMapUI);
        list.Add("unimapui");

        if (UITasksMgr.GetInstance().GetDailyTaskIsOpen())
        {
            list.Add(SaConst.kAssetBundleDailyTask);
        }

        // preload all the assets
        SaResourcesLoader.GetInstance().PreloadMutipleAssetBundles(list);
    }

    protected void Start()
    {

        tasks = UITasksMgr.GetInstance().GetAllUserTasks();
        // Low-end devices hide the reward panel, swap the pet button to a plain sprite at a fixed
        // size and position, and hide the pet tool counter by scaling it to zero.
        if(SaAppMgr.IsLowEndDevice())
        {
            RewardPanel.SetActive(false);
            PetButton.GetComponent<Image>().sprite = PetBgImage;
            PetButton.GetComponent<RectTransform>().sizeDelta =  new Vector2(152.0f, 153.0f);
            PetButton.GetComponent<RectTransform>().anchoredPosition =new Vector3(0,35,0);
            itemIcon.transform.localScale = Vector3.zero;
        }
     

        MapRobot[] mapRobots = MapRobotsMgr.Instance.Robots;
        // For each level only the last robot of each type keeps its picture, because later entries
        // overwrite earlier ones.
        foreach (MapRobot mapRobot in mapRobots)
        {
            if (mapRobot.type == MapRobotType.CurFixed)
            {
                if (fixedRobotIcon == null)
                {
                    fixedRobotIcon = new Dictionary<int, string>();
                }
                fixedRobotIcon[mapRobot.levelId] = mapRobot.picture;
            }

            if (mapRobot.type == MapRobotType.CurMoving)
            {
                if (movingRobotIcon == null)
                {
                    movingRobotIcon = new Dictionary<int, string>();
                }
                movingRobotIcon[mapRobot.levelId] =  mapRobot.picture;
            }
        }

        // Activity info is queried only when an accepted level above zero exists.
        if (UITaskStarsRanking.Current.GetAcceptedLevel() > 0)
        {
            SaActivityMgr.Instance.QueryInfo(UITaskStarsRanking.Current.GetAcceptedLevel());
        }

        //get leader board
        SaRank[] ranks = SaFBData.Current.GetFriendLeaderboardCache();
        if (ranks != null)
        {
            // Friends with equal integer scores share one key, so the last one seen wins; the
            // player's own uid is skipped so their face is not shown as a friend.
            foreach (SaRank rank in ranks)
            {
                if (fbFriendsIcon == null)
                {
                    fbFriendsIcon = new Dictionary<int, string>();
                }

                if (!SaFBData.Current.Account.uid.Equals(rank.uid))
                {
                    fbFriendsIcon[(int)rank.score] = rank.picture;
                }
            }
        }
        // Later leaderboard updates rebuild the friend portraits through OnLeaderBoard; the
        // handler is removed in OnDestroy.
        SaFBData.Current.eventFriendLeaderBoard += OnLeaderBoard;

        // Both values are read before SetLastMaxStageLevel below replaces the stored value, so the
        // comparison further down still sees the previous visit.
        lastMaxLevel = UIUserDatasMgr.GetLastMaxStageLevel();
        curMaxLevel = UIUserDatasMgr.getMaxStageLevel();
        m_pTaskMapPanel = transform.GetComponent<TaskMapPanel>();
        var panel = m_pTaskMapPanel;
        panel.lastMaxLevel = UIUserDatasMgr.GetLastMaxStageLevel();
        // Gives the panel a way to redraw friend portraits itself; the dictionaries it reads are
        // the fields filled above.
        panel.friendRefresh = initShowfirendIcon;
        panel.curNeedButtons = UIDatasMgr.GetInstance().GetAllMapButton();
        panel.mapInfoList = UIDatasMgr.GetInstance().GetAllMapInfo();

        // The counter shows the pet tools left for lastMaxLevel; with zero it is hidden by scaling
        // it to zero.
        if (UIUserDatasMgr.GetInstance().GetUserRemainPetTools(lastMaxLevel) != 0)
        {
            itemIconText.GetComponent<Text>().text = "" + UIUserDatasMgr.GetInstance().GetUserRemainPetTools(lastMaxLevel);
        }
        else
        {
			itemIcon.transform.localScale = Vector3.zero;
        }

        // A level-up plays only when the max level rose and the map was not entered from start.
        // Example: last 12, current 13 gives panel.curMaxLevel = getMaxStageLevel() - 1, and when
        // level 12 ended its stage the panel also starts one stage back, so the animation can move
        // forward.
        if (lastMaxLevel < curMaxLevel && !UIUserDatasMgr.GetInstance().GetMapIsEnterFromStart())
        {
            UIUserDatasMgr.SetLastMaxStageLevel(curMaxLevel);
            UIUserDatasMgr.SetShowLevelUpProcess(true);
            if (UIUserDatasMgr.CheckIsLastLevelOfStage(curMaxLevel - 1))
            {
                panel.currentMaxStage = UIUserDatasMgr.GetMaxStage() - 1;
            }
            else
            {
                panel.currentMaxStage = UIUserDatasMgr.GetMaxStage();
            }
            panel.curMaxLevel = UIUserDatasMgr.getMaxStageLevel() - 1;
        }
        else
        {
            // No level-up: the stored value is brought up to date and the panel starts at the real
            // current level and stage.
            UIUserDatasMgr.SetLastMaxStageLevel(curMaxLevel);
            panel.currentMaxStage = UIUserDatasMgr.GetMaxStage();
            panel.curMaxLevel = UIUserDatasMgr.getMaxStageLevel();
            UIUserDatasMgr.SetShowLevelUpProcess(false);
        }
        // Pet coin offers need the config switch, IAPNoAD, level 7 or more and fewer than 2 shown;
        // the first one is scheduled 15 to 30 whole seconds after start, since Random.Range on
        // ints excludes its upper bound of 31.
        if (SaGameConfig.GetOpenPetCoin() && DDJni.IsIAPNoAD() && UIUserDatasMgr.getMaxStageLevel() >= 7  && getCoinTimes<2)
        {
            int times = Random.Range(15, 31);
            Invoke("OpenGetPetCoinFullScreen", times);
        }

        panel.ChestLevels = UITasksMgr.GetInstance().GetAllNotificationLevels();
        panel.unlocklevel = UIUserDatasMgr.GetCurrentStageLevel();
        // Task buttons that appear later are added to the map through OnTaskButtonAppear; both
        // handlers are removed in OnDestroy.
        UITasksMgr.GetInstance().eventTaskButtonAppear += OnTaskButtonAppear;
        UITasksMgr.GetInstance().eventTaskButtonDisappear += OnTaskButtonDisappear;
        
        RefreshTasksPanel();

        // The pet prize countdown is only subscribed to away from low-end devices, and OnDestroy
        // unsubscribes under the same test.
        if (!SaAppMgr.IsLowEndDevice())
        {
            UITaskPetPrizes.Current.eventRefreshCountDown += RefreshPetPrizesInfo;
            RefreshPetPrizesInfo();
        }

        SetMapDefaultStatus();
        UITasksMgr.GetInstance().DoBackToMapInit();

        // The two branches enqueue different message sets; within this class nothing is taken from
        // the queue until HallItemStart or a finished task calls DeQueueDelay.
        mapTaskQueue = new PQueue();
        if (UIUserDatasMgr.GetInstance().GetMapIsEnterFromStart())
        {
            UIUserDatasMgr.GetInstance().SetMapIsEnterFromStart(false);
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.CheckUpdate, (int)TaskPriority.CheckAppUpdate));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.OnGameLaunch, (int)TaskPriority.OnGameLaunch));
        }
        else
        {
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.CheckUpdate, (int)TaskPriority.CheckAppUpdate));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.MapShowLevelGetStars, (int)TaskPriority.MapShowLevelGetStars));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.MapShowNewLevelAppear, (int)TaskPriority.MapShowNewLevelAppear));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.MapShowGetTool, (int)TaskPriority.MapShowGetTool));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.MapShowNewLevelStart, (int)TaskPriority.MapShowNewLevelStart)); 
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.TasksProgressMapLaunch, (int)TaskPriority.TasksProgressMapLaunch));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.ShowNextTermlyTask, (int)TaskPriority.ShowNextTermlyTask)); 
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.TasksProgressMapAfterNewLevel, (int)TaskPriority.TasksProgressMapAfterNewLevel));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.ShowTaskOpenNotification, (int)TaskPriority.TaskOpenNotification));
            mapTaskQueue.EnQueue(new PQMessage((int)TaskId.ShowAppLaunchNotificationsRemaining, (int)TaskPriority.ShowAppLaunchNotificationsRemaining));
        }
            

        // OnPQMessage is subscribed after the queue is filled, and eventMessage is unsubscribed in
        // OnDestroy.
        mapTaskQueue.eventMessage += OnPQMessage;
    }

    /// <summary>
    /// Takes no name; it returns the first controller in anims.
    /// </summary>
    public RuntimeAnimatorController GetAniSpriteByName()
    {
        return anims[0];
    }

    /// <summary>
    /// Linear search on the asset name; the first match is returned and null when none matches. The
    /// font and Spine lookups below work the same way.
    /// </summary>
    public Sprite GetFeatureSpriteByName(string name)
    {
        foreach (var item in featureSprite)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    public SkeletonDataAsset GetAnimationSpineByName(string name)
    {
        foreach (var item in animationSpine)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    public Font GetTextFont(string name)
    {
        foreach (var item in textFont)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Debug helper that logs the local position of each child of the event task panel.
    /// </summary>
    void showPos()
    {
        if (m_pTaskMapPanel.EventTaskPanel)
        {
            for (int i = 0; i != m_pTaskMapPanel.EventTaskPanel.transform.childCount; i++)
            {
                Debug.Log(m_pTaskMapPanel.EventTaskPanel.transform.GetChild(i).localPosition);
            }
        }
    }

    /// <summary>
    /// Every finished map task ends here. Calls made while a dequeue is already pending are merged
    /// into that one, so two callbacks in the same frame do not take two messages.
    /// </summary>
    void DeQueueDelay()
    {
        if (corTaskQueue == null)
        {
            corTaskQueue = StartCoroutine(DeQueue());
        }
    }

    /// <summary>
    /// The zero-second wait moves the dequeue out of the caller's stack frame. corTaskQueue is
    /// cleared before DeQueue, so a DeQueueDelay call made during that DeQueue starts a new
    /// coroutine instead of being dropped.
    /// </summary>
    IEnumerator DeQueue()
    {
        yield return new WaitForSeconds(0);
        corTaskQueue = null;
        handingTaskQueue = mapTaskQueue.DeQueue();
    }

    /// <summary>
    /// The ids are tested one after another with separate ifs; each branch marks the message
    /// handled and starts work that ends, now or later, in OnMapTaskFinishedCallback, which takes
    /// the next message.
    /// </summary>
    public void OnPQMessage(PQueue queue, ref PQMessage message)
    {
        // task map invoke
        if (message.id == (int)TaskId.CheckUpdate)
        {
            message.handled = true;
            //CheckUpdate
            SaCheckUpdate checKUpdate = GetComponent<SaCheckUpdate>();
            checKUpdate.CheckUpdate(OnMapTaskFinishedCallback);

        }

        if (message.id == (int)TaskId.OnGameLaunch)
        {
            message.handled = true;
            UITasksMgr.GetInstance().ShowAppLaunchNotification();
            OnMapTaskFinishedCallback();
        }

        if (message.id == (int)TaskId.MapShowLevelGetStars) // play level getstars effect
        {
            message.handled = true;
            ShowLevelGetStars();
        }

        if (message.id == (int)TaskId.MapShowNewLevelAppear) // new level appear
        {
            message.handled = true;
            ShowNewLevelAppear();
        }

        if (message.id == (int)TaskId.MapShowGetTool) // show get tool
        {
            message.handled = true;
            ShowGetToolPanel();
        }

        if (message.id == (int)TaskId.MapShowNewLevelStart) // new level start
        {
            message.handled = true;
            ShowNewLevelStart();
        }
        if (message.id == (int)TaskId.TasksProgressMapLaunch)//可以做tasks
        {
            message.handled = true;
            UITasksMgr.GetInstance().ShowTaskProgress(OnMapTaskFinishedCallback);
        }
        if(message.id==(int)TaskId.TasksProgressMapAfterNewLevel)
        {
            message.handled = true;
            UITasksMgr.GetInstance().ShowTaskProgressAfterNewLevel(OnMapTaskFinishedCallback);
        }
        if (message.id == (int)TaskId.ShowTaskOpenNotification) // 任务开启提示
        {
            message.handled = true;
            UITasksMgr.GetInstance().ShowTasksOpenNotification(OnMapTaskFinishedCallback);
        }
        if(message.id==(int)TaskId.ShowAppLaunchNotificationsRemaining)
        {
            message.handled = true;
            UITasksMgr.GetInstance().ShowRemainingAppLaunchNotifications(OnMapTaskFinishedCallback);
        }

        if (message.id == (int)TaskId.ShowNextTermlyTask)
        {
            message.handled = true;
            // The termly task is started through Invoke instead of directly inside the dispatch;
            // ShowNextTermlyTaskDelay hands on the same finish callback.
            Invoke("ShowNextTermlyTaskDelay", 0);
        }
    }

    void ShowNextTermlyTaskDelay()
    {
        UITasksMgr.GetInstance().ShowNextTermlyTask(OnMapTaskFinishedCallback);
    }

    /// <summary>
    /// Plays the tool reward for the level just passed. When that level gives a tool during a
    /// level-up, a copy of the tool icon flies off the level button and BalloomMoveOver continues
    /// the queue when it lands. Otherwise the button state is updated and the queue continues at
    /// once. Both paths can also reveal the tool icon of the next tool level in the same stage.
    /// </summary>
    public void ShowGetToolPanel()
    {
        TaskMapPanel panel = m_pTaskMapPanel;
        panel.curMaxLevel = UIUserDatasMgr.getMaxStageLevel();
        BrLevelData data = BridgeMgr.Instance.UIBridgeImp.GetLevelData(UIUserDatasMgr.GetLastMaxStageLevel());

        if (data.tool > 0 && UIUserDatasMgr.GetShowLevelUpProcess())		//其中有元素还没有得到，必须去显示话气泡
        {
            GameObject levelbutton = panel.GetNeedButton(UIUserDatasMgr.GetLastMaxStageLevel());
            GameItemModel item = UIDatasMgr.GetInstance().GetGameItemById(data.tool);
			if (levelbutton != null && levelbutton.GetComponent<TaskButtonSet>().tool.gameObject != null)
            {
                GameObject desIcon = levelbutton.GetComponent<TaskButtonSet>().tool.gameObject;

                if (desIcon != null)
                {
                    // The copy does the flying while the original is hidden; it takes the new
                    // item's icon through ChangeSkin.
                    GameObject resIcon = Instantiate(desIcon);
                    resIcon.transform.localPosition = desIcon.transform.localPosition;
                    ChangeSkin change = resIcon.GetComponent<ChangeSkin>();
                    change.change(item.icon);

                    // SetParent with worldPositionStays false, then position and scale are copied
                    // again, so the copy starts exactly over the original while living under the
                    // canvas.
                    resIcon.transform.SetParent(CRScaleCanvas.Canvas, false);

                    resIcon.transform.position = desIcon.transform.position;
                    resIcon.transform.localScale = desIcon.transform.localScale;
                    // The path runs from the start point, through a point 100 units to its right
                    // and a point 100 units right of the end, to the end at the bottom centre of
                    // the canvas.
                    change.p0 = resIcon.transform.localPosition;
                    change.p1 = new Vector3(change.p0.x + 100, change.p0.y, change.p0.z);

                    // Example: a canvas 1920 tall gives height 960 - 45 = 915, so p3 = (0, -915,
                    // 0) and p2 = (100, -915, 0).
                    float height = CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.height/2.0f - 45;
                    change.p3 = new Vector3(0, -height, 0);
                    change.p2 = new Vector3(change.p3.x + 100, change.p3.y, change.p3.z);

                    change.BoomMove();
                    change.overCall = BalloomMoveOver;
                    desIcon.SetActive(false);

                    // The next tool level is only previewed when it lies in the same stage, since
                    // its button must be on this map.
                    if (data.nextToolLevel != -1 && !SaAppMgr.IsLowEndDevice())
                    {
                        BrLevelData dt = BridgeMgr.Instance.UIBridgeImp.GetLevelData(data.nextToolLevel);
                        //同一世界，下一关有道具
                        if (dt.stage == data.stage)
                        {
                            GameObject levelButton = panel.GetNeedButton(dt.levelId);
                            if (levelButton != null)
                            {
                                GameObject toolicon = levelButton.GetComponent<TaskButtonSet>().tool.gameObject;
                                ChangeSkin change2 = toolicon.GetComponent<ChangeSkin>();

                                if (dt.tool > 0)
                                {
                                    GameItemModel item2 = UIDatasMgr.GetInstance().GetGameItemById(dt.tool);
                                    if (item2 != null)
                                    {
                                        toolicon.SetActive(true);
                                        change2.change(item2.icon);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // No button or tool icon to animate, so the queue continues right away.
                OnMapTaskFinishedCallback();
            }
        }
        else
        {
            // With no tool to fly, the button state still changes during a level-up before the
            // queue continues.
            if (UIUserDatasMgr.GetShowLevelUpProcess())
            {
                panel.ChangeButtonState();
                
                // Here the next tool level is tested with > 0, while the branch above tests != -1.
                if (data.nextToolLevel > 0 && !SaAppMgr.IsLowEndDevice()) //设置按钮要出来显示有道具的按钮
                {
                    BrLevelData dt = BridgeMgr.Instance.UIBridgeImp.GetLevelData(data.nextToolLevel);

                    if (dt.stage == data.stage)
                    {
                        if (panel.GetNeedButton(dt.levelId) != null)
                        {
                            GameObject levelButton = panel.GetNeedButton(dt.levelId);
                            GameObject toolicon = levelButton.GetComponent<TaskButtonSet>().tool.gameObject;
                            ChangeSkin change2 = toolicon.GetComponent<ChangeSkin>();

                            BrLevelData data2 = BridgeMgr.Instance.UIBridgeImp.GetLevelData(data.nextToolLevel);
                            GameItemModel item2 = UIDatasMgr.GetInstance().GetGameItemById(data2.tool);

                            if (item2 != null)
                            {
                                toolicon.SetActive(true);
                                change2.change(item2.icon);
                            }
                        }
                    }
                }
            }
            OnMapTaskFinishedCallback();
        }
    }

    /// <summary>
    /// Creates map buttons for the tasks that report hasTaskButtonInMap. Basic tasks go under
    /// BasicTaskPanel; event, termly, coins and daily tasks go under EventTaskPanel. A missing
    /// panel skips its group.
    /// </summary>
    void RefreshTasksPanel()
    {
        if (m_pTaskMapPanel.BasicTaskPanel)
        {
            List<UIBasicTask> basicTasks = UITasksMgr.GetInstance().GetAllUserBasicTasks();
            foreach (var basicTask in basicTasks)
            {
                if (basicTask.hasTaskButtonInMap)
                {
                    GameObject taskButton = basicTask.GenTaskButtonInMap();
                    taskButton.transform.SetParent(m_pTaskMapPanel.BasicTaskPanel.transform, false);
                }
            }
        }
        if (m_pTaskMapPanel.EventTaskPanel)
        {
			List<UIEventTask> eventTasks = UITasksMgr.GetInstance().GetAllUserEventTasks();
            foreach (var singleTask in eventTasks)
            {
                if (singleTask.hasTaskButtonInMap)
                {
                    GameObject taskButton = singleTask.GenTaskButtonInMap();
                    taskButton.transform.SetParent(m_pTaskMapPanel.EventTaskPanel.transform, false);
                }
            }

			// Termly, coins and daily tasks are single objects that can be null when the user has
			// none.
			UITermlyTask termlyTask = UITasksMgr.GetInstance().GetUserTermlyTask();
			if (termlyTask != null && termlyTask.hasTaskButtonInMap)
			{
				GameObject taskButton = termlyTask.GenTaskButtonInMap();
				taskButton.transform.SetParent(m_pTaskMapPanel.EventTaskPanel.transform, false);
			}

			UICoinsTask coinsTask = UITasksMgr.GetInstance().GetUserCoinsTask();
			if (coinsTask != null && coinsTask.hasTaskButtonInMap)
			{
				GameObject taskButton = coinsTask.GenTaskButtonInMap();
				taskButton.transform.SetParent(m_pTaskMapPanel.EventTaskPanel.transform, false);
			}

			UIDailyTask dailyTask = UITasksMgr.GetInstance().GetUserDailyTask();
			if (dailyTask != null && dailyTask.hasTaskButtonInMap)
			{
				GameObject taskButton = dailyTask.GenTaskButtonInMap();
				taskButton.transform.SetParent(m_pTaskMapPanel.EventTaskPanel.transform, false);
			}
		}
    }

    /// <summary>
    /// Shared completion callback handed to panels and managers; it only schedules the next
    /// dequeue.
    /// </summary>
    public void OnMapTaskFinishedCallback()
    {
        DeQueueDelay();
    }

    #region hallitem
    /// <summary>
    /// Name this map reports through HallItemDelegate.
    /// </summary>
    public string HallItemName ()
    {
        return "Story";
    }
    #endregion

    /// <summary>
    /// Entry through HallItemDelegate; this is where the start-up queue first begins to be taken.
    /// </summary>
    public void HallItemStart()
    {
        DeQueueDelay();
    }

    public void HallItemActive(bool b)
    {
		
    }

    /// <summary>
    /// Clears the singleton and a pending pet coin invoke, stops launch notifications, and removes
    /// every handler added in Start, so managers that outlive the map do not call into it.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
		CancelInvoke("OpenGetPetCoinFullScreen");
        UITasksMgr.GetInstance().StopShowAppLaunchNotification();
        UITasksMgr.GetInstance().eventTaskButtonAppear -= OnTaskButtonAppear;
        UITasksMgr.GetInstance().eventTaskButtonDisappear -= OnTaskButtonDisappear;

        if (!SaAppMgr.IsLowEndDevice())
        {
            UITaskPetPrizes.Current.eventRefreshCountDown -= RefreshPetPrizesInfo;
        }
        
        // SaFBData.Current is checked because it may already be gone while the scene is torn down.
        if (SaFBData.Current != null)
        {
            SaFBData.Current.eventFriendLeaderBoard -= OnLeaderBoard;
        }

        if (mapTaskQueue != null)
        {
            mapTaskQueue.eventMessage -= OnPQMessage;
        }

    }

    /// <summary>
    /// A task whose type string is "BasicTask" goes to the basic panel; any other type goes to the
    /// event panel, as in RefreshTasksPanel.
    /// </summary>
    void OnTaskButtonAppear(int taskId)
    {
        UITask aTask = UITasksMgr.GetInstance().GetTaskById(taskId);
        if (aTask.taskType == "BasicTask")
        {
			if (aTask.hasTaskButtonInMap && m_pTaskMapPanel.BasicTaskPanel)
			{
				GameObject taskButton = aTask.GenTaskButtonInMap();
				taskButton.transform.SetParent(m_pTaskMapPanel.BasicTaskPanel.transform, false);
			}
		}
		else if (aTask.hasTaskButtonInMap && m_pTaskMapPanel.EventTaskPanel)
		{
			GameObject taskButton = aTask.GenTaskButtonInMap();
			taskButton.transform.SetParent(m_pTaskMapPanel.EventTaskPanel.transform, false);
		}
    }

    void OnTaskButtonDisappear(int taskId)
    {

    }

    /// <summary>
    /// An empty or null update returns early and keeps the portraits already shown.
    /// </summary>
    void OnLeaderBoard(SaRank[] ranks)
    {
        if (ranks == null || ranks.Length < 1)
        {
            return;
        }
        // The old entries are cleared first so friends who are gone lose their portraits.
        if (fbFriendsIcon != null)
        {
            fbFriendsIcon.Clear();
        }
        // The cache is read again instead of the ranks argument; the player's own entry is left
        // out as in Start.
        SaRank[] tmpranks = SaFBData.Current.GetFriendLeaderboardCache();
        if (tmpranks != null)
        {
            foreach (SaRank rank in tmpranks)
            {
                if (fbFriendsIcon == null)
                {
                    fbFriendsIcon = new Dictionary<int, string>();
                }

                if (!SaFBData.Current.Account.uid.Equals(rank.uid))
                {
                    fbFriendsIcon[(int)rank.score] = rank.picture;
                }
            }
        }

        // Pushes the rebuilt dictionaries to every level button.
        initShowfirendIcon();
    }

    #region init friend icon
    /// <summary>
    /// Each child of buttonLayer must carry a TaskButtonSet; it receives all three portrait tables,
    /// any of which may be null, plus this object's MapObjectPool.
    /// </summary>
    void initShowfirendIcon()
    {
        for (int i = 0; i != buttonLayer.transform.childCount; i++)
        {
            GameObject levelButton = buttonLayer.transform.GetChild(i).gameObject;
            TaskButtonSet taskButton = levelButton.GetComponent<TaskButtonSet>();
            MapObjectPool mapobject = GetComponent<MapObjectPool>();
            taskButton.ShowFriendHeadIcon(fbFriendsIcon, fixedRobotIcon, movingRobotIcon, mapobject);
        }
    }
	#endregion

	#region check mail
	public void OnCheckMails()
    {
        SaUIMgr.Current.PlayButtonSound();
        SaFBUIMgr.Current.ShowMailBox(false);
    }
	#endregion

	#region level ranking
	/// <summary>
	/// With no account name, the player must first get an identity: if GetISFBOpen returns 0 the
	/// head icon chooser opens and then the ranking; otherwise the play-with-pals panel opens. With
	/// a name set, the ranking opens at once.
	/// </summary>
	public void OnCheckLevelRanking()
    {
        SaSFX.Current.PlayButtonSound();
        if (string.IsNullOrEmpty(SaFBData.Current.Account.name)){
            if (SaGameConfig.GetISFBOpen() == 0)
            {
                SaUIMgr.Current.showChooseHeadIconPanel(showBillboard);
            }
            else
            {
                SaUIMgr.Current.showPlayWithPalsPanel(null, OnCloseShowPlayWithPalsPanel);
            }
        }
        else
        {
            SaUIMgr.Current.ShowLevelRankingBox(null);
        }
    }

    /// <summary>
    /// If the pals panel closes and the name is still empty, the head icon chooser is shown,
    /// followed by the ranking.
    /// </summary>
    void OnCloseShowPlayWithPalsPanel()
    {
        if (string.IsNullOrEmpty(SaFBData.Current.Account.name))
        {
            SaUIMgr.Current.showChooseHeadIconPanel(showBillboard);
        }
    }

    void showBillboard()
    {
        SaUIMgr.Current.ShowLevelRankingBox(null);
    }
    #endregion

    #region check pet care
    /// <summary>
    /// Opens the guide overlay, moves the pet button up to the canvas and starts the pointing
    /// finger after a delay.
    /// </summary>
    public void GuidPetCare()
    {
        GameObject guide = DG.UIDialog.NewInstance(guidancePre);
        BlackPanelShowAni guideAni = guide.GetComponent<BlackPanelShowAni>();
        guideAni.blackPanelText.GetComponent<Text>().text = "You've got the pet item and go to see it.";
        guideAni.ShowAnimation();

        // The world position is saved and put back because SetParent with false would otherwise
        // move the button on screen.
        Vector3 temp = PetButton.transform.position;
        PetButton.transform.SetParent(CRScaleCanvas.Canvas,false);
        PetButton.transform.position = temp;
        petFinger.SetActive(true);
        ShowObjAni(petFinger);
    }

    /// <summary>
    /// Low-end devices return before any sound or scene change.
    /// </summary>
    public void OnPetCare()
    {
        if (SaAppMgr.IsLowEndDevice())//极低端手机不开启金币
        {
            return;
        }

        SaUIMgr.Current.PlayButtonSound();
        // Launch notifications are stopped before the PetCare scene loads.
        UITasksMgr.GetInstance().StopShowAppLaunchNotification();
        SaLoadingTransition.GetInstance().TransitionSceneAsync("PetCare", SaLoadingTransition.TransitionType.LoadingAnimation);
    }
    #endregion

    #region setting
    public void OnSetting()
    {
        SaUIMgr.Current.PlayButtonSound();
        SaUIMgr.Current.OpenUIDiglog(eUIDialogID.SettingDialog, (GameObject settingDialog) => {
            Debug.Log("Open SettingDialog call back!");
           
        });
    }
	#endregion
	
    /// <summary>
    /// InitPanel has to run before the icon, tool and button calls that fill it. During a level-up
    /// the buttons are set up for the coming animation; otherwise the crown collection button is
    /// refreshed.
    /// </summary>
    public void SetMapDefaultStatus()
    {
        TaskMapPanel  panel = m_pTaskMapPanel;
        panel.InitPanel();

		panel.SetPlayerIcon(UIUserDatasMgr.GetShowLevelUpProcess());

		panel.SetButtonTool(UIUserDatasMgr.GetShowLevelUpProcess(), curMaxLevel);
        initShowfirendIcon();
        if (UIUserDatasMgr.GetShowLevelUpProcess())
        {
            panel.SetButtonState();
        }
        else if (UITaskCollectCrowns.Current.currentTaskButton != null)
        {
            UITaskCollectCrownsButton tcb = UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>();
            tcb.fillText.GetComponent<Text>().text = UITaskCollectCrowns.GetRemainderCrowns() + "/" + UITaskCollectCrowns.GetCrownTarget();
            // Example: 12 crowns against a target of 10 shows "12/10" and loops "animation_18_1";
            // 7 of 10 loops "animation_18_2".
            if (UITaskCollectCrowns.GetRemainderCrowns() >= UITaskCollectCrowns.GetCrownTarget())
            {
                tcb.BgAnimation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_1", true);
            }
            else
            {
                tcb.BgAnimation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_2", true);
            }
            tcb.RefreshOpenTintText(UITaskCollectCrowns.GetRemainderCrowns());
        }
    }

    #region Init level up animation
    /// <summary>
    /// DisPanel stays up during a level-up until NewLevelStart closes it one second after it runs.
    /// </summary>
    public void ShowLevelGetStars()
    {
        if (UIUserDatasMgr.GetShowLevelUpProcess())
        {
            DisPanel.SetActive(true);
        }
        
        OnMapTaskFinishedCallback();
    }

    /// <summary>
    /// Lets the panel play the new level appearing and passes it the finish callback to continue
    /// the queue.
    /// </summary>
    public void ShowNewLevelAppear()
    {
        TaskMapPanel panel = m_pTaskMapPanel;
        panel.currentMaxStage = UIUserDatasMgr.GetMaxStage();
        bool isLast;
        // The stage-end check normally looks at the level just finished, for example level 20 when
        // curMaxLevel is 21; level 1 has none before it, so it checks itself.
        if (curMaxLevel == 1)
        {
             isLast = UIUserDatasMgr.CheckIsLastLevelOfStage(curMaxLevel);
        }
        else
        {
            isLast = UIUserDatasMgr.CheckIsLastLevelOfStage(curMaxLevel - 1);
        }
       
		panel.NewLevelAppear(UIUserDatasMgr.GetShowLevelUpProcess(), isLast, OnMapTaskFinishedCallback);
    }

    /// <summary>
    /// Called when the flying tool icon arrives; it continues the queue that ShowGetToolPanel left
    /// waiting.
    /// </summary>
    void BalloomMoveOver()
    {
        // Here the counter is read for curMaxLevel, while Start read it for lastMaxLevel; low-end
        // devices keep it hidden.
        if (UIUserDatasMgr.GetInstance().GetUserRemainPetTools(curMaxLevel) != 0 && !SaAppMgr.IsLowEndDevice())
        {
            itemIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            itemIconText.GetComponent<Text>().text = "" + UIUserDatasMgr.GetInstance().GetUserRemainPetTools(curMaxLevel);
        }

        TaskMapPanel panel = m_pTaskMapPanel;
        panel.ChangeButtonState();
        OnMapTaskFinishedCallback();
    }

    /// <summary>
    /// Clearing the level-up flag makes this sequence run once; NewLevelStart follows half a second
    /// later. The chest refresh below runs in both cases.
    /// </summary>
    public void ShowNewLevelStart()
    {
        if (UIUserDatasMgr.GetShowLevelUpProcess())
        {
            UIUserDatasMgr.SetShowLevelUpProcess(false);
            Invoke("NewLevelStart", 0.5f);
        }
        else
        {
            OnMapTaskFinishedCallback();
        }

        TaskMapPanel panel = m_pTaskMapPanel;
        panel.ChestLevels = UITasksMgr.GetInstance().GetAllNotificationLevels();
        // GetMinBox returning 0 means no chest level; otherwise that level's button gets its gold
        // box when it has a jingui.
        if (panel.GetMinBox() != 0 && panel.GetNeedButton(panel.GetMinBox()) != null)
        {
            var button = panel.GetNeedButton(panel.GetMinBox());
            var taskButton = button.GetComponent<TaskButtonSet>();
            if (taskButton.jingui != null)
            {
                taskButton.SetGoldBox(taskButton.jingui, panel.GetMinBox(), true);
            }
        }
    }

    /// <summary>
    /// On the game's last level a feature panel is shown, picking the update or no-update variant;
    /// otherwise the task panel opens for the current max level. The queue then continues.
    /// </summary>
    void NewLevelStart()
    {
        Invoke("CloseDisPanel",1);
        if (UIDatasMgr.GetInstance().GetMaxLevel() == curMaxLevel)
        {
            NewGainInfo info;
            if (UIDatasMgr.GetInstance().GetLevelHasNewVersion())
            {
                GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "Update");
                info = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 5);
                SaUIMgr.Current.showNewElementPanel(info, prefab, null, UpdateOnMapTaskFinishedCallback);
            }
            else
            {
                info = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature",4);
                GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "NoUpdate");
                SaUIMgr.Current.showNewElementPanel(info, prefab, null, OnMapTaskFinishedOpenUI);
            }
            
        }
        else
        {
            // Not the game's last level, so the task panel opens for the current max level
            // instead.
            SaUIMgr.Current.SetGameTaskFBPanel(null, UIUserDatasMgr.getMaxStageLevel());
        }

        OnMapTaskFinishedCallback();
    }

    void OnMapTaskFinishedOpenUI()
    {
        OnMapTaskFinishedCallback();
    }

    /// <summary>
    /// Finish callback of the update variant: opens the external URL before continuing the queue.
    /// </summary>
    void UpdateOnMapTaskFinishedCallback()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.funmatch");
        OnMapTaskFinishedCallback();
    }

    void CloseDisPanel()
    {
        DisPanel.SetActive(false);
    }
	#endregion



	/// <summary>
	/// Refreshes the pet prize button from the countdown event and once in Start. Step 1 shows the
	/// countdown, step 3 swaps in the open button, other steps leave the display unchanged, and no
	/// prizes shows a blank timer. SetActive is only called when the state actually changes.
	/// </summary>
	void RefreshPetPrizesInfo()
	{
		if (UITaskPetPrizes.HasPetPrizes())
		{
			if (UITaskPetPrizes.Current.GetTaskStep() == 1)
			{
				float time = UITaskPetPrizes.Current.GetCountDown();
				// Example: 3725.4 seconds gives hours 3725 / 3600 = 1, minutes 125 / 60 = 2,
				// seconds 125 % 60 = 5, so "01:02:05".
				string hours = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
				string minutes = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
				string seconds = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
				petTimeText.text = hours + ":" + minutes + ":" + seconds;

				if (!petTimeBg.activeSelf)
				{
					petTimeBg.SetActive(true);
				}

				if (petOpenButton.activeSelf)
				{
					petOpenButton.SetActive(false);
				}
			}
			else if (UITaskPetPrizes.Current.GetTaskStep() == 3)
			{
				// Step 3: the prize is ready, so the timer is hidden and the open button shown
				// with localized text.
				petTimeText.text = I2.Loc.ScriptLocalization.Get("Open");

				if (petTimeBg.activeSelf)
				{
					petTimeBg.SetActive(false);
				}

				if (!petOpenButton.activeSelf)
				{
					petOpenButton.SetActive(true);
				}
			}
		}
		else
		{
			// No prizes: a placeholder timer with the open button hidden.
			petTimeText.text = "--:--:--";

			if (!petTimeBg.activeSelf)
			{
				petTimeBg.SetActive(true);
			}

			if (petOpenButton.activeSelf)
			{
				petOpenButton.SetActive(false);
			}
		}
	}

	#region Pet prize
	public void ShowPetPrizes()
	{
        SaSFX.Current.PlayButtonSound();
        SaUIMgr.Current.ShowPetPrizesPanel(null);
	}
	#endregion

    /// <summary>
    /// The panel gets StartOpenGetPetCoinFullScreen as its callback, so the count only rises when
    /// the panel calls back.
    /// </summary>
    public void OpenGetPetCoinFullScreen()
    {
        TaskMapPanel panel = m_pTaskMapPanel;
        panel.showGetPetCoinPanel(StartOpenGetPetCoinFullScreen);
    }

    /// <summary>
    /// Example starting from 0: the first callback makes it 1 and schedules another panel 60 to 90
    /// seconds later; the second makes it 2 and stops.
    /// </summary>
    public void StartOpenGetPetCoinFullScreen()
    {
        getCoinTimes++;
        if (getCoinTimes < 2)
        {
            int time = Random.Range(60, 91);
            Invoke("OpenGetPetCoinFullScreen", time);
        }
    }
	#region 指示动画
	/// <summary>
	/// Starts the finger animation two seconds later in a coroutine owned by this object.
	/// </summary>
	public void ShowObjAni(GameObject finger)
    {
        StartCoroutine(WaitShowAni(finger));
    }
    IEnumerator WaitShowAni(GameObject finger)
    {
        yield return new WaitForSeconds(2);
        // The finger may have been destroyed during the wait, so it is checked before its looping
        // animation starts at normal speed.
        if (finger != null)
        {
            finger.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
            finger.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "finger_an", true);
            finger.GetComponent<SkeletonGraphic>().timeScale = 1;
        }
    }
	#endregion
}
