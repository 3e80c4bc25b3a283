/*
 * Lays out the hall scene. Awake shows a banner only when the max stage level is at least 5, there
 * is no no-ads purchase and the device is not a no-ads device. It sizes the bottom bar and every
 * page's bottom offset for the ad height and iPhone X padding, then either hides the bar and pulls
 * the pages down or shows the main banner. OnEnter starts the story map, and Update passes Escape
 * releases to the native back handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG;

/// <summary>
/// Hall Logic.
/// The core file for off all hall function
/// </summary>
public class HallLogic : MonoBehaviour, LoadingTransitionDelegate
{
	public TaskMapLogic story;
	public GameObject bottomBar;
	public GameObject[] allPageContents;
	public GameObject safeArea;

	private bool hasAd;					//当前关卡状态是否可以展示底部广告栏

	void Awake()
	{
		// For example, with the max level at 4, hasAd stays false and no banner is shown.
		if(UIUserDatasMgr.getMaxStageLevel() >= 5 && !DDJni.IsIAPNoAD() && !BridgeMgr.IsNoAdsDevice()) {
			hasAd = true;
		}

		float fAdHeight = DDJni.GetAdHeight();
		RectTransform rectTransform = bottomBar.GetComponent<RectTransform>();
		if(null != rectTransform) {
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, fAdHeight);
		}

		//按钮区UI下移广告栏高度
		foreach (GameObject pageContent in allPageContents) {
			rectTransform = pageContent.GetComponent<RectTransform>();
			if(null != rectTransform) {
				rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, fAdHeight);
			}
		}

		// Read before the safe-area padding is added, so hiding the bar removes only the ad height
		// from each page's offset.
		float yHeight = bottomBar.GetComponent<RectTransform>().sizeDelta.y;
		//IphoneX比较特殊，有额外的安全区
		if(DDJni.IsIphoneX()) {
			Rect safetyArea = DDJni.GetSafetyArea(true);
			int downHeight = (int)(Utils.GetCanvasSize().y - safetyArea.yMax);

			rectTransform = bottomBar.GetComponent<RectTransform>();
			if(null != rectTransform) {
				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + downHeight);
			}

			foreach (GameObject pageContent in allPageContents) {
				rectTransform = pageContent.GetComponent<RectTransform>();
				if(null != rectTransform) {
					rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + downHeight);
				}
			}

			rectTransform = safeArea.GetComponent<RectTransform>();
			// The safeArea block is given the bottom inset as its height.
			rectTransform.sizeDelta = new Vector2(rectTransform.offsetMin.x, downHeight);
		}
		//如果主关卡显示Ad,则可以展示Ad
		if(!hasAd) {
			//不能展示Ad的情况下. 按钮区下移广告栏与内容区
			bottomBar.SetActive(false);
			foreach (GameObject pageContent in allPageContents) {
				RectTransform contentRect = pageContent.GetComponent<RectTransform>();
				if(null != contentRect) {
					contentRect.offsetMin = new Vector2(contentRect.offsetMin.x, contentRect.offsetMin.y - yHeight);
				}
			}
		}else {
			//主界面显示
			string adToken = DGSta.GetToken(SaStaAdPosition.Main, UIUserDatasMgr.getMaxStageLevel());
			SaAdManagers.ShowBanner(true, false, adToken);
		}

		// The story map gets the bar reference whether or not the bar is shown.
		story.bottomBar = bottomBar;
	}

	/// <summary>
	/// 加载进来,场景过渡完成之后的回调
	/// </summary>
	public void OnEnter()
	{
		story.HallItemStart();
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape)) {
			DDJni.OnBackPressed();
		}
	}
}
