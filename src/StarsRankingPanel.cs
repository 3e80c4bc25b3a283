/*
 * A dialog that shows a star leaderboard in a scrolling table and keeps the player's own row
 * pinned to the top or bottom edge while that row is scrolled out of view. Start subscribes to the
 * UITaskStarsRanking countdown and step events and uses the task step to choose between the cached
 * board, a network request or waiting. Requests go through SaActivityMgr, and OnChapterLeaderBoard
 * takes the reply, caches it, sets the status and calls OnReloadData. OnReloadData recomputes the
 * player's index and pin offsets and reloads the table. When the step changes to 2, the board is
 * fetched again and the reward and Claim layout is built, and OnClaim animates and grants the
 * rewards before dismissing. ranksData, selfIndex, status and the items/nums reward lists are
 * shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using Ixberex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Serves as both the delegate and the data source of its own table view. Row count, row height,
/// cell content and scroll notifications therefore all come from this class's ranksData and
/// selfIndex.
/// </summary>
public class StarsRankingPanel : SaDialog, UITableViewDelegate, UITableViewDataSource
{
    /// <summary>
    /// None hides the status overlay. Each other value makes StatusChanged show a localized
    /// message.
    /// </summary>
    public enum StarsRankingStatus
    {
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

    /// <summary>
    /// Extra cell instance that lives outside the table's scrolling content and shows the pinned
    /// player row. GetSelfCell creates it lazily.
    /// </summary>
    private StarsRankingCell cellSelf;

    /// <summary>
    /// Index in ranksData of the first entry whose uid matches the signed-in account, or -1 when
    /// there is no data or no match. The self-related methods check for -1 before indexing.
    /// </summary>
    private int selfIndex = -1;

    public GameObject prefabCell;

    public GameObject aniPanel;

    public GameObject rewardPanel;

    public GameObject bottomPanel;

    public GameObject infoPanel;

    public bool isGameEndShow { get; set; }

    public bool isIconClickShow { get; set; }

    /// <summary>
    /// Scroll direction of the latest OnScrollChanged call: true when the offset's y grew.
    /// </summary>
    private bool up;

    /// <summary>
    /// Offset computed by UpdateSelfPos. When scrolling up beyond it, the player's row has left the
    /// top of the view.
    /// </summary>
    private float topY;

    /// <summary>
    /// Offset computed by UpdateSelfPos. When scrolling down below it, the player's row is past the
    /// bottom edge.
    /// </summary>
    private float bottomY;

    private SaRank[] ranksData;

    private Vector2 size;

    /// <summary>
    /// Parallel lists filled by SaGameConfig.GetStarsLeaderBonus in RewardProp. items[i] is cast to
    /// BrPropId and nums[i] is its amount. A null items list makes OnClaim skip the reward
    /// animation.
    /// </summary>
    private List<int> items;
    private List<int> nums;

    /// <summary>
    /// Starts at Loading so the overlay shows the loading text until a response or cached board
    /// arrives.
    /// </summary>
    private StarsRankingPanel.StarsRankingStatus status = StarsRankingPanel.StarsRankingStatus.Loading;

    private float timer = 1f;

    /// <summary>
    /// Set by Start when the step is neither 1 nor 5, so no request is made yet. ChangeStep(1)
    /// clears it and fetches.
    /// </summary>
    private bool waitForAccept;

    /// <summary>
    /// Previous scroll offset. It is compared with the new one to find the scroll direction.
    /// </summary>
    private Vector2 offset = Vector2.zero;

    private GameObject toggleGO;

    /// <summary>
    /// Finds the "Toggle" child of bottomPanel on first use and caches it. Unity's null check also
    /// re-finds it if the cached object was destroyed.
    /// </summary>
    private GameObject ToggleObject
    {
        get
        {
            if (null == toggleGO)
            {
                toggleGO = this.bottomPanel.transform.Find("Toggle").gameObject;
            }
            return toggleGO;
        }
    }

    /// <summary>
    /// The table is wired to this instance before Start, so any table query already reaches this
    /// class.
    /// </summary>
    protected void Awake ()
    {
        base.Awake ();
        this.tableview.Delegate = this;
        this.tableview.Datasource = this;
    }

    protected void Start ()
    {
        // Sends HIDE_SIDE_MENU here; OnDestroy sends SHOW_SIDE_MENU when the panel goes away.
        TSingleton<EventSystem>.S.Send (eUILevelMapMessage.HIDE_SIDE_MENU);
        base.Start ();
        if (!isGameEndShow)
        {
            SaSFX.Current.ShowPanelSound ();
        }

        // Shrinks the background uniformly when the parent is shorter than it, keeping a 10-unit
        // margin. Example: parent 900 and background 1190 give 900 / 1200 = 0.75.
        float parentH = transform.parent.GetComponent<RectTransform>().rect.height;
        float selfH = bgAnimation.GetComponent<RectTransform>().rect.height;
        if (parentH < selfH)
        {
            float rate = parentH / (selfH + 10);
            bgAnimation.transform.localScale = new Vector3(rate, rate, rate);
        }
            
        // These subscriptions are removed again in OnDestroy.
        UITaskStarsRanking current = UITaskStarsRanking.Current;
        current.eventRefreshCountDown += RefreshTime;
        current.eventChangeStep += ChangeStep;
        int taskStep = UITaskStarsRanking.GetTaskStep ();
        // Steps 1 and 5 load data at once: from the cache when opened at game end, otherwise by
        // request. Any other step defers the request until ChangeStep receives step 1.
        if ((taskStep == 1 || taskStep == 5) && isGameEndShow)
        {
            UpdateCachedData();
        }
        else if (taskStep == 1 || taskStep == 5)
        {
            UpdateData ();
        }
        else
        {
            waitForAccept = true;
        }

        // Running the step handler with the current step sets the panel layout. For step 2 it also
        // clears the board and requests it again.
        ChangeStep (taskStep);
        StatusChanged ();
        // Only step 1 gets an initial countdown text here. Later updates arrive through
        // eventRefreshCountDown.
        if (taskStep == 1)
        {
            RefreshTime ();
        }
    }

    protected void OnDestroy ()
    {
        UITaskStarsRanking current = UITaskStarsRanking.Current;
        current.eventRefreshCountDown -= RefreshTime;
        current.eventChangeStep -= ChangeStep;
        // Removes the leaderboard handler in case the panel closes before a reply arrives.
        // Otherwise the handler removes itself.
        SaActivityMgr.Instance.eventStarLeaderBoard -= OnChapterLeaderBoard;
        base.OnDestroy ();
        TSingleton<EventSystem>.S.Send (eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    /// <summary>
    /// Plays the exit animation. OnExitAnimationFinish then runs closeCallBack and dismisses the
    /// dialog.
    /// </summary>
    public void OnClose ()
    {
        SaSFX.Current.PlayButtonClose ();
        bgAnimation.finishCall = new AnimationFinish (this.OnExitAnimationFinish);
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// With rewards, the reward graphic is lifted out of the panel and animated before PropAni
    /// grants the rewards. Without rewards, the dialog just exits through OnExitFinish.
    /// </summary>
    public void OnClaim ()
    {
        SaSFX.Current.PlayButtonSound ();
        if (items != null)
        {
            // Move the reward line to mask panel to avoid hide by scroll mask
            Transform maskPanel = base.transform.Find ("maskPanel");
            Transform light = rewardPanel.transform.Find ("light2");
            Transform rewardText = light.transform.Find ("rewardText");
            // Reparenting with worldPositionStays true keeps each object where it is on screen.
            // The mask and light move onto CRScaleCanvas.Canvas, so they outlive the panel's exit
            // animation and PropAni can find them there by name.
            rewardText.SetParent (rewardPanel.transform.parent, true);
            maskPanel.gameObject.SetActive (true);
            maskPanel.SetParent (CRScaleCanvas.Canvas, true);
            light.SetParent (CRScaleCanvas.Canvas, true);

            // The light moves to the origin and grows to 1.5 times its size over one second.
            // PropAni waits 1.6 seconds, so this tween finishes first.
            iTween.MoveTo (light.gameObject, new Vector3 (0f, 0f), 1f);
            iTween.ScaleTo (light.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 1f);
            StartCoroutine (PropAni ());
        }
        else
        {
            bgAnimation.finishCall = new AnimationFinish (this.OnExitFinish);
            bgAnimation.PalyEixtAnimation();
        }
    }

    /// <summary>
    /// Waits for the claim tween, starts the exit animation, then grants each reward entry. Coins
    /// fly to the coin counter and are added to the balance; other props are saved as local
    /// rewards. Finally the reparented light and mask are destroyed after short delays.
    /// </summary>
    private IEnumerator PropAni ()
    {
        yield return new WaitForSeconds (1.6f);
        bgAnimation.finishCall = new AnimationFinish (this.OnExitFinish);
        bgAnimation.PalyEixtAnimation();

        for (int i = 0; i != items.Count; i++)
        {
            BrPropId type = (BrPropId)items [i];
            if (type == BrPropId.Coins)
            {
                var from = CRScaleCanvas.Canvas.Find ("light2/reward/jinbi");
                GameObject to;
                // The coins fly to TaskMapPanel's coin object when that panel exists, otherwise to
                // this panel's own top-bar coin icon.
                if (TaskMapPanel.Current != null)
                {
                    to = TaskMapPanel.Current.TempCoinObj;
                }
                else
                {
                    to = this.transform.Find ("commonTopUiPanel/commonBgLaout/coinBgSp/coinIcon").gameObject;
                }
                SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop (from.transform.position, to.transform.position, BrPropId.Coins);
                // The new balance is the current coins plus the reward amount. Example: 1200 coins
                // and a reward of 50 give SetCoin(1250, ...).
                UIUserDatasMgr.SetCoin (UIUserDatasMgr.GetInstance ().Coins + nums [i], true, true);
            }
            else
            {
                BrProp prop;
                prop = new BrProp ();

                prop.propId = type;
                prop.propNum = nums [i];
                SaUiRewardMgr.Current.SaveLocalRewardProp (prop, false);
            }
        }

        Destroy (CRScaleCanvas.Canvas.Find("light2").gameObject, 0.3f);
        Destroy (CRScaleCanvas.Canvas.Find("maskPanel").gameObject, 0.6f);
    }

    /// <summary>
    /// Shares only when sharing is on and the toggle is checked. It then records the bonus as
    /// collected for the player's rank and dismisses the dialog. ranksData[selfIndex] is read
    /// directly; UpdateRank turns on the Claim button only in its branch where selfIndex is not -1.
    /// </summary>
    private void OnExitFinish ()
    {
        if (SaShare.IsOn() && ToggleObject.GetComponent<Toggle>().isOn)
        {
            SaShare.LeaderboardStar();
        }
        UITaskStarsRanking.SetCollectBonus (ranksData [selfIndex].rank, isIconClickShow);
        this.Dismiss ("cancel");
    }

    public void OnRetry ()
    {
        // After an error, OnChapterLeaderBoard has stored a null board, so UpdateData takes its
        // request branch and sends a new request.
        if (status == StarsRankingPanel.StarsRankingStatus.Error)
        {
            this.UpdateData ();
            this.StatusChanged ();
        }
    }

    private string GetSelfUid ()
    {
        return SaFBData.Current.Account.UserId;
    }

    /// <summary>
    /// The order matters. The stale pinned cell is hidden, the index is recomputed before the
    /// offsets that depend on it, and the table reloads last so NumberOfCells sees the new array.
    /// </summary>
    private void OnReloadData ()
    {
        this.HideSelf ();
        this.UpdateSelfIndex ();
        this.UpdateSelfPos ();
        this.StatusChanged ();
        this.UpdateRank ();
        this.tableview.ReloadData ();
    }

    /// <summary>
    /// Linear scan in which the first matching uid wins. It leaves -1 when the board is null or the
    /// player is absent.
    /// </summary>
    private void UpdateSelfIndex ()
    {
        if (ranksData != null)
        {
            string selfUid = GetSelfUid ();
            for (int i = 0; i < ranksData.Length; i++)
            {
                if (selfUid.Equals(ranksData[i].uid))
                {
                    this.selfIndex = i;
                    return;
                }
            }
        }
        this.selfIndex = -1;
    }

    private void UpdateSelfPos ()
    {
        if (this.selfIndex == -1)
        {
            return;
        }
        float height = this.prefabCell.GetComponent<RectTransform> ().rect.height;
        float y = this.tableview.RectTransform.sizeDelta.y;
        // num and num2 are the floor and ceiling of how many rows fit in the view. They differ
        // when the view ends partway through a row.
        int num = Mathf.FloorToInt (y / height);
        int num2 = Mathf.CeilToInt (y / height);
        if (num2 == num)
        {
            // The view holds a whole number of rows, so bottomY is the offset at which the
            // player's row sits right at the bottom edge. Example: height 100, view 400, selfIndex
            // 10 gives 11*100 - 400 = 700.
            this.bottomY = (float)(this.selfIndex + 1) * height - y;
        }
        else
        {
            // Partial-row case. Example: row height 100, view 450 and selfIndex 10 give num 4 and
            // num2 5, so (10 - 4) * 100 + (500 - 450) = 650.
            this.bottomY = (float)(this.selfIndex - num) * height + ((float)num2 * height - y);
        }
        // The player's row leaves the top of the view once the offset passes its top edge.
        // Example: index 10 at height 100 gives 1000.
        this.topY = (float)this.selfIndex * height;
    }

    /// <summary>
    /// Creates the pinned cell once under the table's parent, outside the scrolling content, and
    /// reuses it afterwards. It places the cell 5 units below the top, or at the bottom edge.
    /// Example: parent height 600 and cell height 100 give y = -600 + 100 + 5 = -495.
    /// </summary>
    private StarsRankingCell GetSelfCell (bool up)
    {
        StarsRankingCell starsRankingCell = this.cellSelf;
        RectTransform rectTransform = this.tableview.transform.parent as RectTransform;
        if (null == starsRankingCell)
        {
            starsRankingCell = (UnityEngine.Object.Instantiate (this.prefabCell) as GameObject).GetComponent<StarsRankingCell> ();
            starsRankingCell.rcTransform.SetParent (rectTransform, false);
            this.cellSelf = starsRankingCell;
        }
        float x = starsRankingCell.rcTransform.anchoredPosition.x;
        if (up)
        {
            starsRankingCell.rcTransform.anchoredPosition = new Vector2 (x, -5f);
        }
        else
        {
            starsRankingCell.rcTransform.anchoredPosition = new Vector2 (x, -rectTransform.sizeDelta.y + starsRankingCell.rcTransform.sizeDelta.y + 5f);
        }
        return starsRankingCell;
    }

    /// <summary>
    /// Shows and fills the pinned cell when the player is on the board, and hides it otherwise.
    /// </summary>
    private void ShowSelf (bool up)
    {
        if (this.selfIndex != -1)
        {
            this.GetSelfCell (up).gameObject.SetActive (true);
            this.cellSelf.SetData (ref this.ranksData [this.selfIndex], 300);
        }
        else
        {
            this.HideSelf ();
        }
    }

    private void HideSelf ()
    {
        if (null != this.cellSelf)
        {
            this.cellSelf.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Converts remaining seconds to HH:MM:SS. Example: 3725.4 gives hours 1, 125.4 / 60 gives
    /// minutes 2, and 125.4 % 60 gives seconds 5, so the text is "01:02:05".
    /// </summary>
    private void RefreshTime ()
    {
        float countDown = UITaskStarsRanking.GetCountDown ();
        string str = string.Format ("{0:D2}", Mathf.FloorToInt (countDown / 3600f));
        string str2 = string.Format ("{0:D2}", Mathf.FloorToInt (countDown % 3600f / 60f));
        string str3 = string.Format ("{0:D2}", Mathf.FloorToInt (countDown % 3600f % 60f));
        this.timeText.text = str + ":" + str2 + ":" + str3;
    }

    /// <summary>
    /// Step 3 runs closeCallBack and destroys the panel. Steps other than 1, 2 and 3 only blank the
    /// timer. Step 1 fetches if a request was deferred, then shows the running layout. Step 2
    /// empties the table, shows Loading, fetches again and shows the end layout.
    /// </summary>
    private void ChangeStep (int step)
    {
        if (step == 3)
        {
            if (this.closeCallBack != null)
            {
                this.closeCallBack ();
            }
            UnityEngine.Object.Destroy (base.gameObject);
        }
        else if (step != 1 && step != 2)
        {
            this.timeText.text = "--:--:--";
        }
        else if (step == 1)
        {
            if (this.waitForAccept)
            {
                this.waitForAccept = false;
                this.UpdateData ();
            }
            this.ActivityStart ();
            this.UpdateRank ();
        }
        else if (step == 2)
        {
            // Clearing the board first makes OnReloadData empty the table and hide the pinned
            // cell. It also makes UpdateData send a new request instead of keeping the old array.
            this.ranksData = null;
            this.OnReloadData ();
            this.status = StarsRankingPanel.StarsRankingStatus.Loading;
            this.StatusChanged ();
            this.UpdateData ();
            this.ActivityEnd ();
            // selfIndex is -1 at this point, so this only clears the reward rank text. The Claim
            // layout is built when the reply reaches OnReloadData, which calls UpdateRank again.
            this.UpdateRank ();
        }
    }

    private void ActivityStart()
    {
        aniPanel.SetActive(true);
        rewardPanel.SetActive(false);
        bottomPanel.transform.Find("Ok").gameObject.SetActive(true);
        infoPanel.transform.Find("timeBgGreen").gameObject.SetActive(true);
        infoPanel.transform.Find("timeBgRed").gameObject.SetActive(false);
        ToggleObject.SetActive(false);
    }

    /// <summary>
    /// Hides the info panel completely. rewardPanel stays off until RewardProp turns it on.
    /// </summary>
    private void ActivityEnd()
    {
        aniPanel.SetActive(false);
        rewardPanel.SetActive(false);
        infoPanel.SetActive(false);
        bottomPanel.transform.Find("Ok").gameObject.SetActive(true);
        ToggleObject.SetActive(false);
    }

    /// <summary>
    /// Reads the task step fresh on each call, so the result depends on the step at the moment the
    /// data reload happens.
    /// </summary>
    private void UpdateRank ()
    {
        int taskStep = UITaskStarsRanking.GetTaskStep();
        if (selfIndex != -1)
        {
            if (taskStep == 1)
            {             
                aniPanel.transform.Find("rank").GetComponent<Text>().text = ranksData[this.selfIndex].rank.ToString();
            }
            else if (taskStep == 2)
            {
                RewardProp();
                bgAnimation.transform.Find("Close").gameObject.SetActive(false);
                bottomPanel.transform.Find("Ok").gameObject.SetActive(false);
                GameObject claim = bottomPanel.transform.Find("Claim").gameObject;
                claim.SetActive(true);
                iTween.ScaleTo(claim, new Vector3(1.0f, 1.0f, 1.0f), 0.6f);
                rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = ranksData[this.selfIndex].rank.ToString();
                if (SaShare.IsOn())
                {
                    ToggleObject.SetActive(true);
                }
                if (ToggleObject.activeSelf)
                {
                    Toggle toggleComponent = ToggleObject.GetComponent<Toggle>();
                    // The listener is removed while isOn is set from the stored preference, so
                    // that assignment does not write the value back through OnToggleValueChanged.
                    // Removing it first also avoids adding the listener twice across repeated
                    // calls.
                    toggleComponent.onValueChanged.RemoveListener(OnToggleValueChanged);
                    toggleComponent.isOn = SaShare.IsCheck(SaShare.Id.Others);
                    toggleComponent.onValueChanged.AddListener(OnToggleValueChanged);
                }
            }
        }
        else if (taskStep == 1)
        {
            aniPanel.transform.Find("rank").GetComponent<Text>().text = string.Empty;
        }
        else if (taskStep == 2)
        {
            rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = string.Empty;
        }
    }

    private void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }

    private void RewardProp ()
    {
        rewardPanel.SetActive(true);
        // Fills items and nums for the player's rank. Both are read again later by OnClaim and
        // PropAni.
        SaGameConfig.GetStarsLeaderBonus(ranksData[this.selfIndex].rank, out items, out nums);
        if (items == null)
        {
            // Without rewards, the reward graphic is hidden, the rank display is centred and the
            // claim button reads "OK".
            rewardPanel.transform.Find("light2").gameObject.SetActive(false);
            Transform rank1 = rewardPanel.transform.Find("light1");
            rank1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            bottomPanel.transform.Find ("Claim/Text").GetComponent<Text> ().text = "OK";
        }
        else
        {
            Transform reward = rewardPanel.transform.Find("light2/reward");
            // Every reward slot is turned off first, and then only the slots matching this rank's
            // item types are turned back on.
            for (int i = 0; i != reward.childCount; i++)
            {
                reward.GetChild (i).gameObject.SetActive (false);
            }
            for (int i = 0; i != items.Count; i++)
            {
                BrPropId type = (BrPropId)items[i];
                if (type == BrPropId.Coins)
                {
                    Transform coin = reward.transform.Find ("jinbi");
                    coin.gameObject.SetActive (true);
                    // Ranks above 5 use the fifth coin animation. Example: rank 3 uses suffix 3,
                    // and rank 12 uses suffix 5.
                    int rank = ranksData [this.selfIndex].rank > 5 ? 5 : ranksData [this.selfIndex].rank;
                    coin.GetComponent<SkeletonGraphic> ().AnimationState.SetAnimation (0, string.Format ("animation_xxjm_jiangli_{0}", rank), true);
                    coin.transform.Find ("Text").GetComponent<Text> ().text = nums [i].ToString ();
                }
                else
                {
                    Transform chuizi = reward.transform.Find ("chuizi");
                    chuizi.gameObject.SetActive (true);
                    chuizi.GetComponent<Image> ().sprite = GetStageData.GetToolSpriteByPropId (type);
                    chuizi.transform.Find ("Text").GetComponent<Text> ().text = "x" + nums [i].ToString ();
                }
            }
        }
    }

    private void UpdateData ()
    {
        if (ranksData != null)
        {
            // When a board is already held, only the status is refreshed and no request is sent.
            this.status = ((ranksData.Length <= 0) ? StarsRankingPanel.StarsRankingStatus.Empty : StarsRankingPanel.StarsRankingStatus.None);
        }
        else
        {
            this.ranksData = null;
            this.status = StarsRankingPanel.StarsRankingStatus.Loading;
            SaActivityMgr.Instance.eventStarLeaderBoard += OnChapterLeaderBoard;
            // The newer leaderboard call is keyed by the open level, the older one by the accepted
            // level. Both replies arrive through eventStarLeaderBoard.
            if (UITaskStarsRanking.Current.GetUsingNewVersion())
            {
                SaActivityMgr.Instance.StarLeaderboard2(UITaskStarsRanking.Current.GetOpenLevel(), isGameEndShow ? 10 : 0);
            }
            else
            {
                SaActivityMgr.Instance.StarLeaderboard(UITaskStarsRanking.Current.GetAcceptedLevel(), isGameEndShow ? 10 : 0);
            }
        }
    }

    /// <summary>
    /// Uses the cached board for the active leaderboard version. A null or empty cache falls back
    /// to a request; status then stays as it was, Loading when opened from Start.
    /// </summary>
    private void UpdateCachedData()
    {
        if (UITaskStarsRanking.Current.GetUsingNewVersion())
        {
            this.ranksData = SaActivityMgr.Instance.GetStarLeaderboard2Cache();
            if (ranksData == null || ranksData.Length == 0)
            {
                SaActivityMgr.Instance.eventStarLeaderBoard += OnChapterLeaderBoard;
                SaActivityMgr.Instance.StarLeaderboard2(UITaskStarsRanking.Current.GetOpenLevel(), isGameEndShow ? 10 : 0);
            }
            else
            {
                status = StarsRankingStatus.None;
                OnReloadData();
                // Calling the scroll handler with the current offset decides right away whether
                // the pinned row should show, without waiting for the user to scroll.
                tableview.Delegate.OnScrollChanged(tableview.GetOffset());
            }
        }
        else
        {
            this.ranksData = SaActivityMgr.Instance.GetStarLeaderboardCache();
            if (ranksData == null || ranksData.Length == 0)
            {
                SaActivityMgr.Instance.eventStarLeaderBoard += OnChapterLeaderBoard;
                SaActivityMgr.Instance.StarLeaderboard(UITaskStarsRanking.Current.GetAcceptedLevel(), isGameEndShow ? 10 : 0);
            }
            else
            {
                status = StarsRankingStatus.None;
                OnReloadData();
                tableview.Delegate.OnScrollChanged(tableview.GetOffset());
            }
        }
    }

    private void OnChapterLeaderBoard (SaRank[] ranks, string activityId)
    {
        // Unsubscribes first so each request is handled once. The reply is cached even when it is
        // null.
        SaActivityMgr.Instance.eventStarLeaderBoard -= OnChapterLeaderBoard;
        if (UITaskStarsRanking.Current.GetUsingNewVersion())
        {
            SaActivityMgr.Instance.SetStarLeaderboard2Cache(ranks);
        }
        else
        {
            SaActivityMgr.Instance.SetStarLeaderboardCache(ranks);
        }
        this.ranksData = ranks;
        // A null reply marks an error and enables retry. An empty array shows "No data".
        if (ranks == null)
        {
            this.status = StarsRankingStatus.Error;
        }
        else if (ranks.Length == 0)
        {
            this.status = StarsRankingStatus.Empty;
        }
        else
        {
            this.status = StarsRankingStatus.None;
        }
        this.OnReloadData ();
    }

    private void OnExitAnimationFinish()
    {
        if (this.closeCallBack != null)
        {
            this.closeCallBack();
        }
        this.Dismiss("cancel");
    }

    void UITableViewDelegate.OnScrollChanged (Vector2 pos)
    {
        // Example with topY 1000 and bottomY 650: scrolling up to 1050 pins the row at the top,
        // scrolling up to 800 hides it, scrolling down to 600 pins it at the bottom, and scrolling
        // down to 800 hides it again.
        up = pos.y > offset.y;
        offset = pos;
        if (this.selfIndex != -1)
        {
            if ((up && pos.y > this.topY) || (!up && pos.y < this.bottomY))
            {
                // The first time, ShowSelf creates the pinned cell and fills in its data. After
                // that the same cell is moved, shown again and refilled, since the board may have
                // been re-fetched.
                if (null == this.cellSelf)
                {
                    this.ShowSelf (up);
                }
                else
                {
                    StarsRankingCell cell = this.GetSelfCell (up);
                    cell.gameObject.SetActive (true);
                    this.cellSelf.SetData (ref this.ranksData [this.selfIndex], 300);
                }
            }
            else if ((!up && (pos.y < this.topY || Mathf.Abs(pos.y - this.topY) < 1)) || (up && pos.y > this.bottomY))
            {
                this.HideSelf ();
            }
        }
    }

    /// <summary>
    /// Every row uses the prefab's height, and UpdateSelfPos relies on this same height when
    /// computing the pin offsets.
    /// </summary>
    float UITableViewDelegate.HeightForIndex (UITableView tableview, int index)
    {
        return this.prefabCell.GetComponent<RectTransform> ().rect.height;
    }

    uint UITableViewDataSource.NumberOfCells (UITableView tableview)
    {
        if (this.ranksData == null)
        {
            // Zero rows while loading or after an error, because ranksData is null in both cases.
            return 0u;
        }
        return (uint)this.ranksData.Length;
    }

    UITableViewCell UITableViewDataSource.CellForIndex (UITableView tableview, int index)
    {
        // Reuses a cell the table has released when one is available, otherwise instantiates a new
        // one from the prefab.
        StarsRankingCell starsRankingCell = (tableview.DequeueReusableCell () as StarsRankingCell);
        if (starsRankingCell == null)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate (prefabCell) as GameObject;
            starsRankingCell = gameObject.GetComponent<StarsRankingCell> ();
        }
        starsRankingCell.SetData (ref this.ranksData [index], 300);
        return starsRankingCell;
    }

    /// <summary>
    /// Loading, Empty and Error each show the overlay with a localized message; None hides it.
    /// </summary>
    void StatusChanged()
    {
        if (status == StarsRankingStatus.Loading)
        {
            statusGo.SetActive(true);
            statusText.text = ScriptLocalization.Get("Loading");
        }
        else if (status == StarsRankingStatus.Empty)
        {
            statusGo.SetActive(true);
            statusText.text = ScriptLocalization.Get("No data");
        }
        else if (status == StarsRankingStatus.Error)
        {
            statusGo.SetActive(true);
            statusText.text = ScriptLocalization.Get("Click me to retry");
        }
        else
        {
            statusGo.SetActive(false);
        }
    }

    #region Admob

    void PlayAd5()
    {
        // Shows the full-screen ad once, then clears the flag so the next call does nothing until
        // the flag is set again.
        if (UIUserDatasMgr.showFullAtGameEnd)
        {
            SaAdManagers.GetInstance().ShowWinFullAd(68, 0);
            UIUserDatasMgr.showFullAtGameEnd = false;
        }
    }

    #endregion
}
