using DG.Tweening;
using Ixberex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serves as both data source and delegate of its own tableview; the single live instance is
/// exposed through Current, set in Awake and cleared in OnDestroy.
/// </summary>
public class TaskMapPanel : MonoBehaviour, UITableViewDataSource, UITableViewDelegate {

	public GameObject prefabGetPetCoinPanel;
	public GameObject TempCoinObj;
	public GameObject TempEnergyObj;
	public GameObject prefabBoxFly;
	/// <summary>
	/// Invoked at the end of every ShowVisibleButtons pass when assigned.
	/// </summary>
	public FriendIconRefresh friendRefresh;
	/// <summary>
	/// Run by ScrollOver when a scroll tween finishes; each step of the unlock chain reassigns it
	/// to name the next step.
	/// </summary>
	public ItweenCallBack callBack;
	/// <summary>
	/// Run by ThisCallBack when a player scale tween completes; UnLockStart sets it to UnLockNexy
	/// and PlayerShow clears it before growing the player.
	/// </summary>
	public ItweenCallBack scaleCallBack;
	/// <summary>
	/// Callback handed to UnLockStart, invoked through PlayShowCall once the unlock sequence ends.
	/// </summary>
	public ItweenCallBack mapMoveCall;
	/// <summary>
	/// Canvas size in map units; on canvases wider than 640 both values are divided by the scale
	/// factor in InitPanel.
	/// </summary>
	private float screenHeight;
	private float screenWidth;
	public GameObject prefabCell;
	public UITableView tableview;
	public GameObject scrollContent;

	public GameObject buttonLayer; // 关卡按钮1
	public GameObject spineLayer; // spine层
	public GameObject playerLayer; // 玩家层
	public GameObject playerIcon; // 头像

	public GameObject mapPool;
	public GameObject tipText;

	/// <summary>
	/// One entry per table cell; HeightForIndex and the background loaders index it by cell index.
	/// </summary>
	[HideInInspector]
	public List<MapInfo> mapInfoList;
	/// <summary>
	/// Indexed by a spine record's spineId to get the skeleton asset name loaded from the map UI
	/// bundle.
	/// </summary>
	public String[] spineNameData;
	/// <summary>
	/// ShowVisibleButtons looks a button up as needButtons[id - 1], so entries are expected in
	/// level order starting at level 1.
	/// </summary>
	[HideInInspector]
	public List<MapButton> curNeedButtons;

	//用于计算 TableView 惯性滚动
	private ulong tableViewCurrentScrollingCount = 0;
	/// <summary>
	/// Scroll count seen by the previous Update; equal to the current count and nonzero means no
	/// scroll event arrived during the last frame.
	/// </summary>
	private ulong tableViewLastScrollingCount = 0;
	/// <summary>
	/// Consecutive frames without a scroll event since the last one; reaching 2 triggers the HD
	/// load.
	/// </summary>
	private int tableviewStopFrameCount = 0;

	public GameObject player;
	private PlayerMoveAni playAni;
	/// <summary>
	/// Level the player stands on; InitPanel and SetPlayerIcon read curNeedButtons[curMaxLevel -
	/// 1], so it must be at least 1.
	/// </summary>
	[HideInInspector]
	public int curMaxLevel;
	[HideInInspector]
	public int lastMaxLevel;
	[HideInInspector]
	public int unlocklevel;

	//玩家跳关卡控制
	private bool playerIsMove = false;
	/// <summary>
	/// Set by PlayerJumpToNextLevel; called by ButtonIconShow when the hop finishes, or at once by
	/// PlayerGo when no hop is pending.
	/// </summary>
	private ItweenCallBack playerJumpToNextLevelFinishedCall;

	/// <summary>
	/// Target map Y for ScrollMove, which drives the content toward -moveY; onCloseUI also
	/// overwrites it with the safe-area offset.
	/// </summary>
	private float moveY;
	[HideInInspector]
	public int currentMaxStage;
	private List<int> _chestLevels;
	/// <summary>
	/// Smallest chest level, set by the ChestLevels setter; keeps its previous value (0 at first)
	/// when an empty list is assigned.
	/// </summary>
	private int minChestLevel;
	/// <summary>
	/// The setter keeps the caller's list and sorts it in place, so the caller's list is reordered
	/// too; assigning [12, 5, 30] stores [5, 12, 30] and sets minChestLevel to 5.
	/// </summary>
	[HideInInspector]
	public List<int> ChestLevels {
		set {
			_chestLevels = value;
			_chestLevels.Sort();
			if (_chestLevels.Count > 0) {
				minChestLevel = _chestLevels[0];
			}
		}
		get {
			return _chestLevels;
		}
	}

	public GameObject bottomBar; // 底部UI
	[SerializeField]
	private GameObject m_prefabEventTaskPanel; // 左边栏UI
	[SerializeField]
	private GameObject m_prefabBasicTaskPanel; // 右边栏UI
	public GameObject EventTaskPanel {
		get {
			return m_prefabEventTaskPanel;
		}
	}
	public GameObject BasicTaskPanel {
		get {
			return m_prefabBasicTaskPanel;
		}
	}
	public GameObject topBar; // 顶部UI
	/// <summary>
	/// Bar positions captured by onCloseUI before the bars slide out and used by onShowUI as the
	/// slide-back targets; they are 0 until onCloseUI has run.
	/// </summary>
	private float topInitPos, bottomInitPos, leftInitPos, rightInitPos;
	/// <summary>
	/// Scroll bound derived from the stage background or the max level's button; InitPanel keeps
	/// the first offset no lower than it, and InitTableViewLimit passes it to SetLImitedRange.
	/// </summary>
	public float bgY;
	public GameObject petSpineHeadIcon;

	[HideInInspector]
	public Sprite[] featureSprite; // 地图关卡背景品牌logo
	/// <summary>
	/// Map spine records fetched in InitPanel; ShowVisibleSpines indexes them as spines[id - 1].
	/// </summary>
	[HideInInspector]
	private List<MapSpine> curSpines;

	/// <summary>
	/// Index of the cell most recently built by CellForIndex; CellWillAppear compares it with
	/// preIndex to choose sibling order.
	/// </summary>
	private int curIndex;
	private int preIndex;

	public GameObject m_SpriteTaskBoxLayer; // 礼盒层
	public GameObject m_SpriteFriendIconLayer; // 最后看到的头像
	/// <summary>
	/// Number of HIDE_SIDE_MENU messages not yet matched by SHOW_SIDE_MENU; the side panels come
	/// back only when it drops to zero.
	/// </summary>
	private int m_nOpenDialogCount;
	/// <summary>
	/// Set on quit so that SHOW_SIDE_MENU messages sent during shutdown do not touch the panels.
	/// </summary>
	private bool m_bIsApplicationQuit;

	/// <summary>
	/// True until the first Update; cells built before then are created with forceUseHD set.
	/// </summary>
	private bool beforeFirstUpdate = true;
	/// <summary>
	/// Id of the spineId-16 record that InitPanel moves above the max level's button; -1 when none
	/// was chosen.
	/// </summary>
	private int cloudId = -1;

