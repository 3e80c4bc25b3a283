/*
 * Shows a leaderboard dialog for a star-collecting task, along with the reward each rank earns.
 * The panel is both data source and delegate of a UITableView that recycles NewStarsRankingCell
 * rows. Rank arrays come either from SaActivityMgr's cache or from a request whose event reply
 * feeds OnChapterLeaderBoard and then OnReloadData. The task step, read at Start and pushed
 * through eventChangeStep, sets the mode: step 1 shows the live list and countdown, step 2
 * refetches final results and offers a Claim flow, and step 3 closes the panel. A second copy of
 * the row prefab is pinned at the top or bottom while the player's own row is scrolled out of
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Ease = DG.Tweening.Ease;

/// <summary>
/// One leaderboard row, filled from a single SaRank: rank, name, avatar, top-three badge, score,
/// own-row highlight and the reward preview.
/// </summary>
public class NewStarsRankingCell : UITableViewCell
{
    public Text rankText;
    public Text nameText;
    public UIWebImage avatar;
    public Image badge;
    public Image highlight;
    public Text valueText;
    public Image daoju;
    public RectTransform reward;

    public Spine.Unity.SkeletonGraphic jinbi;


    private void Start()
    {
    }

    /// <summary>
    /// max is the cutoff printed for unranked entries, so rank 0 or below with max 300 shows
    /// "&gt;300". Ranks 1 to 3 hide the number and show the matching badge sprite, so badges needs
    /// at least three entries. The row is highlighted only when its uid equals the signed-in
    /// account's UserId.
    /// </summary>
    public void SetData(ref SaRank rank , int max)
    {
        // rank
        if (rank.rank > 0)
            rankText.text = rank.rank.ToString();
        else
            rankText.text = string.Format(">{0}", max);

        // name
        if (rank.name != null && rank.name.Length > 0)
            nameText.text = rank.name;
        else
            nameText.text = "player";

        // avatar
        if (rank.picture != null && AvatarRes.Current.IsAvatar(rank.picture) == false)
        {
            // A recycled row keeps its last URL. The placeholder and URL are reset only when the
            // picture changes, so a row rebound to the same picture keeps its current texture.
            if (!rank.picture.Equals(this.avatar.URL))
            {
                this.avatar.placeHolder = AvatarRes.Current.placeHolder;
                this.avatar.image.texture = this.avatar.placeHolder;
                this.avatar.URL = rank.picture;
            }
        }
        else
        {
            // Built-in avatars, and a null picture, are drawn straight from AvatarRes. The URL is
            // cleared so the row no longer refers to a remote picture.
            this.avatar.placeHolder = AvatarRes.Current.GetAvatar(rank.picture);
            this.avatar.image.texture = this.avatar.placeHolder;
            this.avatar.URL = null;
        }

        // badge
        if (rank.rank >= 1 && rank.rank <= 3)
        {
            this.rankText.gameObject.SetActive(false);
            this.badge.gameObject.SetActive(true);
            this.badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
        }
        else
        {
            this.rankText.gameObject.SetActive(true);
            this.badge.gameObject.SetActive(false);
        }

        // value
        this.valueText.text = rank.score.ToString();

        // highlight
        this.highlight.enabled = SaFBData.Current.Account.UserId.Equals(rank.uid);


        //item
        InitProp(rank.rank);

    }
    /// <summary>
    /// Hides every child of reward first so a recycled row never keeps a previous rank's items; a
    /// null item list leaves them all hidden. nums is read at the same index as items, so it must
    /// be at least as long.
    /// </summary>
    void InitProp(int rank)
    {
        for (int i = 0; i != reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }
        List<int> items;
        List<int> nums;
        SaGameConfig.GetRepeatStarsLeaderBonus(rank, out items, out nums);
        if (items == null)
        {
            return;
        }
        for (int i = 0; i != items.Count; i++)
        {
            BrPropId prop = (BrPropId)items[i];
            if (prop == BrPropId.Coins)
            {
                jinbi.gameObject.SetActive(true);
                // The coin animation variant follows the rank but is capped at 5: rank 2 plays
                // variant 2, and rank 12 plays variant 5.
                int temp = rank > 5 ? 5 : rank;
                jinbi.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}", temp), true);
                jinbi.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
            }
            else
            {
                // There is one daoju slot, so when several non-coin items are listed, the last one
                // is what stays shown.
                daoju.gameObject.SetActive(true);
                daoju.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(prop);
                daoju.transform.Find("Text").GetComponent<Text>().text = "x" + nums[i].ToString();
            }
        }
    }


}

/// <summary>
/// Implements both table interfaces itself, so the same object supplies the row count, row height,
/// row content and scroll callbacks.
/// </summary>
public class NewStarsRankingPanel : SaDialog, UITableViewDelegate, UITableViewDataSource
{
    public enum NewStarsRankingStatus
    {
        None,
        Loading,
        Empty,
        Error
    }

    /// <summary>
    /// Index of the signed-in player in ranksData, or -1 when there is no data or the player is
    /// absent. Every self-row and rank update checks it before indexing.
    /// </summary>
    private int selfIndex = -1;
    public GameObject prefabCell;

    public CloseCallBack closeCallBack;
    public Text timeText;

    public UITableView tableview;

    public BgAnimation bgAnimation;
    public GameObject statusGo;
    public Text statusText;
    public Text rankText;
    public GameObject aniPanel;
    public GameObject rewardPanel;
    public GameObject bottomPanel;
    public GameObject infoPanel;
    float timer = 1;

    /// <summary>
    /// Set by OnScrollChanged to true when the scroll offset's y grew since the previous callback.
    /// It decides whether the pinned self row sits at the top or the bottom.
    /// </summary>
    bool up;

    // self cell
    private float topY;
    /// <summary>
    /// Scroll offsets (y) that bound the range in which the player's own row is visible inside the
    /// list; computed by UpdateSelfPos.
    /// </summary>
    private float bottomY;

    // private
    private SaRank[] ranksData;

    private NewStarsRankingStatus status = NewStarsRankingStatus.Loading;

    // offset
    private Vector2 size;
    /// <summary>
    /// The last scroll offset seen, used only to tell the scroll direction.
    /// </summary>
    private Vector2 offset = Vector2.zero;
    /// <summary>
    /// Overlay row for the player, created lazily and kept separate from the table's recycled
    /// cells.
    /// </summary>
    private NewStarsRankingCell cellSelf;

    //奖励道具
    List<int> items;
    /// <summary>
    /// Reward item ids and counts for the player's rank, filled by RewardProp in step 2. OnClaim
    /// treats a null items list as nothing to hand out.
    /// </summary>
    List<int> nums;
    public bool isGameEndShow { get; set; }

    public bool isIconClickShow { get; set; }
    /// <summary>
    /// Set when the panel opens in a step other than 1 or 5, so the data is fetched once the step
    /// later turns to 1.
    /// </summary>
    bool waitForAccept = false;

    protected void Awake()
    {
        base.Awake();

        this.tableview.Delegate = this;
        this.tableview.Datasource = this;
    }

    protected void Start()
    {
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);
        base.Start();
        if (isGameEndShow == false)
            SaSFX.Current.ShowPanelSound();


        // Shrinks the panel to fit a shorter parent: a 900-unit parent with a 1000-unit background
        // gives 900 / 1010 ≈ 0.89. A taller parent leaves the scale alone.
        float rheight = ((RectTransform)this.transform.parent.GetComponent<RectTransform>()).rect.height;
        float man_height = ((RectTransform)this.bgAnimation.GetComponent<RectTransform>()).rect.height;
        if (rheight < man_height)
        {
            float scale = rheight / (man_height + 10);
            this.bgAnimation.transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
        }


        UITaskNewStarsRanking task = UITaskNewStarsRanking.Current;
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;

        // After a game, in step 1 or 5, the cached board is reused and only fetched if the cache
        // is empty; otherwise those steps make a fresh request. Step 2 is fetched by ChangeStep
        // below, which clears the list first.
        int step = task.GetTaskStep();
        if ((step == 1 || step == 5) && isGameEndShow == true)
        {
            UpdateCachedData();
        }
        else if (step == 1 || step == 5)
        {
            UpdateData();
        }
        else
        {
            waitForAccept = true;
        }

        // Applies the mode for the current step, then draws the loading, empty or error label for
        // the status chosen above.
        ChangeStep(step);
        StatusChanged();

        if (step == 1)
        {
            RefreshTime();
        }
    }



    protected void OnDestroy()
    {


        // Also unhooks the leaderboard event, which covers a request still pending when the panel
        // is destroyed.
        UITaskNewStarsRanking task = UITaskNewStarsRanking.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
        SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
        base.OnDestroy();
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    public void OnClose()
    {
        // Closing goes through the exit animation; the close callback and Dismiss run only when it
        // finishes.
        SaSFX.Current.PlayButtonClose();
        this.bgAnimation.finishCall = OnExitAnimationFinish;
        this.bgAnimation.PalyEixtAnimation();
    }
    /// <summary>
    /// With a reward, the glow and mask move onto the root canvas so they outlive the dialog's
    /// exit, and the glow tweens to the origin at 1.5x over one second while PropAni grants the
    /// items. Without a reward, the dialog exits at once and OnExitFinish still records the
    /// collection.
    /// </summary>
    public void OnClaim()
    {
        SaSFX.Current.PlayButtonSound();
        if (items != null)
        {
            Transform maskpanel = transform.Find("maskPanel");
            Transform light2 = rewardPanel.transform.Find("light2");
            Transform effectText = light2.transform.Find("rewardText");
            // rewardText is taken out of light2 first, so it stays with the dialog instead of
            // travelling with the glow.
            effectText.SetParent(rewardPanel.transform.parent, true);
            maskpanel.gameObject.SetActive(true);
            maskpanel.SetParent(CRScaleCanvas.Canvas, true);
            light2.SetParent(CRScaleCanvas.Canvas, true);
            iTween.MoveTo(light2.gameObject, new Vector3(0f, 0f, 0f), 1f);
            iTween.ScaleTo(light2.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1f);
            StartCoroutine(PropAni());
        }
        else
        {
            this.bgAnimation.finishCall = OnExitFinish;
            this.bgAnimation.PalyEixtAnimation();
        }
    }
    /// <summary>
    /// Waits 1.6 seconds, past the one-second tweens from OnClaim, then starts the exit and grants
    /// every item in the same frame. Coins fly to the map's coin object, or to this panel's top-bar
    /// icon when there is no map panel, and are added to the balance. Other props are stored as
    /// local reward props.
    /// </summary>
    IEnumerator PropAni()
    {
        yield return new WaitForSeconds(1.6f);
        this.bgAnimation.finishCall = OnExitFinish;
        this.bgAnimation.PalyEixtAnimation();
        for (int i = 0; i != items.Count; i++)
        {
            BrPropId prop = (BrPropId)items[i];
            if (prop == BrPropId.Coins)
            {
                Transform effect = CRScaleCanvas.Canvas.Find("light2/reward/jinbi");
                GameObject target;
                if (TaskMapPanel.Current != null)
                {
                    target = TaskMapPanel.Current.TempCoinObj;
                }
                else
                    target = this.transform.Find("commonTopUiPanel/commonBgLaout/coinBgSp/coinIcon").gameObject;
                SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(effect.transform.position, target.transform.position, BrPropId.Coins);
                UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + nums[i], true, true);
            }
            else
            {
                BrProp byObj;
                byObj = new BrProp();
                byObj.propId = prop;
                byObj.propNum = nums[i];
                SaUiRewardMgr.Current.SaveLocalRewardProp(byObj, false);


            }
        }
        // These objects were reparented onto the canvas, so destroying the dialog does not remove
        // them; they are destroyed here after short delays.
        Destroy(CRScaleCanvas.Canvas.Find("light2").gameObject, 0.3f);
        Destroy(CRScaleCanvas.Canvas.Find("maskPanel").gameObject, 0.6f);
    }

    /// <summary>
    /// Indexes ranksData by selfIndex, which relies on UpdateRank activating Claim only when
    /// selfIndex is not -1. The optional share runs before the collection is recorded with the
    /// player's rank.
    /// </summary>
    private void OnExitFinish()
    {

        if (SaShare.IsOn() && ToggleObject.GetComponent<Toggle>().isOn)
        {
            SaShare.LeaderboardStar();
        }
        UITaskNewStarsRanking.Current.SetCollectBonus(ranksData[selfIndex].rank, isIconClickShow);

        this.Dismiss("cancel");
    }

    /// <summary>
    /// Only the error state retries. ranksData is null there, so UpdateData sends a new request and
    /// the label switches to loading.
    /// </summary>
    public void OnRetry()
    {
        if (status == NewStarsRankingStatus.Error)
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
    /// Order matters: the old pinned row is hidden before selfIndex is recomputed, the thresholds
    /// need the new index, and UpdateRank needs the index and data before the table rebuilds.
    /// </summary>
    private void OnReloadData()
    {
        HideSelf();
        UpdateSelfIndex();
        UpdateSelfPos();
        StatusChanged();
        UpdateRank();
        this.tableview.ReloadData();
    }

    /// <summary>
    /// Linear search for the first row whose uid matches the account. It leaves -1 when the list is
    /// null or empty, or lacks the player.
    /// </summary>
    private void UpdateSelfIndex()
    {
        if (this.ranksData != null)
        {
            string uid = GetSelfUid();
            for (int i = 0; i < this.ranksData.Length; i++)
            {
                if (uid.Equals(this.ranksData[i].uid))
                {
                    this.selfIndex = i;
                    return;
                }
            }
        }

        this.selfIndex = -1;
    }

    /// <summary>
    /// Uses the uniform row height h and the viewport height. With h = 100, a 450 view and
    /// selfIndex 7: floor 4 and ceil 5 give bottomY = 3*100 + 50 = 350, which equals (7+1)*100 -
    /// 450, where the row's bottom meets the view's bottom. topY = 700, where its top meets the
    /// view's top. An exact multiple such as 500 gives 800 - 500 = 300.
    /// </summary>
    private void UpdateSelfPos()
    {
        if (this.selfIndex == -1)
            return;

        // calc view offset area
        float h = this.prefabCell.GetComponent<RectTransform>().rect.height;
        float height = this.tableview.GetComponent<RectTransform>().sizeDelta.y;
        int floor = Mathf.FloorToInt(height / h);
        int ceil = Mathf.CeilToInt(height / h);
        if (ceil == floor)
        {
            this.bottomY = (this.selfIndex + 1) * h - height; // shift from below
        }
        else
        {
            this.bottomY = (this.selfIndex - floor) * h + (ceil * h - height);
        }

        this.topY = this.selfIndex * h; // shift from top
    }

    /// <summary>
    /// Creates the overlay row once, under the table's parent so it does not scroll with the list.
    /// It is placed 5 units from the top when up is true, or near the bottom otherwise: a 600
    /// parent with a 100 row gives y = -600 + 100 + 5 = -495.
    /// </summary>
    private NewStarsRankingCell GetSelfCell(bool up)
    {
        NewStarsRankingCell cell = this.cellSelf;
        RectTransform parent = this.tableview.transform.parent as RectTransform;

        if (null == cell)
        {
            cell = GameObject.Instantiate<GameObject>(this.prefabCell).GetComponent<NewStarsRankingCell>();
            cell.rcTransform.SetParent(parent, false);
            this.cellSelf = cell;
        }

        // set position
        float xpos = cell.rcTransform.anchoredPosition.x;
        if (up == true)
        {
            cell.rcTransform.anchoredPosition = new Vector2(xpos, -5);
        }
        else
        {
            cell.rcTransform.anchoredPosition = new Vector2(xpos, -parent.sizeDelta.y + cell.rcTransform.sizeDelta.y + 5);
        }

        return cell;
    }

    private void ShowSelf(bool up)
    {
        if (this.selfIndex != -1)
        {
            NewStarsRankingCell cell = GetSelfCell(up);
            cell.gameObject.SetActive(true);
            // Passes 300 as the cutoff, so an unranked player reads ">300", as in the table rows.
            this.cellSelf.SetData(ref this.ranksData[this.selfIndex], 300);
        }
        else
        {
            HideSelf();
        }
    }

    private void HideSelf()
    {
        if (null != cellSelf)
        {
            this.cellSelf.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Splits the countdown seconds into two-digit fields, so 3725 gives 01:02:05. Hours are not
    /// wrapped, so 90000 shows 25:00:00.
    /// </summary>
    private void RefreshTime()
    {
        float time = UITaskNewStarsRanking.Current.GetCountDown();
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(time / 3600));
        string minute = string.Format("{0:D2}", Mathf.FloorToInt((time % 3600) / 60));
        string second = string.Format("{0:D2}", Mathf.FloorToInt((time % 3600) % 60));
        this.timeText.text = hour + ":" + minute + ":" + second;
    }

    /// <summary>
    /// Step 3 runs the close callback and removes the panel. Steps other than 1, 2 and 3 only blank
    /// the timer.
    /// </summary>
    private void ChangeStep(int step)
    {
        if (step == 3)
        {
            if (closeCallBack != null)
                closeCallBack();
            Destroy(this.gameObject);
        }
        else if (step != 1 && step != 2)
        {
            this.timeText.text = "--:--:--";
        }
        else if (step == 1)
        {
            // Fetches the data that Start deferred.
            if (waitForAccept)
            {
                waitForAccept = false;
                UpdateData();
            }
            ActivityStart();
            UpdateRank();
        }
        else if (step == 2)
        {
            // Clears the list and requests the final board. UpdateRank below finds no player row
            // yet; the reward view is filled when the reply's OnReloadData calls UpdateRank again.
            // The countdown is unhooked so it stops writing the timer.
            ranksData = null;
            OnReloadData();
            this.status = NewStarsRankingStatus.Loading;
            StatusChanged();
            UpdateData();
            UITaskNewStarsRanking.Current.eventRefreshCountDown -= RefreshTime;
            ActivityEnd();
            UpdateRank();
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
    private void ActivityEnd()
    {
        aniPanel.SetActive(false);
        rewardPanel.SetActive(false);
        infoPanel.SetActive(false);
        bottomPanel.transform.Find("Ok").gameObject.SetActive(true);
        ToggleObject.SetActive(false);
    }
    /// <summary>
    /// In step 1, writes the player's rank in the header. In step 2, builds the reward view, swaps
    /// Close and Ok for a Claim button that scales to full size over 0.6 seconds, and shows the
    /// rank there. Without a player row, both texts are emptied.
    /// </summary>
    private void UpdateRank()
    {
        int step = UITaskNewStarsRanking.Current.GetTaskStep();
        if (this.selfIndex != -1)
        {
            if (step == 1)
            {
                this.rankText.text = this.ranksData[this.selfIndex].rank.ToString();
            }
            else if (step == 2)
            {
                RewardProp();
                bgAnimation.transform.Find("Close").gameObject.SetActive(false);
                bottomPanel.transform.Find("Ok").gameObject.SetActive(false);
                GameObject byObj = bottomPanel.transform.Find("Claim").gameObject;
                byObj.SetActive(true);
                iTween.ScaleTo(byObj, new Vector3(1f, 1f, 1f), 0.6f);
                rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = this.ranksData[this.selfIndex].rank.ToString();
                if (SaShare.IsOn())
                {
                    ToggleObject.SetActive(true);
                }
                if (ToggleObject.activeSelf)
                {
                    // The listener is removed while isOn is set from the stored choice, so
                    // restoring the value is not written back through SetCheck. Removing before
                    // adding keeps a single listener across repeated calls.
                    var toggle = ToggleObject.GetComponent<Toggle>();
                    toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
                    toggle.isOn = SaShare.IsCheck(SaShare.Id.Others);
                    toggle.onValueChanged.AddListener(OnToggleValueChanged);
                }

            }

        }
        else
        {
            if (step == 1)
            {
                this.rankText.text = string.Empty;
            }
            else if (step == 2)
            {
                rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = string.Empty;
            }
        }
    }
    GameObject toggleGO;
    /// <summary>
    /// Looked up once under bottomPanel and cached.
    /// </summary>
    GameObject ToggleObject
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
    void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }

    /// <summary>
    /// Stores items and nums for OnClaim and PropAni. With no configured bonus, the glow is hidden,
    /// light1 is centred and Claim reads "OK"; items stays null, so Claim exits without granting
    /// anything.
    /// </summary>
    void RewardProp()
    {
        rewardPanel.SetActive(true);
        SaGameConfig.GetRepeatStarsLeaderBonus(this.ranksData[this.selfIndex].rank, out items, out nums);
        if (items == null)
        {
            rewardPanel.transform.Find("light2").gameObject.SetActive(false);
            Transform light1 = rewardPanel.transform.Find("light1");
            light1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            bottomPanel.transform.Find("Claim/Text").GetComponent<Text>().text = "OK";
            return;
        }
        Transform reward = rewardPanel.transform.Find("light2/reward");
        for (int i = 0; i != reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i != items.Count; i++)
        {
            BrPropId prop = (BrPropId)items[i];
            if (prop == BrPropId.Coins)
            {
                Transform jinbi = reward.transform.Find("jinbi");
                jinbi.gameObject.SetActive(true);
                int temp = this.ranksData[this.selfIndex].rank > 5 ? 5 : this.ranksData[this.selfIndex].rank;
                jinbi.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}", temp), true);
                jinbi.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
            }
            else
            {
                Transform daoju = reward.transform.Find("daoju");
                daoju.gameObject.SetActive(true);
                daoju.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(prop);
                daoju.transform.Find("Text").GetComponent<Text>().text = "x" + nums[i].ToString();
            }
        }
    }

    /// <summary>
    /// Existing data only refreshes the status. Otherwise a one-shot reply handler is hooked before
    /// the request is sent; the second argument is 10 for the end-of-game view and 0 otherwise.
    /// </summary>
    private void UpdateData()
    {
        if (ranksData != null)
        {
            status = (ranksData.Length > 0) ? NewStarsRankingStatus.None : NewStarsRankingStatus.Empty;
        }
        else
        {
            ranksData = null;
            this.status = NewStarsRankingStatus.Loading;
            SaActivityMgr.Instance.eventElementLeaderboard += OnChapterLeaderBoard;
            SaActivityMgr.Instance.ElementLeaderboard(UITaskNewStarsRanking.Current.taskId.ToString(), isGameEndShow ? 10 : 0);
        }
    }
    /// <summary>
    /// A missing or empty cache falls back to a request, and the status stays at its initial
    /// Loading. A usable cache is shown right away, and the scroll handler runs with the current
    /// offset so the pinned row is decided without a scroll.
    /// </summary>
    private void UpdateCachedData()
    {
        ranksData = SaActivityMgr.Instance.GetElementLeaderboardCache(UITaskNewStarsRanking.Current.taskId.ToString());
        if (ranksData == null || ranksData.Length == 0)
        {
            SaActivityMgr.Instance.eventElementLeaderboard += OnChapterLeaderBoard;
            SaActivityMgr.Instance.ElementLeaderboard(UITaskNewStarsRanking.Current.taskId.ToString(), isGameEndShow ? 10 : 0);
        }
        else
        {
            status = NewStarsRankingStatus.None;
            OnReloadData();
            tableview.Delegate.OnScrollChanged(tableview.GetOffset());
        }
    }

    /// <summary>
    /// Unhooks itself so each request is handled once, and caches the reply under the task id even
    /// when it is null. A null reply becomes Error, an empty array Empty, and anything else None.
    /// activityId is not compared, so the first reply raised is taken.
    /// </summary>
    private void OnChapterLeaderBoard(SaRank[] ranks, string activityId)
    {
        SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
        SaActivityMgr.Instance.SetElementLeaderboardCache(UITaskNewStarsRanking.Current.taskId.ToString(), ranks);
        ranksData = ranks;
        if (ranks == null)
        {
            status = NewStarsRankingStatus.Error;
        }
        else if (ranks.Length == 0)
        {
            status = NewStarsRankingStatus.Empty;
        }
        else
        {
            status = NewStarsRankingStatus.None;
        }
        OnReloadData();
    }

    void OnExitAnimationFinish()
    {
        if (closeCallBack != null)
            closeCallBack();

        this.Dismiss("cancel");

    }

    /// <summary>
    /// Shows the overlay with a localized message for Loading, Empty and Error, and hides it for
    /// None.
    /// </summary>
    private void StatusChanged()
    {
        if (status == NewStarsRankingStatus.Loading)
        {
            statusGo.SetActive(true);
            statusText.text = I2.Loc.ScriptLocalization.Get("Loading");
        }
        else if (status == NewStarsRankingStatus.Empty)
        {
            statusGo.SetActive(true);
            statusText.text = I2.Loc.ScriptLocalization.Get("No data");
        }
        else if (status == NewStarsRankingStatus.Error)
        {
            statusGo.SetActive(true);
            statusText.text = I2.Loc.ScriptLocalization.Get("Click me to retry");
        }
        else
        {
            statusGo.SetActive(false);
        }
    }

    // UITableViewDelegate
    void UITableViewDelegate.OnScrollChanged(Vector2 pos)
    {
        // With topY 700 and bottomY 300: growing to 750 pins the row at the top, and shrinking to
        // 250 pins it at the bottom. Shrinking below 700 (or to within 1 of it), or growing past
        // 300 while under 700, hides the pinned row because the real row is in view.
        this.up = pos.y > offset.y ? true : false;
        this.offset = pos;
        if (this.selfIndex != -1)
        {
            if ((up && pos.y > this.topY) || (!up && pos.y < this.bottomY))
            {
                if (null == cellSelf)
                {
                    ShowSelf(up);
                }
                else
                {
                    var cell = GetSelfCell(up);
                    cell.gameObject.SetActive(true);
                    this.cellSelf.SetData(ref this.ranksData[this.selfIndex], 300);
                }
            }
            else if ((!up && (pos.y < this.topY || Mathf.Abs(pos.y - this.topY) < 1)) ||
                     (up && pos.y > this.bottomY))
            {
                HideSelf();
            }
        }
    }

    // UITableViewDelegate and UITableViewDataSource
    float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
    {
        // Every row has the prefab's height, the same h that UpdateSelfPos uses, so the thresholds
        // match the table layout.
        return this.prefabCell.GetComponent<RectTransform>().rect.height;
    }

    // UITableViewDataSource
    uint UITableViewDataSource.NumberOfCells(UITableView tableview)
    {
        // No data yet means an empty table, not an error.
        if (this.ranksData == null)
            return 0;
        else
            return (uint)this.ranksData.Length;
    }

    UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
    {
        // Reuses a recycled row when the table has one; otherwise creates one from the prefab.
        NewStarsRankingCell cell = tableview.DequeueReusableCell() as NewStarsRankingCell;
        if (null == cell)
        {
            GameObject itemGO = GameObject.Instantiate<GameObject>(this.prefabCell);
            cell = itemGO.GetComponent<NewStarsRankingCell>();
        }

        cell.SetData(ref ranksData[index], 300);
        return cell;
    }

    /// <summary>
    /// Shows the full-screen ad only when the game-end flag is set, and clears the flag, so each
    /// setting of the flag yields at most one ad.
    /// </summary>
    private void PlayAd5()
    {
        if (UIUserDatasMgr.showFullAtGameEnd)
        {
            SaAdManagers.GetInstance().ShowWinFullAd(68, 0);
            UIUserDatasMgr.showFullAtGameEnd = false;
        }
    }
}
