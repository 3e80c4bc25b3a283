/*
 * Runs the leaderboard dialog for the bombs ranking task. It fetches, or reads from cache, a
 * SaRank array for the current task id, fills a table view with it, and pins a floating copy of
 * the player's own row to the top or bottom edge while that row is scrolled out of view. The task
 * step is read in Start and later pushed through eventChangeStep, and it decides the layout: step
 * 1 shows the countdown and rank, step 2 refetches and turns the panel into a reward claim screen,
 * and step 3 closes it. Claiming animates the reward onto the canvas root, grants it, reports the
 * bonus to the task and dismisses the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Ixberex;

public class BombsRankingPanel : SaDialog, UITableViewDelegate, UITableViewDataSource
{
	/// <summary>
	/// Drives the overlay message in StatusChanged; None hides the overlay so the table shows.
	/// </summary>
	public enum BombsRankingStatus {
		None,
		Loading,
		Empty,
		Error,
	}

	public CloseCallBack closeCallBack;	
	public Text timeText;
	public UITableView tableview;
	public BgAnimation bgAnimation;
	public GameObject statusGo;
	public Text statusText;		
	public Text rankText;
	public Image haibao;
	
	/// <summary>
	/// Single pinned copy of the player's row, created lazily by GetSelfCell and parented outside
	/// the scrolling content so it stays put.
	/// </summary>
	private BombsRankingCell				cellSelf;
	public GameObject						prefabCell;
	public GameObject						aniPanel;
	public GameObject						rewardPanel;
	public GameObject						bottomPanel;
	public GameObject						infoPanel;
	public GameObject						infoBg;

	/// <summary>
	/// Index of the player's row in ranksData, or -1 when there is no data or no match; every
	/// pinned-row path returns early on -1.
	/// </summary>
	private int								selfIndex = -1;
	private bool							up;
	/// <summary>
	/// topY and bottomY are scroll offsets, set by UpdateSelfPos, at which the player's row passes
	/// the top or bottom edge of the visible area.
	/// </summary>
	private float							topY;
	private float							bottomY;
	private SaRank[]						ranksData;
	private float							timer = 1f;
	private BombsRankingStatus				status = BombsRankingStatus.Loading;
	private Vector2							offset = Vector2.zero;
	
	private Vector2							size;	
	/// <summary>
	/// Parallel lists filled by RewardProp: items[i] is a prop id and nums[i] its amount. OnClaim
	/// treats null items as "no reward" and skips the animation.
	/// </summary>
	private List<int>						items = null;
	private List<int> 						nums = null;

	/// <summary>
	/// Set when the panel opens outside steps 1 and 5, so the first switch to step 1 fetches the
	/// leaderboard.
	/// </summary>
	private bool										waitForAccept = false;

	private GameObject						toggleGO;
	private GameObject						ToggleObject
	{
        get
        {
            if (null == toggleGO)
            {
                toggleGO = bottomPanel.transform.Find("Toggle").gameObject;
            }
            return toggleGO;
        }
    }

	public bool								isGameEndShow{get;set;}
	public bool								isIconClickShow{get;set;}

	/// <summary>
	/// Table callbacks are wired in Awake so they are in place before Start triggers any
	/// ReloadData.
	/// </summary>
	protected void Awake()
	{
		base.Awake();
		tableview.Delegate = this;
		tableview.Datasource = this;
	}

	protected void Start()
	{
		TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);
		base.Start();
		if(!isGameEndShow)
		{
			SaSFX.Current.ShowPanelSound();
		}

		float panelHeight = transform.parent.GetComponent<RectTransform>().rect.height;
		// bgAnimation
		float bgHeight = bgAnimation.GetComponent<RectTransform>().rect.height;
		// Shrinks the background only when it is taller than the parent. For example, a panel of
		// 1000 and a background of 1190 give 1000/1200 ≈ 0.83; the extra 10 leaves a margin.
		if(panelHeight<bgHeight)
		{
			float bgScale = panelHeight / (bgHeight+10f);
			bgAnimation.transform.localScale = new Vector3(bgScale,bgScale,bgScale);
		}
		UITaskBombsRanking	task = UITaskBombsRanking.Current;
		task.eventRefreshCountDown += RefreshTime;
		task.eventChangeStep += ChangeStep;
		int	step = task.GetTaskStep();

		// A game-end opening tries the cache first, and other openings in steps 1 or 5 request
		// fresh data. Any other step defers loading to ChangeStep.
		if((1==step || 5==step) && isGameEndShow)
		{
			UpdateCachedData();
		}
		else if(1==step || 5==step)
		{
			UpdateData();
		}
		else
		{
			waitForAccept = true;
		}
		// Applies the layout for the step read here; later step changes arrive through
		// eventChangeStep.
		ChangeStep(step);
		StatusChanged();

		if(1==step)
		{
			RefreshTime();
		}
	}

	/// <summary>
	/// Also drops the leaderboard handler, because a request started by UpdateData or
	/// UpdateCachedData may still be pending.
	/// </summary>
	protected void OnDestroy()
	{
		UITaskBombsRanking	task = UITaskBombsRanking.Current;
		task.eventRefreshCountDown -= RefreshTime;
		task.eventChangeStep -= ChangeStep;
		SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
		base.OnDestroy();
		TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
	}

	public void OnClose()
	{
		SaSFX.Current.PlayButtonClose();
		bgAnimation.finishCall = OnExitAnimationFinish;
		bgAnimation.PalyEixtAnimation();
	}

	/// <summary>
	/// With rewards, the reward graphic and the mask are moved to the canvas root so they outlive
	/// the panel's exit animation. light2 flies to the centre and scales up over 1 s, then PropAni
	/// grants the items. Without rewards the panel just exits.
	/// </summary>
	public void OnClaim()
	{
		SaSFX.Current.PlayButtonSound();
		if(items!=null)
		{
			Transform maskPanel = transform.Find("maskPanel");
			Transform light2 = rewardPanel.transform.Find("light2");
			Transform rewardText = light2.transform.Find("rewardText");
			rewardText.SetParent(rewardPanel.transform.parent,true);
			maskPanel.gameObject.SetActive(true);
			maskPanel.SetParent(CRScaleCanvas.Canvas,true);
			light2.SetParent(CRScaleCanvas.Canvas,true);
			iTween.MoveTo(light2.gameObject, new Vector3(0,0,0), 1f);
			iTween.ScaleTo(light2.gameObject, new Vector3(1.5f,1.5f,1.5f),1f);
			StartCoroutine(PropAni());
		}
		else
		{
			bgAnimation.finishCall = OnExitFinish;
			bgAnimation.PalyEixtAnimation();
		}
	}

	/// <summary>
	/// Waits past the 1 s tween and starts the exit animation, then grants each reward. Coins fly
	/// from the reward icon to the coin counter and are added to the balance; other props are saved
	/// as local rewards. The reparented light2 and mask are destroyed after short delays.
	/// </summary>
	IEnumerator PropAni()
	{
		yield return new WaitForSeconds(1.6f);
		bgAnimation.finishCall = OnExitFinish;
		bgAnimation.PalyEixtAnimation();
		for(int i=0;i!=items.Count;i++)
		{
			BrPropId item = (BrPropId)items[i];
			if(BrPropId.Coins == item)
			{
				Transform coinsTrans = CRScaleCanvas.Canvas.Find("light2/reward/jinbi");
				GameObject tempCoinSourceLocV2;
				// The coin flight targets the map panel's coin object when that panel exists,
				// otherwise this panel's own top bar icon.
				if(null!=TaskMapPanel.Current){
					tempCoinSourceLocV2 = TaskMapPanel.Current.TempCoinObj;
				}else{
					tempCoinSourceLocV2 = transform.Find("commonTopUiPanel/commonBgLaout/coinBgSp/coinIcon").gameObject;
				}
				SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(coinsTrans.position, tempCoinSourceLocV2.transform.position,BrPropId.Coins);
				UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + nums[i], true, true);
			}
			else
			{
				BrProp prop = new BrProp();
				prop.propId = item;
				prop.propNum = nums[i];
				SaUiRewardMgr.Current.SaveLocalRewardProp(prop, false);
			}
		}
		GameObject.Destroy(CRScaleCanvas.Canvas.Find("light2").gameObject,0.3f);
		GameObject.Destroy(CRScaleCanvas.Canvas.Find("maskPanel").gameObject,0.6f);
	}

	/// <summary>
	/// Shares only when sharing is on and the toggle is checked, then reports the player's rank to
	/// the task. It reads ranksData[selfIndex], so the player's row must have been found.
	/// </summary>
	private void OnExitFinish()
	{

		if(SaShare.IsOn())
		{
			if (ToggleObject.GetComponent<Toggle>().isOn)
			{
				SaShare.CollectsBomb(ranksData[selfIndex].rank);
			}
		}

		UITaskBombsRanking.Current.SetCollectBonus(ranksData[selfIndex].rank, isIconClickShow);
		Dismiss("cancel");
	}

	/// <summary>
	/// Retry acts only after a failed fetch. ranksData is null in that state, so UpdateData starts
	/// a new request.
	/// </summary>
	public void OnRetry()
	{
		if(BombsRankingStatus.Error == status)
		{
			UpdateData();
			StatusChanged();
		}
	}

	private string GetSelfUid()
	{
		return SaFBData.Current.Account.UserId;
	}

	/// <summary>
	/// Order matters: the pinned row is hidden, then selfIndex and the scroll thresholds are
	/// recomputed from the new data before the rank text and the table are refreshed.
	/// </summary>
	private void OnReloadData()
	{
		HideSelf();
		UpdateSelfIndex();
		UpdateSelfPos();
		StatusChanged();
		UpdateRank();
		tableview.ReloadData();
	}

	/// <summary>
	/// Matches by user id and takes the first hit; null data or no match leaves -1.
	/// </summary>
	private void UpdateSelfIndex()
	{
		if(null!=ranksData)
		{
			string uid = GetSelfUid();
			for(int i=0;i<ranksData.Length;i++)
			{
				SaRank rank = ranksData[i];
				if(uid.Equals(rank.uid))
				{
					selfIndex = i;
					return;
				}
			}
		}
		selfIndex = -1;
	}
	
	/// <summary>
	/// Both branches come to (selfIndex + 1) * cellHeight - tbHeight. With cellHeight 100, tbHeight
	/// 450 and selfIndex 10, n1 = 4 and n2 = 5, so bottomY = 6*100 + 50 = 650, while topY = 1000.
	/// </summary>
	private void UpdateSelfPos()
	{	
		if(-1==selfIndex) return;
		float cellHeight = prefabCell.GetComponent<RectTransform>().rect.height;
		float tbHeight = tableview.GetComponent<RectTransform>().sizeDelta.y;
		int n1 = Mathf.FloorToInt(tbHeight/cellHeight);
		int n2 = Mathf.CeilToInt(tbHeight/cellHeight);
		if(n2==n1)
		{	
			bottomY = (selfIndex + 1) * cellHeight - tbHeight;
		}
		else
		{
			bottomY = (selfIndex - n1) * cellHeight + (n2*cellHeight - tbHeight);
		}
		topY = selfIndex * cellHeight;
	}

 	/// <summary>
 	/// Creates the pinned cell on first use. It is placed 5 units below the panel top when up is
 	/// true, otherwise at the panel's bottom edge with the same 5-unit inset.
 	/// </summary>
 	private BombsRankingCell GetSelfCell(bool up)
	{
		BombsRankingCell selfc = cellSelf;
		RectTransform panel = tableview.transform.parent as RectTransform;

		if(null==selfc)
		{
			selfc = GameObject.Instantiate(prefabCell).GetComponent<BombsRankingCell>();
			selfc.rcTransform.SetParent(panel, false);
			cellSelf = selfc;
		}

		float x = selfc.rcTransform.anchoredPosition.x;
		if(up)
		{
			selfc.rcTransform.anchoredPosition = new Vector2(x, -5f);
		}
		else
		{
			selfc.rcTransform.anchoredPosition = new Vector2(x, -(panel.sizeDelta.y - selfc.rcTransform.sizeDelta.y) + 5f);
		}
		return selfc;
	}


	private void ShowSelf(bool up)
	{
		if(-1!=selfIndex)
		{
			GetSelfCell(up).gameObject.SetActive(true);
			cellSelf.SetData(ref ranksData[selfIndex], 300);
		}
		else
		{
			HideSelf();
		}
	}

	private void HideSelf()
	{
		if(null!=cellSelf)
		{
			cellSelf.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Formats the task countdown as hh:mm:ss. For 3725 seconds, hours are 01, 125/60 gives 02 and
	/// 125%60 gives 05, so the text is "01:02:05". Hours above 99 simply print more digits.
	/// </summary>
	private void RefreshTime()
	{
		float seconds = UITaskBombsRanking.Current.GetCountDown();
		string hh = string.Format("{0:D2}", Mathf.FloorToInt(seconds/3600) );
		string mm = string.Format("{0:D2}", Mathf.FloorToInt((seconds%3600)/60) );
		string ss = string.Format("{0:D2}", Mathf.FloorToInt((seconds%3600)%60));
		timeText.text = hh + ":" + mm + ":" + ss;
	}

	/// <summary>
	/// Step 3 fires the close callback and destroys the panel. Step 2 clears the data, shows
	/// Loading, refetches and stops the countdown. Its UpdateRank call only blanks the reward rank,
	/// because selfIndex is -1 until OnChapterLeaderBoard reloads. Steps outside 1–3 show a blank
	/// timer.
	/// </summary>
	private void ChangeStep(int step)
	{
		if(3 == step)
		{
			if(null!=closeCallBack)
			{
				closeCallBack();
			}
			GameObject.Destroy(this.gameObject);
		}			
		else if(1==step || 2==step)
		{
			if(1==step)
			{
				if(waitForAccept)
				{
					waitForAccept = false;
					UpdateData();
				}
				ActivityStart();
				UpdateRank();
			}
			else if(2==step)
			{
				ranksData = null;
				OnReloadData();
				status = BombsRankingStatus.Loading;
				StatusChanged();
				UpdateData();		
				UITaskBombsRanking.Current.eventRefreshCountDown -= RefreshTime;
				ActivityEnd();
				UpdateRank();
			}
		}
		else
		{
			timeText.text = "--:--:--";
		}
	}

	void ActivityStart()
	{
		aniPanel.SetActive(true);
		rewardPanel.SetActive(false);
		bottomPanel.transform.Find("Ok").gameObject.SetActive(true);
		ToggleObject.SetActive(false);
		haibao.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_huodong_haibao");
		haibao.gameObject.SetActive(true);
		infoBg.gameObject.SetActive(false);
		infoPanel.transform.Find("timeBgGreen").gameObject.SetActive(true);
		infoPanel.transform.Find("timeBgRed").gameObject.SetActive(false);
	}

	void ActivityEnd()
	{
		aniPanel.SetActive(false);
		rewardPanel.SetActive(false);
		haibao.gameObject.SetActive(false);
		infoBg.gameObject.SetActive(true);
		infoPanel.SetActive(false);
		bottomPanel.transform.Find("Ok").gameObject.SetActive(true);
		ToggleObject.SetActive(false);
	}
	
	/// <summary>
	/// In step 1 shows the player's rank. In step 2 builds the reward view, swaps Close and Ok for
	/// the Claim button, and shows the share toggle only when sharing is on. Without a player row,
	/// the rank text is cleared.
	/// </summary>
	private void UpdateRank()
	{
		int	step = UITaskBombsRanking.Current.GetTaskStep();
		if(-1 != selfIndex)
		{
			if(step == 1)
			{
				rankText.text = (ranksData[selfIndex].rank).ToString();
			}
			else if(step==2)
			{
				RewardProp();
				bgAnimation.transform.Find("Close").gameObject.SetActive(false);
				bottomPanel.transform.Find("Ok").gameObject.SetActive(false);
				GameObject claim = bottomPanel.transform.Find("Claim").gameObject;
				claim.SetActive(true);
				iTween.ScaleTo(claim, new Vector3(1f,1f,1f), 0.6f);
				rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = (ranksData[selfIndex].rank).ToString();
				if(SaShare.IsOn())
				{
					ToggleObject.SetActive(true);
				}

				// The listener is removed before isOn is set, so this programmatic change does not
				// write the preference back. It is re-added once, so repeated calls never stack
				// listeners.
				if (ToggleObject.activeSelf)
				{
					Toggle toggle = ToggleObject.GetComponent<Toggle>();
					toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
					toggle.isOn=SaShare.IsCheck(SaShare.Id.Others);
					toggle.onValueChanged.AddListener(OnToggleValueChanged);
				}
			}
		}
		else
		{
			if(step == 1){
				rankText.text = string.Empty;
			}else if(step == 2){
				rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = string.Empty;
			}
		}
	}
	
	void OnToggleValueChanged(bool value)    
	{
		SaShare.SetCheck(SaShare.Id.Others, value);
	}
	
	/// <summary>
	/// Reads the rank's bonus into items and nums. With no bonus, the prop area is hidden, the rank
	/// graphic is centred and Claim reads "OK", so OnClaim exits straight away.
	/// </summary>
	private void RewardProp()
	{
		rewardPanel.SetActive(true);
		SaGameConfig.GetBombsLeaderBonus(ranksData[selfIndex].rank , out items , out nums);
		if(null==items)
		{
			rewardPanel.transform.Find("light2").gameObject.SetActive(false);
			Transform l1 = rewardPanel.transform.Find("light1");
			l1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			bottomPanel.transform.Find("Claim/Text").GetComponent<Text>().text = "OK";
			return;
		}
		Transform prop = rewardPanel.transform.Find("light2/reward");
		for(int i = 0 ; i != prop.childCount ; i ++)
		{
			prop.GetChild(i).gameObject.SetActive(false);
		}
		for(int i=0;i!=items.Count;i++)
		{
			BrPropId item = (BrPropId)items[i];
			if(BrPropId.Coins == item)
			{
				Transform coins = prop.transform.Find("jinbi");
				coins.gameObject.SetActive(true);
				// The coin animation index is capped at 5: rank 2 plays
				// "animation_xxjm_jiangli_2", and rank 7 plays the _5 one.
				int index = ranksData[selfIndex].rank > 5 ? 5 : ranksData[selfIndex].rank;
				coins.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0,string.Format("animation_xxjm_jiangli_{0}",index),true);
				coins.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
			}
			else
			{
				Transform props = prop.transform.Find("daoju");
				props.gameObject.SetActive(true);
               	props.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(item);
				props.transform.Find("Text").GetComponent<Text>().text = "x" + nums[i].ToString();
			}
		}
	}

	
	/// <summary>
	/// Existing data only re-derives the status. Otherwise a request is started and
	/// OnChapterLeaderBoard is subscribed to receive it. The second argument is 10 for a game-end
	/// opening and 0 otherwise.
	/// </summary>
	private void UpdateData()
	{
		if(null!=ranksData)
		{
			status = ranksData.Length>0 ? BombsRankingStatus.None : BombsRankingStatus.Empty;
		}
		else 
		{
			ranksData = null;
			status = BombsRankingStatus.Loading;
			SaActivityMgr.Instance.eventElementLeaderboard += OnChapterLeaderBoard;
			SaActivityMgr.Instance.ElementLeaderboard(UITaskBombsRanking.Current.taskId.ToString(),isGameEndShow?10:0 );
		}
	}
	
	/// <summary>
	/// Uses the cached board for this task id when it has rows; a missing or empty cache falls back
	/// to a request. After a cached load, a scroll callback is sent with the current offset so the
	/// pinned row appears before the user scrolls.
	/// </summary>
	private void UpdateCachedData()
	{
		ranksData = SaActivityMgr.Instance.GetElementLeaderboardCache(UITaskBombsRanking.Current.taskId.ToString());
		if(null==ranksData || ranksData.Length==0)
		{
			SaActivityMgr.Instance.eventElementLeaderboard += OnChapterLeaderBoard;
			SaActivityMgr.Instance.ElementLeaderboard(UITaskBombsRanking.Current.taskId.ToString(),isGameEndShow?10:0);
		}
		else
		{
			status = BombsRankingStatus.None;
			OnReloadData();
			tableview.Delegate.OnScrollChanged(tableview.GetOffset());
		}
	}
	
	/// <summary>
	/// One-shot handler: it unsubscribes, caches the result (even null) under the task id, and sets
	/// the status. Null gives Error, an empty array gives Empty, and anything else gives None.
	/// </summary>
	private void OnChapterLeaderBoard(SaRank[] ranks, string activityId)
	{
		SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
		SaActivityMgr.Instance.SetElementLeaderboardCache(UITaskBombsRanking.Current.taskId.ToString(), ranks);
		ranksData = ranks;
		if(null==ranks)
		{
			status = BombsRankingStatus.Error;
		}
		else if(ranks.Length==0)
		{
			status = BombsRankingStatus.Empty;
		}
		else
		{
			status = BombsRankingStatus.None;
		}		
		OnReloadData();
		
	}

	/// <summary>
	/// Plain close path: fires the close callback and dismisses without reporting a bonus, unlike
	/// OnExitFinish.
	/// </summary>
	private void OnExitAnimationFinish()
	{
		if(null != closeCallBack)
		{
			closeCallBack();		
		}
		Dismiss("cancel");
	}
	
	private void StatusChanged()
	{
		if(BombsRankingStatus.Loading==status)
		{
			statusGo.SetActive(true);
			statusText.text = I2.Loc.ScriptLocalization.Get("Loading");	
		}
		else if(BombsRankingStatus.Empty==status)
		{
			statusGo.SetActive(true);
			statusText.text = I2.Loc.ScriptLocalization.Get("No data");	
		}
		else if(BombsRankingStatus.Error==status)
		{
			statusGo.SetActive(true);
			statusText.text = I2.Loc.ScriptLocalization.Get("Click me to retry");	
		}
		else
		{
			statusGo.SetActive(false);
		}
	}
	
	/// <summary>
	/// Direction comes from comparing with the previous offset. The pinned row shows once the
	/// offset passes topY while moving up, or drops below bottomY while moving down. It hides when
	/// the offset comes back, with a 1-unit tolerance at topY.
	/// </summary>
	void UITableViewDelegate.OnScrollChanged(Vector2 pos)
	{
		up = pos.y>offset.y;
		offset = pos;
		if(-1==selfIndex) return;
		if((up && pos.y>topY) || (!up && pos.y<bottomY) )
		{
			if(null==cellSelf)
			{
				ShowSelf(up);
			}
			else
			{
				GetSelfCell(up).gameObject.SetActive(true);
				cellSelf.SetData(ref ranksData[selfIndex], 300);
			}
		}
		else if( (!up&&(pos.y<topY || Mathf.Abs(pos.y-topY)<1f)) || (up&&pos.y>bottomY) )
		{			
			HideSelf();
		}
	}
	
	float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
	{
		return prefabCell.GetComponent<RectTransform>().rect.height;
	}
	
	uint UITableViewDataSource.NumberOfCells(UITableView tableview)
	{
		if(null == ranksData)
		{
			return 0;
		}
		
		return (uint)ranksData.Length;
	}
	
	/// <summary>
	/// Reuses a dequeued cell when one is available, otherwise instantiates the prefab.
	/// </summary>
	UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
	{
		BombsRankingCell cell	= tableview.DequeueReusableCell() as BombsRankingCell;

		if( null == cell)
		{
			GameObject go	= GameObject.Instantiate(prefabCell) as GameObject;
			cell	= go.GetComponent<BombsRankingCell>();
		}

		cell.SetData(ref ranksData[index], 300);

		return cell;
	}	

	/// <summary>
	/// Shows the full-screen ad only when the game-end flag is set, then clears the flag so the ad
	/// plays once per setting.
	/// </summary>
	void PlayAd5(){
		if(UIUserDatasMgr.showFullAtGameEnd){
			SaAdManagers.GetInstance().ShowWinFullAd(68, 0);
			UIUserDatasMgr.showFullAtGameEnd=false;
		}
	}
}