	/// <summary>
	/// The six handlers registered here are unregistered in OnDestroy with the same keys, so any
	/// new message needs both calls.
	/// </summary>
	private void Start() {
		m_nOpenDialogCount = 0;
		m_bIsApplicationQuit = false;

		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI, onShowUI);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.CLOSE_UI, onCloseUI);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.CLICK_LEVEL, onClickTaskButton);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, onHideLevelGiftBox);

		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU, recvHideSideMenu);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Register<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU, recvShowSideMenu);

		tableview.eventCellWillAppear += CellWillAppear;
	}

	public static TaskMapPanel Current {
		get {
			return instance;
		}
	}

	private void OnApplicationQuit() {
		m_bIsApplicationQuit = true;
	}

	private void OnDestroy() {
		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI, onShowUI);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.CLOSE_UI, onCloseUI);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.CLICK_LEVEL, onClickTaskButton);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, onHideLevelGiftBox);

		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU, recvHideSideMenu);
		Ixberex.TSingleton<Ixberex.EventSystem>.S.UnRegister<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU, recvShowSideMenu);

		instance = null;
		tableview.eventCellWillAppear -= CellWillAppear;
	}

	/// <summary>
	/// Runs before Start, so Current is available to other components during their own Start.
	/// </summary>
	private void Awake() {
		instance = this;
	}

	public void InitPanel() {
		// CanvasScaler只能保证宽度 = 640, 需要拿到适配后的高度做一些运算
		var go = CRScaleCanvas.Canvas.gameObject;
		screenWidth = go.GetComponent<RectTransform>().rect.width;
		screenHeight = go.GetComponent<RectTransform>().rect.height;

		// iPad 这类超宽分辨率需要把范围带出屏幕，保证动画完成
		if (screenWidth > 640f) {
			// Example: a 960 x 1280 canvas gives scale 1.5, so the map works in 640 x 854 units
			// (1280 / 1.5 = 853.3, rounded up) and the tableview is scaled by 1.5 to fill the
			// canvas again.
			var scale = screenWidth / 640f;
			screenHeight = Mathf.Ceil(screenHeight / scale);
			screenWidth = Mathf.Ceil(screenWidth / scale);

			tableview.transform.localScale = new Vector3(scale, scale, scale);
			tableview.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(screenWidth, screenHeight);
		} else {
			tableview.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(screenWidth, screenHeight);
		}

		// 动态创建可视区域 sizeDelta
		tableview.Delegate = this;
		tableview.Datasource = this;

		float bgPosY;

		// Background record of the current max stage; GetNeedBg gives the first record of that
		// chapter with spineId 16.
		MapSpine mapSpine = GetNeedBg(currentMaxStage);

		Vector3 pos = scrollContent.transform.localPosition;

		MapButton mapButton = curNeedButtons[curMaxLevel - 1];
		// Chooses the vertical anchor for the scroll bound: 170 above the curMaxLevel - 1 button
		// when that button's stage is the current one and its buttonId differs from curMaxLevel,
		// otherwise the stage background's posY.
		if (UIUserDatasMgr.GetStageIdByLevel(mapButton.buttonId) == UIUserDatasMgr.GetCurrentStage() && mapButton.buttonId != curMaxLevel) {
			bgPosY = curNeedButtons[curMaxLevel - 1].y + 170;
		} else {
			bgPosY = mapSpine.posY;
		}


		bgY = -bgPosY - 250; //关卡背景y值差
		// Places the current button two-thirds of the screen height below the top; example: button
		// y -2000 and screenHeight 1136 give offset 2000 - 757.3 = 1242.7.
		offset = new Vector2(0, Mathf.Abs(curNeedButtons[curMaxLevel - 1].y) - screenHeight * 2 / 3);

		// Clamps in order: the table's max offset, then bgY as the lower bound, then 0; the last
		// clamp means a negative bgY never leaves the offset below zero.
		if (offset.y > tableview.MaxOffset().y)
			offset.y = tableview.MaxOffset().y;
		if (offset.y < bgY)
			offset.y = bgY;
		if (offset.y < 0)
			offset.y = 0;

		// Scrolls before InitTableViewLimit sets the range limit, so the first position comes from
		// the clamps above.
		tableview.ScrollToOffset(offset);
		InitTableViewLimit();

		// Every overlay layer gets the scroll content's size and position so their children share
		// content coordinates; OnScrollChanged keeps the positions in step afterwards.
		Rect tableviewRect = scrollContent.GetComponent<RectTransform>().rect;

		buttonLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(tableviewRect.width, tableviewRect.height);
		buttonLayer.transform.localPosition = scrollContent.transform.localPosition;

		spineLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(tableviewRect.width, tableviewRect.height);
		spineLayer.transform.localPosition = scrollContent.transform.localPosition;

		playerLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(tableviewRect.width, tableviewRect.height);
		playerLayer.transform.localPosition = scrollContent.transform.localPosition;

		m_SpriteTaskBoxLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(tableviewRect.width, tableviewRect.height);
		m_SpriteTaskBoxLayer.transform.localPosition = scrollContent.transform.localPosition;

		m_SpriteFriendIconLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(tableviewRect.width, tableviewRect.height);
		m_SpriteFriendIconLayer.transform.localPosition = scrollContent.transform.localPosition;

		// Uses the global max level from UIDatasMgr, not curMaxLevel, to find the button above
		// which the cloud spine is placed.
		MapButton maxMapButton = curNeedButtons[UIDatasMgr.GetInstance().GetMaxLevel() - 1];
		curSpines = UIDatasMgr.GetInstance().GetAllMapSpine();
		// Takes the first spineId-16 record in the max level's stage, unless that level is the
		// last of its stage, moves its posY 100 above the max button and remembers it as cloudId
		// so ShowVisibleSpines sets it up differently and draws it last.
		for (int i = 0; i != curSpines.Count; i++) {
			if (curSpines[i].spineId == 16 && (UIUserDatasMgr.GetStageIdByLevel(maxMapButton.buttonId) == curSpines[i].chapterId) && !UIUserDatasMgr.CheckIsLastLevelOfStage(maxMapButton.buttonId)) {
				curSpines[i].posY = (int)curNeedButtons[UIDatasMgr.GetInstance().GetMaxLevel() - 1].y + 100;
				cloudId = curSpines[i].id;
				break;
			}
		}

		// Fills the layers for the first time, before the player is positioned over its button.
		ButtonLayerObjManager();

		playAni = player.transform.GetComponent<PlayerMoveAni>();
		playerIcon.transform.localPosition = new Vector3(0, 50, 0);
		// The player sits 120 units above its button; PlayerScele and PlayerIconMove use the same
		// offset.
		player.transform.localPosition = new Vector3(curNeedButtons[curMaxLevel - 1].x, curNeedButtons[curMaxLevel - 1].y + 120, 0);
		playAni.myLocationId = curMaxLevel;

		MapBgCacheManager cacheManager = GetComponent<MapBgCacheManager>();
		// Each finished HD background makes the whole table reload through HDBgLoaded.
		cacheManager.hdLoadCompleted += new MapBgCacheManager.ImageLoadedDelegate(HDBgLoaded);
	}

	public void InitTableViewLimit() {
		// Recomputes bgY: when the max level lies in the max stage and is not its last level, the
		// bound is 420 below that button (y -3000 gives 2580), otherwise 250 beyond the stage
		// background's posY.
		MapSpine mapSpine = GetNeedBg(currentMaxStage);

		Vector3 pos = scrollContent.transform.localPosition;
		int maxLevel = UIDatasMgr.GetInstance().GetMaxLevel();
		MapButton maxBUtton = curNeedButtons[maxLevel - 1];
		if (UIUserDatasMgr.GetStageIdByLevel(maxBUtton.buttonId) == UIUserDatasMgr.GetMaxStage() && !UIUserDatasMgr.CheckIsLastLevelOfStage(maxBUtton.buttonId)) {
			bgY = -curNeedButtons[maxLevel - 1].y - 420f;
		} else {
			bgY = -mapSpine.posY - 250;
		}

		float minBgy = -1f;
		// Passes bgY and -1 to the tableview's scroll range limit.
		tableview.SetLImitedRange(bgY, minBgy);
	}

	/// <summary>
	/// On a level up the player snaps to the curMaxLevel - 1 button and playerIsMove is set so the
	/// next PlayerGo animates the hop; otherwise the player only goes into standby.
	/// </summary>
	public void SetPlayerIcon(bool isLevelUp) {
		playAni = player.transform.GetComponent<PlayerMoveAni>();
		if (isLevelUp) {
			player.transform.localPosition = new Vector3(
				curNeedButtons[curMaxLevel - 1].x,
				curNeedButtons[curMaxLevel - 1].y + 120,
				0
				);
			playAni.myLocationId = curMaxLevel;
			playerIsMove = true;
		} else {
			playAni.isStandBy = true;
		}
	}

	/// <summary>
	/// Locks the next level's button only if it is currently spawned, since GetNeedButton searches
	/// the button layer's children only.
	/// </summary>
	public void SetButtonState() {
		if (GetNeedButton(curMaxLevel + 1) != null) {
			TaskButtonSet nextButton = GetNeedButton(curMaxLevel + 1).GetComponent<TaskButtonSet>();
			nextButton.SetButtonType(MapButtonType.Lock);
		}
	}

	/// <summary>
	/// Reads level data at curlevel - 1 on a level up, otherwise at curlevel, then shows the tool
	/// icon on the button of that data's nextToolLevel when it is spawned, the item exists and the
	/// device is not low end.
	/// </summary>
	public void SetButtonTool(bool isLevelUp, int curlevel) {
		BrLevelData nextToolData = default;
		if (isLevelUp)
			nextToolData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(curlevel - 1);
		else
			nextToolData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(curlevel);

		GameObject nextTool = GetNeedButton(nextToolData.nextToolLevel);
		if (nextTool != null) {
			TaskButtonSet taskButtonSet = nextTool.GetComponent<TaskButtonSet>();
			BrLevelData levelData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(taskButtonSet.buttonId);
			GameItemModel itemModel = UIDatasMgr.GetInstance().GetGameItemById(levelData.tool);

			if (itemModel != null && !SaAppMgr.IsLowEndDevice()) {
				taskButtonSet.OpenTool(itemModel.icon);
			}
		}
	}

	private void Update() {
		if (beforeFirstUpdate) {
			beforeFirstUpdate = false;
		}

		// 在滚动结束后，可以进行资源加载
		if (tableViewLastScrollingCount != 0
			&& tableViewLastScrollingCount == tableViewCurrentScrollingCount) {
			// 三帧滚动距离相同
			if (++tableviewStopFrameCount >= 2) {
				tableViewLastScrollingCount = 0;
				tableViewCurrentScrollingCount = 0;
				tableviewStopFrameCount = 0;
				// 从中心开始加载
				LoadHDImageBgAsync();
			}
		} else {
			// Any new scroll event restarts the stop-frame count.
			tableviewStopFrameCount = 0;
		}

		tableViewLastScrollingCount = tableViewCurrentScrollingCount;
	}

	/// <summary>
	/// Requests thumbnails outward from the visible range, alternating above and below; with cells
	/// 4 to 6 visible out of 10 the order is 3, 7, 2, 8, 1, 9, 0.
	/// </summary>
	private void LoadSDImageBgAsync() {
		var headCell = tableview.HeadCellInSight();
		var tailCell = tableview.TailCellInSight();
		var start = headCell.index;
		var end = tailCell.index;
		MapBgCacheManager cacheManager = GetComponent<MapBgCacheManager>();
		while (start >= 0 || end < mapInfoList.Count) {
			start--;
			if (start >= 0) {
				MapInfo info = mapInfoList[start];
				cacheManager.CacheImageAsync(info.thumbnailName, false, info.id);
			}

			end++;
			if (end < mapInfoList.Count) {
				MapInfo info = mapInfoList[end];
				cacheManager.CacheImageAsync(info.thumbnailName, false, info.id);
			}
		}
	}

	/// <summary>
	/// Requests HD backgrounds only for the visible cells, head to tail inclusive, skipping ids the
	/// cache reports as already loaded.
	/// </summary>
	private void LoadHDImageBgAsync() {
		var headCell = tableview.HeadCellInSight();
		var tailCell = tableview.TailCellInSight();
		var start = headCell.index;
		var end = tailCell.index;
		MapBgCacheManager cacheManager = GetComponent<MapBgCacheManager>();
		for (var i = start; i <= end; i++) {
			MapInfo info = mapInfoList[i];
			if (!cacheManager.GetHDBgLoaded(info.id)) {
				cacheManager.CacheImageAsync(info.MapBgResName, true, info.id);
			}
		}
	}

	/// <summary>
	/// Ignores id and sprite and reloads every visible cell so each cell picks up whatever is now
	/// cached.
	/// </summary>
	public void HDBgLoaded(int id, Sprite sprite) {
		tableview.ReloadData();
	}

	#region UITableViewDataSource UITableViewDelegate

	uint UITableViewDataSource.NumberOfCells(UITableView tableview) {
		return (uint)mapInfoList.Count;
	}

	/// <summary>
	/// Reuses a dequeued cell or instantiates the prefab; only new cells need the cache manager
	/// assigned.
	/// </summary>
	UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index) {
		MapBgSetCell cell = tableview.DequeueReusableCell() as MapBgSetCell;
		if (cell == null) {
			GameObject go = GameObject.Instantiate(prefabCell);
			cell = go.GetComponent<MapBgSetCell>();
			cell.cacheManager = GetComponent<MapBgCacheManager>();
		}

		// The map info is looked up by id index + 1, so a cell's map id is expected to equal its
		// index plus one.
		MapInfo info = UIDatasMgr.GetInstance().GetMapInfoById(mapInfoList, index + 1);
		cell.forceUseHD = beforeFirstUpdate;
		cell.SetData(info);

		curIndex = index;

		return cell;
	}

	/// <summary>
	/// When the latest CellForIndex index is larger than the one seen on the previous call, the
	/// appearing cell becomes the first sibling and so draws beneath the others.
	/// </summary>
	private void CellWillAppear(UITableViewCell cell) {
		if (preIndex < curIndex) {
			cell.transform.SetAsFirstSibling();
		}
		preIndex = curIndex;
	}

	/// <summary>
	/// First step of the unlock chain: shrinking the player ends in ThisCallBack, which runs
	/// UnLockNexy.
	/// </summary>
	public void UnLockStart(ItweenCallBack call) {
		PlayerScele(false);
		scaleCallBack = UnLockNexy;
		mapMoveCall = call;
	}

	/// <summary>
	/// Recomputes the scroll limit for the new max stage and scrolls to the previous stage's
	/// connection spine; the tween lasts 1.2 s, so assigning callBack afterwards still makes
	/// ScrollOver run UnlockMap.
	/// </summary>
	private void UnLockNexy() {
		InitTableViewLimit();
		ScrollToStageConnection(UIUserDatasMgr.GetMaxStage() - 1, false);
		callBack = UnlockMap;
	}

	/// <summary>
	/// Plays the spineId-12 open animation and continues to CloudMove when it completes; with no
	/// such object spawned it goes on at once with a null track entry.
	/// </summary>
	private void UnlockMap() {
		GameObject go = GetNeedSpineByStateAniId(12);
		if (go == null) {
			CloudMove(null);
			return;
		}
		Spine.AnimationState animationState = go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
		animationState.ClearTracks();
		animationState.SetAnimation(0, "animation_open", false);
		animationState.TimeScale = 1;
		animationState.Complete += CloudMove;
	}

	/// <summary>
	/// Plays the spineId-16 move animation, then RoadDownOpen.
	/// </summary>
	private void CloudMove(Spine.TrackEntry trackEntry) {
		GameObject go = GetNeedSpineByStateAniId(16);
		if (go == null) {
			RoadDownOpen(trackEntry);
		} else {
			Spine.AnimationState animationState = go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
			animationState.ClearTracks();
			animationState.SetAnimation(0, "animation_move", false);
			animationState.Complete += RoadDownOpen;
		}
	}

	/// <summary>
	/// Resets the spineId-13 object to full scale and plays it, then RoadOpen.
	/// </summary>
	private void RoadDownOpen(Spine.TrackEntry trackEntry) {
		GameObject go = GetNeedSpineByStateAniId(13);
		if (go == null) {
			RoadOpen(trackEntry);
			return;
		}
		go.transform.localScale = new Vector3(1, 1, 1);
		Spine.AnimationState animationState = go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
		animationState.ClearTracks();
		animationState.SetAnimation(0, "animation", false);
		animationState.Complete += RoadOpen;
	}

	/// <summary>
	/// Resets the spineId-14 skeleton to its setup pose before playing animation_in at normal
	/// speed, then RoadUpOpen.
	/// </summary>
	private void RoadOpen(Spine.TrackEntry trackEntry) {
		GameObject go = GetNeedSpineByStateAniId(14);
		if (go != null) {
			go.transform.localScale = new Vector3(1, 1, 1);
			Spine.AnimationState animationState = go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
			var skeleton = go.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton;
			skeleton.SetToSetupPose();
			animationState.ClearTracks();
			animationState.SetAnimation(0, "animation_in", false);
			animationState.TimeScale = 1;
			animationState.Complete += RoadUpOpen;
		} else {
			RoadUpOpen(trackEntry);
		}
	}

	/// <summary>
	/// Plays the spineId-15 animation, then ScrollSconed.
	/// </summary>
	private void RoadUpOpen(Spine.TrackEntry trackEntry) {
		GameObject go = GetNeedSpineByStateAniId(15);
		if (go != null) {
			go.transform.localScale = new Vector3(1, 1, 1);
			Spine.AnimationState animationState = go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
			animationState.ClearTracks();
			animationState.SetAnimation(0, "animation", false);
			animationState.Complete += ScrollSconed;
		} else {
			ScrollSconed(trackEntry);
		}
	}

	/// <summary>
	/// Clears callBack so a ScrollOver during the wait below runs nothing, then starts the second
	/// scroll.
	/// </summary>
	private void ScrollSconed(Spine.TrackEntry trackEntry) {
		callBack = null;
		StartCoroutine(waitScroll());
	}

	/// <summary>
	/// After 0.1 s scrolls with animation toward curMaxLevel; when that tween ends ScrollOver runs
	/// PlayerShow.
	/// </summary>
	private IEnumerator waitScroll() {
		yield return new WaitForSeconds(0.1f);
		ScrollToLevel(curMaxLevel, true);
		callBack = PlayerShow;
	}

	/// <summary>
	/// Compares the pets of the max stage and the stage before it; a new pet opens the new-chapter
	/// panel, whose close runs PlayShowCall, otherwise PlayShowCall runs at once.
	/// </summary>
	private void PlayerShow() {

		int id = UIDatasMgr.GetInstance().GetPetIdByStage(UIUserDatasMgr.GetMaxStage());
		int id2 = UIDatasMgr.GetInstance().GetPetIdByStage(UIUserDatasMgr.GetMaxStage() - 1);
		if (id != id2) {
			NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 6);
			GameObject go = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "NewChapterUnLock");
			if (!SaAppMgr.IsLowEndDevice()) {
				// Normal devices use a named map sprite; the low-end branch uses a ring sprite
				// with an instantiated Spine head set to the pet's skin.
				go.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_map_" + UIDatasMgr.GetInstance().GetPetNameByStage(UIUserDatasMgr.GetMaxStage()));
			} else {
				TaskMapLogic taskMapLogic = GetComponent<TaskMapLogic>();
				go.GetComponent<Image>().sprite = taskMapLogic.GetFeatureSpriteByName("ui_chongwuxuanze_yuanquan");
				go.GetComponent<Image>().SetNativeSize();
				GameObject go2 = Instantiate(petSpineHeadIcon);
				go2.transform.SetParent(go.transform, false);
				go2.GetComponent<Spine.Unity.SkeletonGraphic>().initialSkinName = UIDatasMgr.GetInstance().GetPetNameByStage(UIUserDatasMgr.GetMaxStage());
				go2.GetComponent<Spine.Unity.SkeletonGraphic>().Initialize(true);
			}

			SaUIMgr.Current.showNewElementPanel(newGainInfo, go, null, PlayShowCall);
			// scaleCallBack is cleared before the grow tween so its completion does not restart
			// the chain.
			scaleCallBack = null;
			PlayerScele(true);
			SetPlayerIcon(false);
		} else {
			PlayShowCall();
			scaleCallBack = null;
			PlayerScele(true);
			SetPlayerIcon(false);
		}
	}

	private void PlayShowCall() {
		if (mapMoveCall != null) {
			mapMoveCall();
		}
	}

	/// <summary>
	/// Each call bumps the counter Update watches, moves every overlay layer with the content and
	/// refreshes which objects are spawned.
	/// </summary>
	void UITableViewDelegate.OnScrollChanged(Vector2 pos) {
		++tableViewCurrentScrollingCount;

		buttonLayer.transform.localPosition = scrollContent.transform.localPosition;
		spineLayer.transform.localPosition = scrollContent.transform.localPosition;
		playerLayer.transform.localPosition = scrollContent.transform.localPosition;
		m_SpriteFriendIconLayer.transform.localPosition = scrollContent.transform.localPosition;
		m_SpriteTaskBoxLayer.transform.localPosition = scrollContent.transform.localPosition;

		ButtonLayerObjManager();
	}

	/// <summary>
	/// First scroll offset computed by InitPanel.
	/// </summary>
	Vector2 offset = Vector2.zero;
	/// <summary>
	/// Scratch list reused on each pass: first visible ids, then only the ids still needing an
	/// object.
	/// </summary>
	LinkedList<int> showedButtons = new LinkedList<int>();
	LinkedList<int> showedSpines = new LinkedList<int>();

	private void ButtonLayerObjManager() {
		// The window spans the screen plus 50 units above and below; example: layer y -1000 and
		// screenHeight 1136 give max 1618 and min 382.
		float tileMaxY = -buttonLayer.transform.localPosition.y + screenHeight / 2 + 50;
		float tileMinY = tileMaxY - screenHeight - 100;

		MapObjectPool mapObjectPool = GetComponent<MapObjectPool>();
		ShowVisibleButtons(tileMaxY, tileMinY, mapObjectPool, curNeedButtons);
		ShowVisibleSpines(tileMaxY, tileMinY, mapObjectPool, curSpines);
	}

	private void ShowVisibleButtons(float maxY, float minY, MapObjectPool pool, List<MapButton> needButtons) {
		// Collects ids of buttons inside the window that do not exceed the global max level.
		showedButtons.Clear();
		for (int k = 0; k != needButtons.Count; k++) {
			if (needButtons[k].y >= minY && needButtons[k].y <= maxY && needButtons[k].buttonId <= UIDatasMgr.GetInstance().GetMaxLevel()) {
				showedButtons.AddLast(needButtons[k].buttonId);
			}
		}

		int i = 0;
		// Children outside the window are pooled and moved to mapPool, which shortens the child
		// list, so i advances only for kept children, and kept ones drop out of the list of ids to
		// spawn.
		while (i != buttonLayer.transform.childCount) {
			var obj = buttonLayer.transform.GetChild(i).gameObject;
			var taskButtonSet = obj.GetComponent<TaskButtonSet>();
			MapButton mapButton = taskButtonSet.buttonInfo;
			if (mapButton.y <= minY || mapButton.y > maxY) {
				// Releases the button's gift box through the same handler as the
				// HIDE_LEVEL_GIFTBOX message before the button is pooled.
				onHideLevelGiftBox((int)eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskButtonSet.taskId);
				taskButtonSet.SetFriendIconDis(pool);
				pool.PutMapBgObj(taskButtonSet.gameObject);
				taskButtonSet.CloseTool();
				taskButtonSet.gameObject.transform.SetParent(mapPool.transform);
			} else {
				var sNode = showedButtons.Find(mapButton.buttonId);
				if (sNode != null) {
					showedButtons.Remove(sNode);
				}
				++i;
			}
		}

		bool isUnlockRoll = UIUserDatasMgr.GetInstance().GetIsUnlockMapRoll();

		// Spawns a pooled button for each id left, filled from the level's user data.
		foreach (var id in showedButtons) {
			GameObject obj = pool.GetMapBgObj();
			obj.transform.SetParent(buttonLayer.transform);
			TaskButtonSet mapBtn = obj.GetComponent<TaskButtonSet>();

			MapButton mapButton = needButtons[id - 1];
			UserMapButtonData userMapButtonData = UIUserDatasMgr.GetUserMapButtonDataByLevel(1, mapButton.taskId);

			mapBtn.ButtonSetDate(mapButton, userMapButtonData, isUnlockRoll);
			mapBtn.playerIcon = player;
			mapBtn.tipText = tipText;

			// Attaches a chest box to a chest level's button, 32 units below the position the
			// button has after ButtonSetDate; isMore is true only for the smallest chest level.
			for (int j = 0; j != ChestLevels.Count; j++) {
				int chestlevel = ChestLevels[j];
				if (id == chestlevel) {

					bool isMore = false;
					if (minChestLevel != 0 && id == minChestLevel) {
						isMore = true;
					} else {
						isMore = false;
					}
					GameObject getTaskBox = pool.GetTaskBoxObj();
					getTaskBox.transform.SetParent(m_SpriteTaskBoxLayer.transform, false);

					getTaskBox.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y - 32, 0);
					getTaskBox.transform.localScale = new Vector3(1, 1, 1);

					mapBtn.SetGoldBox(getTaskBox, chestlevel, isMore);
					break;
				}
			}

			// Shows the next tool's icon on the matching button unless the device is low end or a
			// level-up process is being shown.
			if (!SaAppMgr.IsLowEndDevice()) {
				BrLevelData nextToolData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(UIUserDatasMgr.getMaxStageLevel());
				if (nextToolData.nextToolLevel == mapBtn.buttonId && !UIUserDatasMgr.GetShowLevelUpProcess()) {
					BrLevelData levelData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(nextToolData.nextToolLevel);
					GameItemModel itemModel = UIDatasMgr.GetInstance().GetGameItemById(levelData.tool);
					if (itemModel != null) {
						mapBtn.OpenTool(itemModel.icon);
					}
				}
			}
		}

		// Sorting runs only when new buttons were added.
		if (showedButtons.Count > 0) {
			ButtonSort();
		}

		if (friendRefresh != null)
			friendRefresh();
	}

	/// <summary>
	/// Same recycle pattern as ShowVisibleButtons, but a spine counts as visible while any part of
	/// its extent, posY plus visibleSizeUp down to posY minus visibleSizeDown, overlaps the window.
	/// </summary>
	private void ShowVisibleSpines(float maxY, float minY, MapObjectPool pool, List<MapSpine> spines) {
		showedSpines.Clear();
		for (int k = 0; k != spines.Count; k++) {
			if ((spines[k].posY + spines[k].visibleSizeUp) >= minY && (spines[k].posY - spines[k].visibleSizeDown) <= maxY) {
				showedSpines.AddLast(spines[k].id);
			}
		}

		int i = 0;
		while (i != spineLayer.transform.childCount) {
			GameObject obj = spineLayer.transform.GetChild(i).gameObject;
			MapSpineSet mapSpine = obj.GetComponent<MapSpineSet>();
			MapSpine data = mapSpine.spineInfo;
			if ((data.posY + data.visibleSizeUp) <= minY || (data.posY - data.visibleSizeDown) >= maxY) {
				mapSpine.SpineReload();
				pool.PutMapSpineObj(obj);
				obj.transform.SetParent(mapPool.transform);
			} else {
				var sNode = showedSpines.Find(data.id);
				if (sNode != null) {
					showedSpines.Remove(sNode);
				}
				++i;
			}
		}
		GameObject t = null;
		foreach (var id in showedSpines) {
			// Low-end devices spawn only spines whose spineState is nonzero.
			if (!SaAppMgr.IsLowEndDevice()) {
				GameObject obj = pool.GetMapSpineObj();
				obj.transform.SetParent(spineLayer.transform);
				MapSpineSet mapspineSet = obj.GetComponent<MapSpineSet>();
				mapspineSet.tipsText = tipText; // 气泡文本
				Spine.Unity.SkeletonDataAsset skeletonDataAsset = SaResourcesLoader.GetInstance().LoadAsset<Spine.Unity.SkeletonDataAsset>(SaConst.kAssetBundleMapUI,  spineNameData[spines[id - 1].spineId]);
				// The cloud spine chosen in InitPanel gets false as its last setup argument and is
				// moved to the last sibling after SpineSort, so it draws above the other spines.
				if (cloudId == id) {
					mapspineSet.SetSpineData(spines[id - 1], skeletonDataAsset, currentMaxStage, false);
					t = obj;
				} else {
					mapspineSet.SetSpineData(spines[id - 1], skeletonDataAsset, currentMaxStage, true);
				}
			} else if (spines[id - 1].spineState != 0) { //小于低端机配置显示状态
				GameObject obj = pool.GetMapSpineObj();
				obj.transform.SetParent(spineLayer.transform);
				MapSpineSet mapspineSet = obj.GetComponent<MapSpineSet>();
				Spine.Unity.SkeletonDataAsset skeletonDataAsset = SaResourcesLoader.GetInstance().LoadAsset<Spine.Unity.SkeletonDataAsset>(SaConst.kAssetBundleMapUI, spineNameData[spines[id - 1].spineId]);
				if (cloudId == id) {
					mapspineSet.SetSpineData(spines[id - 1], skeletonDataAsset, currentMaxStage, false);
					t = obj;
				} else {
					mapspineSet.SetSpineData(spines[id - 1], skeletonDataAsset, currentMaxStage, true);
				}
			}
		}
		if (t != null) {
			SpineSort();
			t.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// One bubble pass pushes the smallest level to the end and returns it, or 0 when empty; [5,
	/// 12, 30] becomes [12, 30, 5] and gives 5, so ChestLevels is no longer ascending afterwards.
	/// </summary>
	public int GetMinBox() {
		if (ChestLevels.Count != 0) {
			for (int i = 0; i != ChestLevels.Count - 1; i++) {
				if (ChestLevels[i] < ChestLevels[i + 1]) {
					var exchange = ChestLevels[i + 1];
					ChestLevels[i + 1] = ChestLevels[i];
					ChestLevels[i] = exchange;
				}
			}
			return ChestLevels[ChestLevels.Count - 1];
		}
		return 0;
	}

	public GameObject GetTaskBoxLayer() {
		return m_SpriteTaskBoxLayer;
	}

	public GameObject GetFriendIconLayer() {
		return m_SpriteFriendIconLayer;
	}

	/// <summary>
	/// 根据摆放位置对关卡UI进行排序
	/// </summary>
	private void ButtonSort() {
		// Bubble sort over sibling order so buttons higher on the map come first; lower buttons
		// then draw over higher ones.
		if (buttonLayer.transform.childCount != 0) {
			for (int i = 0; i != buttonLayer.transform.childCount - 1; i++) {
				for (int j = 0; j != buttonLayer.transform.childCount - 1 - i; j++) {
					if (buttonLayer.transform.GetChild(j).localPosition.y < buttonLayer.transform.GetChild(j + 1).localPosition.y) {
						buttonLayer.transform.GetChild(j).transform.SetSiblingIndex(j + 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// 根据摆放位置对spine动画进行排序
	/// </summary>
	private void SpineSort() {
		// Same ordering as ButtonSort, except a spine whose spineState is 2 is never the one
		// pushed later by a swap.
		if (spineLayer.transform.childCount != 0) {
			for (int i = 0; i != spineLayer.transform.childCount - 1; i++) {
				for (int j = 0; j != spineLayer.transform.childCount - 1 - i; j++) {
					if (spineLayer.transform.GetChild(j).localPosition.y < spineLayer.transform.GetChild(j + 1).localPosition.y
						&& spineLayer.transform.GetChild(j).GetComponent<MapSpineSet>().spineState != 2) {
						spineLayer.transform.GetChild(j).transform.SetSiblingIndex(j + 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the curMaxLevel button only if it is currently spawned.
	/// </summary>
	public void ChangeButtonState() {
		if (GetNeedButton(curMaxLevel) != null) {
			TaskButtonSet mapButton = GetNeedButton(curMaxLevel).GetComponent<TaskButtonSet>();
			mapButton.SetButtonUnlock();
		}
	}

	/// <summary>
	/// Close callback of the new-version panel in onClickTaskButton; it asks the platform to open
	/// an external page.
	/// </summary>
	private void ClosePanelCall() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
	}

	/// <summary>
	/// With a hop pending it animates the player to the next button; otherwise it reports
	/// completion at once through playerJumpToNextLevelFinishedCall.
	/// </summary>
	public void PlayerGo() {
		if (playerIsMove) {
			playerIsMove = false;

			PlayerMoveAni playAni = player.GetComponent<PlayerMoveAni>();
			int locationId = playAni.myLocationId;
			GameObject btn = GetNeedButton(locationId);

			PlayerIconMove();
		} else {
			if (playerJumpToNextLevelFinishedCall != null) {
				playerJumpToNextLevelFinishedCall();
			}
		}
	}

	/// <summary>
	/// Tweens the player's scale over 0.5 s, shrinking with easeInBack or, when growing, first
	/// placing the player above curNeedButtons[curMaxLevel] and using easeOutBack; iTween calls
	/// ObjScale and ThisCallBack by name, so renaming them breaks both tweens.
	/// </summary>
	public void PlayerScele(bool scaleBig = false) {
		if (!scaleBig) {
			iTween.ValueTo(player.gameObject,
			iTween.Hash(
				"from", 1, "to", 0,
				"onupdatetarget", this.gameObject,
				"onupdate", "ObjScale",
				"easeType", "easeInBack",
				"time", 0.5f,
				"oncompletetarget", this.gameObject,
				"oncomplete", "ThisCallBack"
				));
		} else {
			player.transform.localPosition = new Vector3(
	curNeedButtons[curMaxLevel].x,
	curNeedButtons[curMaxLevel].y + 120,
	0
	);
			iTween.ValueTo(player.gameObject,
			iTween.Hash(
				"from", 0, "to", 1,
				"onupdatetarget", this.gameObject,
				"onupdate", "ObjScale",
				"easeType", "easeOutBack",
				"time", 0.5f,
				"oncompletetarget", this.gameObject,
				"oncomplete", "ThisCallBack"
				));
		}
	}
	private void ObjScale(float t) {
		player.transform.localScale = new Vector3(t, t, t);
	}

	private void ThisCallBack() {
		if (scaleCallBack != null) {
			scaleCallBack();
		}
	}

	/// <summary>
	/// Moves the player from its current position to the curNeedButtons[locationId] button, passing
	/// start, two control points and end to PlayerMoveAni, then ButtonIconShow runs when the move
	/// ends.
	/// </summary>
	private void PlayerIconMove() {
		PlayerMoveAni playerMoveAni = player.GetComponent<PlayerMoveAni>();
		int locationId = playerMoveAni.myLocationId;

		Vector3 oldPos = player.transform.localPosition;
		playerIcon.transform.localPosition = new Vector3(0, 50, 0);
		Vector3 newPos = new Vector3(
			curNeedButtons[locationId].x,
			curNeedButtons[locationId].y + 120,
			0
			);

		Vector3 control01;
		Vector3 control02;
		// Both control points sit 100 above the higher of the two ends; example: from (100, -500)
		// to (200, -700) gives (100, -400) and (200, -400).
		if (oldPos.y >= newPos.y) {
			control01 = new Vector3(oldPos.x, oldPos.y + 100, 0);
			control02 = new Vector3(newPos.x, oldPos.y + 100, 0);
		} else {
			control01 = new Vector3(oldPos.x, newPos.y + 100, 0);
			control02 = new Vector3(newPos.x, newPos.y + 100, 0);
		}

		playerMoveAni.myLocationId = locationId;

		playerMoveAni.PointInit(
			oldPos,
			control01,
			control02,
			newPos
			);
		playerMoveAni.PlayerMove();
		playerMoveAni.callBackNoKey = ButtonIconShow;
		playerMoveAni.isStandBy = true;
	}

	private void ButtonIconShow() {
		PlayerMoveAni mMoveAni = player.GetComponent<PlayerMoveAni>();
		int id = mMoveAni.myLocationId;
		if (playerJumpToNextLevelFinishedCall != null) {
			playerJumpToNextLevelFinishedCall();
		}
	}

	/// <summary>
	/// Cell heights come straight from mapInfoList, so its order must match the cell order.
	/// </summary>
	float UITableViewDelegate.HeightForIndex(UITableView tableview, int index) {
		return mapInfoList[index].height;
	}

	/// <summary>
	/// 滚动界面到所需位置
	/// </summary>
	/// <param name="level"> 关卡等级 </param>
	/// <param name="animation"> 是否有滚动动画 </param>
	public void ScrollToLevel(int level, bool animation = false) {
		// The animated path tweens 0 to 1 over 1.2 s toward curNeedButtons[level] and ends in
		// ScrollOver; the instant path uses curNeedButtons[level - 1] with the two-thirds rule
		// clamped to 0 and the max offset.
		if (animation) {
			moveY = curNeedButtons[level].y;
			iTween.ValueTo(scrollContent,
			iTween.Hash(
			   "from", 0, "to", 1,
			   "time", 1.2f,
			   "easeType", "linear",
			   "onupdate", "ScrollMove",
			   "onupdatetarget", this.gameObject,
			   "oncompletetarget", this.gameObject,
			   "oncomplete", "ScrollOver"));
		} else {
			Vector2 maxOffset;
			maxOffset = new Vector2(0, Mathf.Abs(curNeedButtons[level - 1].y) - screenHeight * 2 / 3);
			if (maxOffset.y < 0)
				maxOffset.y = 0;
			if (maxOffset.y > tableview.MaxOffset().y)
				maxOffset.y = tableview.MaxOffset().y;
			tableview.ScrollToOffset(maxOffset);
		}
	}

	/// <summary>
	/// Three cases: a checked level up runs the full unlock chain, a plain level up only hops the
	/// player, anything else just calls call.
	/// </summary>
	public void NewLevelAppear(bool isLevelUp, bool isCheck, ItweenCallBack call) {
		if (isLevelUp && isCheck) {
			UnLockStart(call);
		} else if (isLevelUp) {
			PlayerJumpToNextLevel(call);
		} else if (call != null) {
			call();
		}
	}

	/// <summary>
	/// Scrolls to the spineId-14 record of the given stage using the same tween as ScrollToLevel;
	/// the animation argument is not read.
	/// </summary>
	public void ScrollToStageConnection(int stage, bool animation) {
		int connectionY = (int)GetNeedSpineByStateAniId2(stage, 14).posY;
		moveY = connectionY;
		iTween.ValueTo(scrollContent,
		iTween.Hash(
		   "from", 0, "to", 1,
		   "time", 1.2f,
		   "easeType", "linear",
		   "onupdate", "ScrollMove",
		   "onupdatetarget", this.gameObject,
		   "oncompletetarget", this.gameObject,
		   "oncomplete", "ScrollOver"));
	}

	void ScrollOver() {
		if (callBack != null) {
			callBack();
		}
	}

	/// <summary>
	/// Lerps from the current position rather than the start, so the motion slows as it nears the
	/// target; from 0 toward -1000, t 0.5 gives -500, then t 0.6 gives -800, and t 1 lands exactly
	/// on -moveY.
	/// </summary>
	void ScrollMove(float t) {
		float newY = Mathf.Lerp(scrollContent.transform.localPosition.y, -moveY, t);
		scrollContent.transform.localPosition = new Vector3(0, newY, 0);
	}

	/// <summary>
	/// Searches all spine records, not just spawned objects, and returns the first match of chapter
	/// and spineId or null.
	/// </summary>
	public MapSpine GetNeedSpineByStateAniId2(int state, int id) {
		var dataList = UIDatasMgr.GetInstance().GetAllMapSpine();
		for (int i = 0; i != dataList.Count; i++) {
			MapSpine ms = dataList[i];

			if (ms.chapterId == state && ms.spineId == id) {
				return ms;
			}
		}

		return null;
	}

	/// <summary>
	/// Searches spawned spine objects only, so it returns null for spines outside the visible
	/// window.
	/// </summary>
	public GameObject GetNeedSpineByStateAniId(int id) {
		for (int i = 0; i != spineLayer.transform.childCount; i++) {
			GameObject goo = spineLayer.transform.GetChild(i).gameObject;
			if (goo.GetComponent<MapSpineSet>().spineId == id) {
				return goo;
			}
		}
		return null;
	}

	public void PlayerJumpToNextLevel(ItweenCallBack call) {
		playerJumpToNextLevelFinishedCall = call;
		PlayerGo();
	}

	/// <summary>
	/// Searches spawned button objects only; GetNeedSpine below does the same for spines by record
	/// id.
	/// </summary>
	public GameObject GetNeedButton(int id) {
		for (int i = 0; i != buttonLayer.transform.childCount; i++) {
			GameObject goo = buttonLayer.transform.GetChild(i).gameObject;
			if (goo.GetComponent<TaskButtonSet>().buttonId == id) {
				return goo;
			}
		}
		return null;
	}

	public GameObject GetNeedSpine(int id) {
		for (int i = 0; i != spineLayer.transform.childCount; i++) {
			GameObject goo = spineLayer.transform.GetChild(i).gameObject;
			if (goo.GetComponent<MapSpineSet>().id == id) {
				return goo;
			}
		}
		return null;
	}

	/// <summary>
	/// First record of the stage with spineId 16, or null.
	/// </summary>
	public MapSpine GetNeedBg(int stage) {
		System.Collections.Generic.List<MapSpine> dataList = UIDatasMgr.GetInstance().GetAllMapSpine();
		for (int i = 0; i != dataList.Count; i++) {
			if (dataList[i].chapterId == stage && dataList[i].spineId == 16) {
				return dataList[i];
			}
		}

		return null;
	}

	public void showGetPetCoinPanel(CloseGetCoinPanelCall closeCall) {
		GameObject go = DG.UIDialog.NewInstance(prefabGetPetCoinPanel, null, false);
		WatchAdGetCoinPanel watchAdGetCoinPanel = go.GetComponent<WatchAdGetCoinPanel>();
		watchAdGetCoinPanel.closeCall = closeCall;
	}

	/// <summary>
	/// Clicking the global max level shows an update or no-update panel depending on whether a new
	/// level version exists; any other level opens the game task panel for that id.
	/// </summary>
	private void onClickTaskButton(int key, object[] param) {
		int id = (int)param[0];

		SaSFX.Current.PlayButtonSound();

		if (UIDatasMgr.GetInstance().GetMaxLevel() == id) {
			NewGainInfo newGainInfo;
			if (UIDatasMgr.GetInstance().GetLevelHasNewVersion()) {
				GameObject go = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "Update");
				newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 5);
				SaUIMgr.Current.showNewElementPanel(newGainInfo, go, null, ClosePanelCall);
			} else {
				GameObject go = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "NoUpdate");
				newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 4);
				SaUIMgr.Current.showNewElementPanel(newGainInfo, go, null, null);
			}
		} else {
			SaUIMgr.Current.SetGameTaskFBPanel(null, id);
		}
	}

	/// <summary>
	/// Expects param[0] to be a level id and hides the gift box of that button when it is spawned.
	/// </summary>
	private void onHideLevelGiftBox(int key, params object[] param) {
		int id = (int)param[0];
		if (GetNeedButton(id) != null) {
			TaskButtonSet taskImage = GetNeedButton(id).GetComponent<TaskButtonSet>();
			MapObjectPool pool = GetComponent<MapObjectPool>();
			taskImage.SetJinGuiDis(pool);
		}
	}

	/// <summary>
	/// Slides the four bars back to the positions onCloseUI saved, over 0.3 s with easeInSine.
	/// </summary>
	private void onShowUI(int key, System.Object[] param) {
		//这里有一个通知栏占位 如果iphoneX 下面是有两块空白的 这个占位是为了防止通知栏占用下面的UI 
		//现在游戏结构中有一个getSafeArea 方法用来解决iphoneX 上下黑边导致通知栏占用的问题 暂时不用
		float areaYmin = 0;
		if (DDJni.IsIphoneX()) {
			areaYmin = (int)DDJni.GetSafetyArea(true).yMin;
		} else {
			areaYmin = 0;
		}

		ItweenUI bottomTif = bottomBar.GetComponent<ItweenUI>();
		ItweenUI eventTaskTif = m_prefabEventTaskPanel.GetComponent<ItweenUI>();
		ItweenUI basicTaskTif = m_prefabBasicTaskPanel.GetComponent<ItweenUI>();
		ItweenUI topTif = topBar.GetComponent<ItweenUI>();
		topTif.PostionYChange(topTif.transform.localPosition.y, topInitPos, "easeInSine", .3f, 0, "time");

		bottomTif.PostionYChange(bottomBar.transform.localPosition.y, bottomInitPos, "easeInSine", .3f, 0, "time");
		eventTaskTif.PostionXChange(m_prefabEventTaskPanel.transform.localPosition.x, leftInitPos, "easeInSine", .3f, 0, "time");
		basicTaskTif.PostionXChange(basicTaskTif.transform.localPosition.x, rightInitPos, "easeInSine", .3f, 0, "time");
	}

	private void onCloseUI(int key, object[] param) {
		//这里有一个通知栏占位 如果iphoneX 下面是有两块空白的 这个占位是为了防止通知栏占用下面的UI 
		//现在游戏结构中有一个getSafeArea 方法用来解决iphoneX 上下黑边导致通知栏占用的问题 暂时不用
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
		ItweenUI bottomTif = bottomBar.GetComponent<ItweenUI>();
		ItweenUI eventTaskTif = m_prefabEventTaskPanel.GetComponent<ItweenUI>();
		ItweenUI basicTaskTif = m_prefabBasicTaskPanel.GetComponent<ItweenUI>();
		ItweenUI topTif = topBar.GetComponent<ItweenUI>();

		if (DDJni.IsIphoneX()) {
			moveY = (int)DDJni.GetSafetyArea(true).yMin;
		} else {
			moveY = 0;
		}
		// Bars move off screen by half the canvas height plus a margin; a 1136-high canvas sends
		// the top bar to 618 and the bottom bar to -818, and the side panels go 200 past the
		// screen edges.
		float distance = CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.height;
		// 入场时用布局的值运动，出场时用运动前的值运动
		topInitPos = topTif.transform.localPosition.y;
		bottomInitPos = bottomBar.transform.localPosition.y;
		leftInitPos = m_prefabEventTaskPanel.transform.localPosition.x;
		rightInitPos = basicTaskTif.transform.localPosition.x;

		topTif.PostionYChange(topTif.transform.localPosition.y, 50 + distance / 2, "easeInSine", .3f, 0, "time");
		bottomTif.PostionYChange(bottomBar.transform.localPosition.y, -250 - distance / 2, "easeInSine", .3f, 0, "time");
		eventTaskTif.PostionXChange(m_prefabEventTaskPanel.transform.localPosition.x, -screenWidth / 2 - 200, "easeInSine", .3f, 0, "time");
		basicTaskTif.PostionXChange(basicTaskTif.transform.localPosition.x, screenWidth / 2 + 200, "easeInSine", .3f, 0, "time");
	}

	private void recvHideSideMenu(int key, object[] param) {
		// Each hide raises the count, so nested dialogs keep the panels hidden until every one has
		// sent SHOW_SIDE_MENU.
		m_nOpenDialogCount++;
		m_prefabEventTaskPanel.gameObject.SetActive(false);
		m_prefabBasicTaskPanel.gameObject.SetActive(false);
	}

	private void recvShowSideMenu(int key, object[] param) {
		if (m_bIsApplicationQuit) {
			return;
		}

		m_nOpenDialogCount--;
		// The count is clamped at zero so extra show messages cannot leave it negative.
		if (m_nOpenDialogCount <= 0) {
			m_nOpenDialogCount = 0;
			m_prefabEventTaskPanel.gameObject.SetActive(true);
			m_prefabBasicTaskPanel.gameObject.SetActive(true);
		}
	}

	#endregion

	public delegate void ItweenCallBack();
	public delegate void FriendIconRefresh();

	private static TaskMapPanel instance;
}
