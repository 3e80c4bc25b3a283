using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using DG;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void ButtonOnClickCallBack();
#endif
/// <summary>
/// Hall Logic.
/// The core file for off all hall function
/// </summary>
public class HallLogicClassicBak : MonoBehaviour, LoadingTransitionDelegate
{
	public TaskMapLogic story;
	public ClassicLogic classic;
	public HorizontalScrollSnap baseTabControl;
	public GameObject bottomBar;
	public GameObject[] allPageContents;
	public List<Toggle> bottomTabs;
	public ToggleGroup bottomToggleGroup;

	private bool isAClick;
	private int lastIndex = -1;

	private bool bFirst = true;
	private bool normalIsInit;
	private bool classicIsInit;

	void Awake()
	{
		float yHeight = bottomBar.GetComponent<RectTransform>().sizeDelta.y;
		//IphoneX比较特殊，有额外的安全区
		if(DDJni.IsIphoneX()) {
			Rect safetyArea = DDJni.GetSafetyArea(true);
			// Here 20 units are taken off the notch padding; a safe rect 34 below the top gives
			// 14.
			int downHeight = (int)(Utils.GetCanvasSize().y - safetyArea.yMax) - 20;

			RectTransform rectTransform = bottomBar.GetComponent<RectTransform>();
			if(null != rectTransform) {
				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + downHeight);
			}

			foreach (GameObject pageContent in allPageContents) {
				rectTransform = pageContent.GetComponent<RectTransform>();
				if(null != rectTransform) {
					rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + downHeight);
				}
			}
		}

		//第六关之前不显示经典模式，底部导航导条隐藏，主界面UI下移
		if (UITaskClassicTime.Current.GetTaskStep () < 2 && UITaskClassicTime.Current.GetTaskStep () < 2) {
			//不能展示经典模式的情况下. 按钮区下移广告栏与内容区
			bottomBar.SetActive(false);
			foreach (GameObject pageContent in allPageContents) {
				RectTransform contentRect = pageContent.GetComponent<RectTransform>();
				if(null != contentRect) {
					contentRect.offsetMin = new Vector2(contentRect.offsetMin.x, contentRect.offsetMin.y - yHeight);
				}
			}
		}

	}

	void Start()
	{
		BrPlayModel mode = UIUserDatasMgr.GetInstance ().GetPlayMode ();
		if (mode == BrPlayModel.Normal) {
			baseTabControl.StartingScreen = 0;
		} else {
			//从新开关不能关，maxStageLevel回归到4关
			if (SaGameConfig.GetClassicIsNotOpen ()) {
				baseTabControl.StartingScreen = 0;
			} else {
				baseTabControl.StartingScreen = 1;
			}
		}

        baseTabControl.OnSelectionPageChangedEvent.AddListener (SetToggleGraphics);  // 当底下的小标记在 主界面和别的界面滑动的时候  会调用这个
		baseTabControl.OnSelectionChangeEndEvent.AddListener (OnPageChangeEnd);  // 当滑动的的时候调用这个

		for(var i = 0; i < bottomTabs.Count; i++) {
			bottomTabs[i].onValueChanged.AddListener(ToggleClick);
			bottomTabs[i].group = bottomToggleGroup;
		}
		// A zero-delay Invoke runs FirstSelect after Start, once the scroll snap has set up its
		// pages.
		Invoke ("FirstSelect", 0);
	}

	private void FirstSelect()
	{
		SetToggleGraphics (baseTabControl.StartingScreen);
	}
	/// <summary>
	/// 加载进来,场景过渡完成之后的回调
	/// </summary>
	public void OnEnter()
	{
		if (baseTabControl.CurrentPage == 0) {
			story.HallItemStart ();
			normalIsInit = true;
		} else {
			classic.HallItemStart ();
			classicIsInit = true;
		}
	}
		
	/// <summary>
	/// 因为滑动造成的页面切换
	/// </summary>
	public void OnPageChanged(int index)
	{
		// Page-change events can repeat the same index, and this guard stops the page being
		// restarted.
		if (index == lastIndex) {
			return;
		}

		lastIndex = index;
		if (index == 0) {
		    // The play mode follows the visible page, so later game scenes pick pause and fail
		    // panels by it.
		    UIUserDatasMgr.GetInstance().SetPlayMode(BrPlayModel.Normal);

			if (!normalIsInit) {
				normalIsInit = true;
				story.HallItemStart ();
			} else {
				story.HallItemActive (true);
			}

			// The other page is hidden only after it has been started once.
			if (classicIsInit) {
        	    classic.HallItemActive(false);
			}
		}else if(index == 1) {
			// The classic page sets TimeScore or DropCollect from the chosen classic sub-mode.
			BrPlayModel model = UIUserDatasMgr.GetInstance().GetCurrentClassicMode () == SaClassicModel.Time ? BrPlayModel.TimeScore : BrPlayModel.DropCollect;
			UIUserDatasMgr.GetInstance().SetPlayMode(model);

			if (!classicIsInit) {
				classicIsInit = true;
				classic.HallItemStart ();
			} else {
				classic.HallItemActive (true);
			}
            if (normalIsInit) {
                story.HallItemActive(false);
			}
        } 

	}
		
	/// <summary>
	/// 底部点击变换标签页
	/// </summary>
    /// <param name="toggle">Toggle.</param>
	public void ToggleClick(bool toggle)
	{
		if(toggle) {
			for(int i = 0; i < bottomTabs.Count; ++i) {
				if(bottomTabs[i].isOn) {
					if (i == 1) {
						//从新开关不能关，maxStageLevel回归到4关
						if (SaGameConfig.GetClassicIsNotOpen ()) {
							// Turning tab 0 back on undoes the tab press and stays on the story
							// page, then shows the not-open notice.
							bottomTabs [0].isOn = true;
							//添加新功能解锁的提示協程
							NewGainInfo info = UIDatasMgr.GetInstance ().GetNewGainInfoByTypeAniId ("feature", 22);
							GameObject loadtab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui" , "NoUpdate");
							SaUIMgr.Current.showNewElementPanel (info, loadtab, null, delegate {});
						} else {
							GoToScreen (i);
						}
					} else {
						GoToScreen (i);
					}
					// Only the first tab that is on is handled.
					break;
				}
			}
		}
	}
	public void GoToScreen(int pageNo)
	{
		baseTabControl.GoToScreen(pageNo);
	}

	# region Simple Horizontal Snap Toggle Functionalities

	/// <summary>
	/// Toggle事件
	/// 处理Toggle的点击事件.使页面向Toggle目标滑动
	/// </summary>
	/// <param name="target">Target.目标页面ID</param>
	private void ToggleClick(int target) {
		// While the flag is set, swipe callbacks do not reset the tabs; OnPageChangeEnd clears it.
		isAClick = true;				//当前为点击变换页面.使用toggleClick方式
		GoToScreen(target);
	}


	/// <summary>
	/// 设置显示Toggle，因为页面滑动引起的toggle状态改变
	/// 如果是滑动引起的,则直接设置toggle状态为对应的滑动页面
	/// 如果当前是处理toggleclick引起的, 则直接跳过不处理
	/// </summary>
	/// <param name="pageno">Pageno.</param>
	private void SetToggleGraphics(int pageNo) {
		if (!isAClick) {
			bottomTabs [pageNo].isOn = true;
		} 
	}


	/// <summary>
	/// 当底部页面切换动画结束
	/// </summary>
	/// <param name="pageNo">Page no.</param>
	private void OnPageChangeEnd(int pageNo) {
		isAClick = false;
	}
	# endregion
}
