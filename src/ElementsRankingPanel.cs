/*
 * Shows the element-season leaderboard as a dialog with a table view, and keeps a pinned copy of
 * the player's own row on screen when the real row scrolls out of view. The dialog switches
 * between a running layout (countdown and current rank) and an ended layout (reward display and a
 * Claim button), following the task's step events. Start subscribes to the countdown and step
 * events of UITaskElementsRanking.Current and chooses cached data, a fresh request or a deferred
 * request from the current step; OnDestroy removes those subscriptions. Leaderboard results arrive
 * in OnChapterLeaderBoard, which stores them, sets the status and runs OnReloadData. OnReloadData
 * recomputes the player's row, the pinned-row thresholds, the status label, the rank text and the
 * table. Claiming plays a reward animation that credits coins or stores props, then OnExitFinish
 * records the collected bonus and dismisses the dialog.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//元素赛季排行榜
public class ElementsRankingPanel : SaDialog, UITableViewDelegate, UITableViewDataSource
{
    /// <summary>
    /// Drives StatusChanged: Loading, Empty and Error show statusGo with a message, and None hides
    /// it. Only Error lets OnRetry request the data again.
    /// </summary>
    public enum ElementsRankingStatus
    {
        None,
        Loading,
        Empty,
        Error
    }

    /// <summary>
    /// Invoked by OnExitAnimationFinish and by ChangeStep on step 3. The claim path through
    /// OnExitFinish dismisses without calling it.
    /// </summary>
    public CloseCallBack closeCallBack = null;
    public Text timeText;
    public UITableView tableview;
    public BgAnimation bgAnimation;

    public GameObject statusGo;
    public Text statusText;
    public Text rankText;

    /// <summary>
    /// Index of the player's row in ranksData, or -1 when there is no data or the account uid is
    /// absent. Every ranksData[selfIndex] access sits behind a check on this value or behind UI
    /// that is shown only when it is set.
    /// </summary>
    private int selfIndex = -1;
    /// <summary>
    /// Lazily created by GetSelfCell and parented to the table view's parent, so it overlays the
    /// list instead of scrolling with it.
    /// </summary>
    private ElementsRankingCell cellSelf;

    public GameObject prefabCell;
    public GameObject aniPanel;
    public GameObject rewardPanel;
    public GameObject bottomPanel;
    public GameObject infoPanel;
    public bool isGameEndShow { get; set; }
    public bool isIconClickShow { get; set; }

    /// <summary>
    /// Scroll direction from the latest OnScrollChanged call, true when the y offset grew.
    /// </summary>
    private bool up;
    /// <summary>
    /// Scroll offset at which the player's row top reaches the viewport top. Computed in
    /// UpdateSelfPos.
    /// </summary>
    private float topY;
    /// <summary>
    /// Scroll offset at which the player's row bottom meets the viewport bottom. Computed in
    /// UpdateSelfPos.
    /// </summary>
    private float bottomY;
    private SaRank[] ranksData;
    private Vector2 size;
    /// <summary>
    /// Reward prop ids filled by RewardProp, paired by index with nums. When it stays null there is
    /// no reward, and OnClaim skips the animation.
    /// </summary>
    private List<int> items;
    private List<int> nums;
    private float timer = 1;

    private ElementsRankingStatus status = ElementsRankingStatus.Loading;
    /// <summary>
    /// Previous scroll position; OnScrollChanged compares against it to derive up.
    /// </summary>
    private Vector2 offset = Vector2.zero;
    /// <summary>
    /// Set in Start when the step is neither 1 nor 5. The first later ChangeStep(1) then performs
    /// the deferred UpdateData once.
    /// </summary>
    private bool waitForAccept = false;
    private GameObject toggleGO;
    /// <summary>
    /// Registers this panel as both delegate and data source before Start loads data, so row count,
    /// cells, heights and scroll callbacks all come from this class.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();
        this.tableview.Delegate = this;
        this.tableview.Datasource = this;
    }

    protected new void Start()
    {
        // Paired with the SHOW_SIDE_MENU message sent in OnDestroy.
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);   

        base.Start();
        if (!isGameEndShow)
            SaSFX.Current.ShowPanelSound();
        //自动缩放
        var parentsizeH = base.transform.parent.GetComponent<RectTransform>().rect.height;
        var contentH = bgAnimation.GetComponent<RectTransform>().rect.height;
        if (parentsizeH < contentH)
        {
            var scale = parentsizeH / (contentH + 10);
            bgAnimation.transform.localScale = new Vector3(scale, scale, scale);
        }

        // These handlers must be removed in OnDestroy, because the task object outlives the panel.
        UITaskElementsRanking task = UITaskElementsRanking.Current;
        task.eventRefreshCountDown += this.RefreshTime;
        task.eventChangeStep += this.ChangeStep;

        // On steps 1 and 5 a game-end opening reads the cache first, and other openings request
        // fresh data. Any other step defers loading until ChangeStep receives step 1.
        int step = task.GetTaskStep();
        if ((step == 1 || step == 5) && isGameEndShow)
        {
            this.UpdateCachedData();
        }
        else if (step == 1 || step == 5)
        {
            this.UpdateData();
        }
        else
        {
            waitForAccept = true;
        }
        // Applies the current step right away. Step 3 destroys the panel, and step 2 clears the
        // data and requests the final ranking.
        this.ChangeStep(task.GetTaskStep());
        this.StatusChanged();
        // Only the running step shows a countdown immediately; later values come from
        // eventRefreshCountDown.
        if (step == 1)
            this.RefreshTime();
    }

    protected new void OnDestroy()
    {
        UITaskElementsRanking task = UITaskElementsRanking.Current;
        task.eventRefreshCountDown -= this.RefreshTime;
        task.eventChangeStep -= this.ChangeStep;

        // Also removed here, in case a leaderboard request is still pending when the panel closes.
        SaActivityMgr.Instance.eventElementLeaderboard -= this.OnChapterLeaderBoard;

        base.OnDestroy();
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    /// <summary>
    /// Plays the exit animation; OnExitAnimationFinish then calls closeCallBack and dismisses.
    /// </summary>
    public void OnClose()
    {
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = this.OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// items is non-null only after RewardProp found a bonus for the player's rank. The reward text
    /// is moved back under the panel. The mask and light2 are reparented to the scale canvas so
    /// they outlive the dialog while light2 tweens to the centre at 1.5 scale over one second.
    /// </summary>
    public void OnClaim()
    {
        SaSFX.Current.PlayButtonSound();
        if (items != null)
        {
            Transform mask = transform.Find("maskPanel");
            Transform light = rewardPanel.transform.Find("light2");
            Transform text = light.transform.Find("rewardText");
            text.SetParent(rewardPanel.transform.parent, true);
            mask.gameObject.SetActive(true);
            mask.SetParent(CRScaleCanvas.Canvas, true);
            light.SetParent(CRScaleCanvas.Canvas, true);
            iTween.MoveTo(light.gameObject, new Vector3(0, 0, 0), 1);
            iTween.ScaleTo(light.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1);
            StartCoroutine(PropAni());
        }
        else
        {
            bgAnimation.finishCall = this.OnExitFinish;
            bgAnimation.PalyEixtAnimation();
        }
    }
    /// <summary>
    /// Waits 1.6 seconds, past the one-second tween, then starts the exit animation and grants
    /// every reward. Entry i of items pairs with nums[i]: coins fly to a coin icon and are added to
    /// the balance, and other props are saved as local rewards.
    /// </summary>
    private IEnumerator PropAni()
    {
        yield return new WaitForSeconds(1.6f);
        bgAnimation.finishCall = this.OnExitFinish;
        bgAnimation.PalyEixtAnimation();
        for (int i = 0; i != items.Count; i++)
        {
            BrPropId id = (BrPropId)(items[i]);
            if (id == BrPropId.Coins)
            {
                // Looked up under the canvas because OnClaim reparented light2 there.
                Transform jinbi = CRScaleCanvas.Canvas.transform.Find("light2/reward/jinbi");
                GameObject coins;
                // Coins fly to the map panel's coin object when that panel exists, otherwise to
                // this panel's own top-bar coin icon.
                if (TaskMapPanel.Current != null)
                {
                    coins = TaskMapPanel.Current.TempCoinObj;
                }
                else
                {
                    coins = this.transform.Find("commonTopUiPanel/commonBgLaout/coinBgSp/coinIcon").gameObject;
                }
                SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(jinbi.transform.position, coins.transform.position, BrPropId.Coins);
                UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + nums[i], true, true);                
            }
            else
            {
                BrProp prop = new BrProp();
                prop.propId = id;
                prop.propNum = nums[i];
                SaUiRewardMgr.Current.SaveLocalRewardProp(prop, false);
            }
        }
        // Removed through the canvas because both objects no longer belong to this dialog; the
        // delays let the fly effect start first.
        UnityEngine.GameObject.Destroy(CRScaleCanvas.Canvas.Find("light2").gameObject, 0.3f);
        UnityEngine.GameObject.Destroy(CRScaleCanvas.Canvas.Find("maskPanel").gameObject, 0.6f);
    }

    /// <summary>
    /// Reached only from the claim path. The Claim button is shown by UpdateRank only when
    /// selfIndex is not -1, so ranksData[selfIndex] points at the player's row.
    /// </summary>
    private void OnExitFinish()
    {
        if (SaShare.IsOn() && ToggleObject.GetComponent<Toggle>().isOn)
        {
            SaShare.CollectsCandy(ranksData[selfIndex].rank);
        }
        UITaskElementsRanking.Current.SetCollectBonus(ranksData[selfIndex].rank, isIconClickShow);
        this.Dismiss("cancel");
    }

    /// <summary>
    /// After an error, OnChapterLeaderBoard has stored null in ranksData, so UpdateData takes its
    /// request branch and shows Loading again.
    /// </summary>
    public void OnRetry()
    {
        if (status == ElementsRankingStatus.Error)
        {
            this.UpdateData();
            this.StatusChanged();
        }
    }

    private string GetSelfUid()
    {
        return SaFBData.Current.Account.UserId;
    }

    /// <summary>
    /// Looked up once under bottomPanel and cached in toggleGO.
    /// </summary>
    private GameObject ToggleObject
    {
        get
        {
            if (null == this.toggleGO)
            {
                this.toggleGO = this.bottomPanel.transform.Find("Toggle").gameObject;
            }
            return this.toggleGO;
        }
    }

    /// <summary>
    /// The order matters: the player's index must be known before UpdateSelfPos and UpdateRank read
    /// it, and the old pinned row is hidden before the new data is applied.
    /// </summary>
    private void OnReloadData()
    {
        this.HideSelf();
        this.UpdateSelfIndex();
        this.UpdateSelfPos();
        this.StatusChanged();
        this.UpdateRank();
        this.tableview.ReloadData();
    }

    /// <summary>
    /// Linear scan that takes the first row whose uid equals the account uid. Null data, an empty
    /// array or no match leaves -1.
    /// </summary>
    private void UpdateSelfIndex()
    {
        if (null != this.ranksData)
        {
            string selfUid = this.GetSelfUid();
            for (int i = 0; i < this.ranksData.Length; i++)
            {
                if (selfUid.Equals(this.ranksData[i].uid))
                {
                    selfIndex = i;
                    return;
                }
            }
        }
        selfIndex = -1;
    }

    /// <summary>
    /// Assumes every row has the prefab height, as HeightForIndex returns. Example with viewport
    /// 450, row 100 and selfIndex 8: count 4 and count1 5 give bottomY = 4 * 100 + (500 - 450) =
    /// 450, and topY = 800.
    /// </summary>
    private void UpdateSelfPos()
    {
        if (selfIndex == -1)
        {
            return;
        }
        float height = this.prefabCell.GetComponent<RectTransform>().rect.height;
        float sizeD = this.tableview.GetComponent<RectTransform>().sizeDelta.y;
        int count = Mathf.FloorToInt(sizeD / height);
        int count1 = Mathf.CeilToInt(sizeD / height);

        // Example: viewport 500, row 100, selfIndex 8 gives count = count1 = 5, so bottomY =
        // (8 + 1) * 100 - 500 = 400.
        if (count1 == count)
        {
            this.bottomY = (selfIndex + 1) * height - sizeD;
        }
        else
        {
            this.bottomY = (selfIndex - count) * height + (count1 * height - sizeD);
        }
        this.topY = selfIndex * height;
    }

    /// <summary>
    /// Creates the pinned cell once and then only moves it. With up it sits 5 units below the top
    /// edge. Otherwise it sits 5 units above the bottom edge; for example, parent 600 and cell 100
    /// give y = -495.
    /// </summary>
    private ElementsRankingCell GetSelfCell(bool up)
    {
        ElementsRankingCell cell = this.cellSelf;
        RectTransform parentTransform = this.tableview.transform.parent as RectTransform;
        if (null == cell)
        {
            GameObject go = GameObject.Instantiate(this.prefabCell) as GameObject;
            cell = go.GetComponent<ElementsRankingCell>();
            cell.rcTransform.SetParent(parentTransform, false);
            this.cellSelf = cell;
        }
        float x = cell.rcTransform.anchoredPosition.x;
        if (up)
        {
            cell.rcTransform.anchoredPosition = new Vector2(x, -5);
        }
        else
        {
            cell.rcTransform.anchoredPosition = new Vector2(x, -parentTransform.sizeDelta.y + cell.rcTransform.sizeDelta.y + 5);
        }
        return cell;
    }

    /// <summary>
    /// Shows the pinned row filled with the player's data, or hides it when the player is not on
    /// the board.
    /// </summary>
    private void ShowSelf(bool up)
    {
        if (selfIndex != -1)
        {
            GetSelfCell(up).gameObject.SetActive(true);
            cellSelf.SetData(ref ranksData[selfIndex], 300);
        }
        else
        {
            this.HideSelf();
        }
    }


    private void HideSelf()
    {
        if (null != this.cellSelf)
        {
            this.cellSelf.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Splits the countdown seconds into hh:mm:ss. For example, 3725 becomes 01:02:05. Hours are
    /// not wrapped at 24, so 90000 becomes 25:00:00.
    /// </summary>
    private void RefreshTime()
    {
        float sec = UITaskElementsRanking.Current.GetCountDown();
        string next = string.Format("{0:D2}", Mathf.FloorToInt(sec / 3600));
        string nexta = string.Format("{0:D2}", Mathf.FloorToInt((sec % 3600) / 60));
        string nextb = string.Format("{0:D2}", Mathf.FloorToInt((sec % 3600) % 60));
        this.timeText.text = next + ":" + nexta + ":" + nextb;
    }

    /// <summary>
    /// Step 3 closes and destroys the panel, and steps other than 1 and 2 show a blank timer. Step
    /// 1 shows the running layout. Step 2 drops the current data, shows Loading, requests the final
    /// ranking, stops the countdown and shows the ended layout. The rewards then appear when
    /// OnReloadData runs UpdateRank.
    /// </summary>
    private void ChangeStep(int step)
    {
        if (step == 3)
        {
            if (null != this.closeCallBack)
            {
                this.closeCallBack();
            }
            GameObject.Destroy(gameObject);
        }
        else if (step != 1 && step != 2)
        {
            this.timeText.text = "--:--:--";
        }
        else if (step == 1)
        {
            if (waitForAccept)
            {
                waitForAccept = false;
                this.UpdateData();
            }
            ActivityStart();
            this.UpdateRank();
        }
        else if (step == 2)
        {
            // Clearing the data first makes OnReloadData reset selfIndex to -1 and empty the
            // table, and makes UpdateData send a new request.
            this.ranksData = null;
            this.OnReloadData();
            this.status = ElementsRankingStatus.Loading;
            this.StatusChanged();
            this.UpdateData();
            UITaskElementsRanking.Current.eventRefreshCountDown -= this.RefreshTime;
            ActivityEnd();
            this.UpdateRank();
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
    /// On step 1 it writes the player's rank. On step 2 it builds the reward view, hides Close, and
    /// swaps Ok for Claim, which scales in over 0.6 seconds. Without a player row it only blanks
    /// the rank text.
    /// </summary>
    private void UpdateRank()
    {
        int step = UITaskElementsRanking.Current.GetTaskStep();
        if (selfIndex != -1)
        {
            if (step == 1)
            {
                rankText.text = ranksData[selfIndex].rank.ToString();
            }
            else if (step == 2)
            {
                RewardProp();
                bgAnimation.transform.Find("Close").gameObject.SetActive(false);
                bottomPanel.transform.Find("Ok").gameObject.SetActive(false);                
                GameObject Claim = bottomPanel.transform.Find("Claim").gameObject;
                Claim.SetActive(true);
                iTween.ScaleTo(Claim, new Vector3(1, 1, 1), 0.6f);
                rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = ranksData[selfIndex].rank.ToString();
                if (SaShare.IsOn())
                {
                    ToggleObject.SetActive(true);
                }
                if (ToggleObject.activeSelf)
                {
                    Toggle toggle = ToggleObject.GetComponent<Toggle>();
                    // The listener is removed before isOn is set, so loading the saved choice does
                    // not write it back through OnToggleValueChanged. Re-adding it afterwards
                    // keeps a single listener across repeated calls.
                    toggle.onValueChanged.RemoveListener(this.OnToggleValueChanged);
                    toggle.isOn = SaShare.IsCheck(SaShare.Id.Others);
                    toggle.onValueChanged.AddListener(this.OnToggleValueChanged);
                }
            }
        }
        else
        {
            if (step == 1)
            {
                rankText.text = string.Empty;
            }
            else if (step == 2)
            {
                rewardPanel.transform.Find("light1/rank").GetComponent<Text>().text = string.Empty;
            }
        }
    }

    private void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }


    /// <summary>
    /// Fills items and nums from the bonus table for the player's rank. When there is no bonus,
    /// light2 is hidden, light1 is centred and Claim reads OK.
    /// </summary>
    private void RewardProp()
    {
        rewardPanel.SetActive(true);
        SaGameConfig.GetElementsLeaderBonus(ranksData[selfIndex].rank, out items, out nums);
        if (items == null)
        {
            rewardPanel.transform.Find("light2").gameObject.SetActive(false);
            Transform light1 = rewardPanel.transform.Find("light1");
            light1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            bottomPanel.transform.Find("Claim/Text").GetComponent<Text>().text = "OK";
        }
        else
        {
            Transform reward = rewardPanel.transform.Find("light2/reward");
            // Hides every reward child first, so only the kinds present in items are shown.
            for (int i = 0; i != reward.childCount; i++)
            {
                reward.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i != items.Count; i++)
            {
                BrPropId id = (BrPropId)(items[i]);
                if (id == BrPropId.Coins)
                {
                    Transform jinbi = reward.transform.Find("jinbi");
                    jinbi.gameObject.SetActive(true);
                    // The coin animation index is capped at 5; for example, rank 7 plays the same
                    // animation as rank 5.
                    var jj = ranksData[selfIndex].rank > 5 ? 5 : ranksData[selfIndex].rank;
                    jinbi.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}", jj), true);
                    jinbi.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
                }
                else
                {
                    Transform daoju = reward.transform.Find("daoju");
                    daoju.gameObject.SetActive(true);
                    daoju.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(id);
                    daoju.transform.Find("Text").GetComponent<Text>().text = "x" + nums[i].ToString();
                }
            }
        }
    }

    /// <summary>
    /// With data already present it only derives the status: None for rows, Empty for none.
    /// Otherwise it subscribes for the one-shot result and requests the board, passing 10 when
    /// opened at game end and 0 otherwise.
    /// </summary>
    private void UpdateData()
    {
        if (null != this.ranksData)
        {
            this.status = (ranksData.Length > 0) ? ElementsRankingStatus.None : ElementsRankingStatus.Empty;
        }
        else
        {
            this.ranksData = null;
            this.status = ElementsRankingStatus.Loading;
            SaActivityMgr.Instance.eventElementLeaderboard += this.OnChapterLeaderBoard;
            SaActivityMgr.Instance.ElementLeaderboard(UITaskElementsRanking.Current.taskId.ToString(), this.isGameEndShow ? 10 : 0);
        }
    }

    /// <summary>
    /// A null or empty cache falls back to a network request. A hit reloads at once and reports the
    /// current offset to OnScrollChanged, so the pinned row is set up before any scrolling.
    /// </summary>
    private void UpdateCachedData()
    {
        this.ranksData = SaActivityMgr.Instance.GetElementLeaderboardCache(UITaskElementsRanking.Current.taskId.ToString());
        if (this.ranksData == null || this.ranksData.Length == 0)
        {
            SaActivityMgr.Instance.eventElementLeaderboard += this.OnChapterLeaderBoard;
            SaActivityMgr.Instance.ElementLeaderboard(UITaskElementsRanking.Current.taskId.ToString(), this.isGameEndShow ? 10 : 0);
        }
        else
        {
            this.status = ElementsRankingStatus.None;
            this.OnReloadData();
            tableview.Delegate.OnScrollChanged(tableview.GetOffset());
        }
    }

    /// <summary>
    /// Unsubscribes first so each request is handled once. The result is cached even when it is
    /// null or empty. Null becomes Error and an empty array becomes Empty.
    /// </summary>
    private void OnChapterLeaderBoard(SaRank[] ranks, string activityId)
    {
        SaActivityMgr.Instance.eventElementLeaderboard -= this.OnChapterLeaderBoard;
        SaActivityMgr.Instance.SetElementLeaderboardCache(UITaskElementsRanking.Current.taskId.ToString(), ranks);
        this.ranksData = ranks;
        if (null == ranks)
        {
            this.status = ElementsRankingStatus.Error;
        }
        else if (ranks.Length == 0)
        {
            this.status = ElementsRankingStatus.Empty;
        }
        else
        {
            this.status = ElementsRankingStatus.None;
        }
        this.OnReloadData();
    }

    private void OnExitAnimationFinish()
    {
        if (this.closeCallBack != null)
        {
            this.closeCallBack();
        }
        Dismiss("cancel");
    }

    private void StatusChanged()
    {
        if (this.status == ElementsRankingStatus.Loading)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = I2.Loc.ScriptLocalization.Get("Loading");
        }
        else if (this.status == ElementsRankingStatus.Empty)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = I2.Loc.ScriptLocalization.Get("No data");
        }
        else if (this.status == ElementsRankingStatus.Error)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = "Click me to retry!";
        }
        else
        {
            this.statusGo.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the pinned row while scrolling up past topY or down below bottomY, and hides it
    /// between those bounds. With topY 800 and bottomY 400, moving down to 350 pins the row at the
    /// bottom, and moving down to 790 hides it.
    /// </summary>
    void UITableViewDelegate.OnScrollChanged(Vector2 pos)
    {
        //向上滚动，向下滚动
        this.up = pos.y > this.offset.y;
        this.offset = pos;
        //自己榜单位置不存在时，不进行此逻辑
        if (selfIndex != -1)
        {
            if ((this.up && pos.y > this.topY) || (!this.up && pos.y < this.bottomY))
            {
                if (null == this.cellSelf)
                {
                    ShowSelf(this.up);
                }
                else
                {
                    GetSelfCell(this.up).gameObject.SetActive(true);
                    cellSelf.SetData(ref ranksData[selfIndex], 300);
                }
            }
            else if ((!this.up && (pos.y < this.topY || Mathf.Abs(pos.y - this.topY) < 1)) || (this.up && pos.y > this.bottomY))
            {
                this.HideSelf();
            }
        }
    }
    /// <summary>
    /// Every row uses the prefab height, which UpdateSelfPos also relies on.
    /// </summary>
    float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
    {
        return prefabCell.GetComponent<RectTransform>().rect.height;
    }
    uint UITableViewDataSource.NumberOfCells(UITableView tableview)
    {
        if (this.ranksData == null)
        {
            return 0;
        }
        return (uint)this.ranksData.Length;
    }
    /// <summary>
    /// Reuses a dequeued cell when the table offers one and instantiates the prefab otherwise.
    /// </summary>
    UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
    {
        ElementsRankingCell cell = tableview.DequeueReusableCell() as ElementsRankingCell;
        if (cell == null)
        {
            GameObject go = GameObject.Instantiate(this.prefabCell) as GameObject;
            cell = go.GetComponent<ElementsRankingCell>();
        }
        cell.SetData(ref this.ranksData[index], 300);
        return cell;
    }
    /// <summary>
    /// Shows the end-of-game full ad only once, by clearing the flag after showing it.
    /// </summary>
    void PlayAd5()
    {
        if (UIUserDatasMgr.showFullAtGameEnd)
        {
            SaAdManagers.GetInstance().ShowWinFullAd(WinFullAdType.ElementWin);
            UIUserDatasMgr.showFullAtGameEnd = false;
        }
    }

}
