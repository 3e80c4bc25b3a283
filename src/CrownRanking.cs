/*
 * Shows a crown leaderboard in a table view and animates the player's own row from its previous
 * rank to the new one. A separate copy of the row cell, topCell, floats over the table and is
 * placed at the bottom of the view when ranks arrive. After the entry animation, Update scrolls
 * the list toward the player's row while sliding topCell to meet the real cell, then hides it.
 * From then on OnScrollChanged pins topCell to the top or bottom edge whenever the player's row
 * scrolls out of view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using Ixberex;

/**
 * 走皇冠吧里面的排行榜
 */
public class CrownRanking : SaDialog, UITableViewDelegate, UITableViewDataSource
{
    public UITableView tableview;
    public GameObject prefabCell;
    public BgAnimation bgAnimation;
    public GameObject shareButton;
    public GameObject okButton;
    public RectTransform list;

    public GameObject dragButton;

    // 设置榜值
    private SaRank[] ranksData;
    private int rank;
    public int Rank
    {
        set
        {
            rank = value;
        }
    }

    /// <summary>
    /// Only a different array triggers the update: the player's row is found, its scroll bounds are
    /// computed, and topCell is placed one row above the bottom. With a 600 high table and 107 high
    /// rows, by is -493.
    /// </summary>
    public SaRank[] RanksData
    {
        set
        {
            if (ranksData != value)
            {
                ranksData = value;
                UpdateSelfIndex();
                UpdateSelfPos();
                if (selfIndex != -1)
                {
                    float height = HeightForIndex(tableview, selfIndex);
                    by = -tableview.RectTransform.sizeDelta.y + height;
                    topCell.rcTransform.anchoredPosition = new Vector2(0, by);
                    topCell.SetData(ref ranksData[selfIndex], 300);
                }
            }
        }
    }

    protected new void Awake()
    {
        base.Awake();
        speed = minSpeed;
        // topCell is created as a child of the table itself rather than taken from the reused
        // cells, so it can sit over the list.
        GameObject newObj = Instantiate(prefabCell, tableview.transform);
        topCell = newObj.GetComponent<LeaderboardCrownCell>();
        rcTopCell = topCell.GetComponent<RectTransform>();
        tableview.Delegate = this;
        tableview.Datasource = this;
        // Data is loaded explicitly at the end of Start, after scrolling to the rank, instead of
        // on the table's own start.
        tableview.reloadOnStart = false;
        bgAnimation.enterFinishCall = OnEnterAnimationFinish;
    }

    protected new void Start()
    {
        base.Start();
        float winheight = transform.parent.GetComponent<RectTransform>().rect.height;
        float bgheight = bgAnimation.GetComponent<RectTransform>().rect.height;
        // Shrinks the background to fit the window with 10 units of margin: a 900 high window and
        // a 1010 high background give a scale of 900/1020, about 0.88.
        if(winheight < bgheight)
        {
            float rate = winheight / (bgheight + 10);
            bgAnimation.transform.localScale = new Vector3(rate, rate, rate);
        }
        if (SaShare.IsOn())
        {
            shareButton.SetActive(true);
            Vector3 pos = okButton.transform.localPosition;
            okButton.transform.localPosition = new Vector3(130f, pos.y, pos.z);

            okButton.GetComponent<RectTransform>().sizeDelta = new Vector2(230, 133);
        }
        if (selfIndex == -1)
        {
            topCell.gameObject.SetActive(false);
        }

        // rank counts from 1, while table indices count from 0.
        if (rank > 0)
        {
            tableview.ScrollToIndex(rank - 1);

        }
        tableview.ReloadData();
    }

    public void OnClose()
    {
        SaUIMgr.Current.PlayCloseSound();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();

        PlayAd3();
    }

    /**
	 * ad3 ： 从 A2 弹出后的插屏信息
	 */
    private void PlayAd3()
    {
        // The flag is cleared only when ShowWinFullAd reports that the ad was shown.
        if (UIUserDatasMgr.showFullAtGameEnd)
        {
            UIUserDatasMgr.showFullAtGameEnd = !SaAdManagers.GetInstance().ShowWinFullAd(60, 0);
        }
    }

    float dt;
    float inter;
    float speed;
    bool scrolling;
    bool moving;
    bool animateDone;
    float topY;
    float bottomY;
    float by;
    bool up;
    LeaderboardCrownCell topCell;
    RectTransform rcTopCell;
    int selfIndex = -1;
    int newRank;
    int dir = 1;
    Vector2 targetPos = Vector2.zero;
    Vector2 offset = Vector2.zero;

    public float minSpeed = 10f;
    public float maxSpeed = 20f;
    public float accSpeed = 4f;
    public float daccDistance = 374.5f;
    public float multipleSpeed = 1.5f;

    void OnEnterAnimationFinish()
    {
        if (selfIndex != -1)
        {
            // A rank of 0 is treated as last place, the length of the list.
            if (rank == 0)
            {
                rank = ranksData.Length;
            }
            int oldRank = ranksData[selfIndex].rank;
            if (rank != oldRank)
            {
                moving = true;
                // A smaller new rank number means the player moved up, so dir is -1; a larger one
                // gives 1.
                if (oldRank > rank)
                {
                    dir = -1;
                }
                else
                {
                    dir = 1;
                }

                UITableViewCell cell = tableview.CellAtIndex(selfIndex);
                if (null != cell)
                {
                    float y = cell.rcTransform.anchoredPosition.y +
                            tableview.ScrollRect.content.anchoredPosition.y;
                    // Scrolling is needed when the player's cell is not realized, or when its
                    // offset from the content top is less than one row height.
                    if (Mathf.Abs(y) < cell.rcTransform.sizeDelta.y)
                    {
                        scrolling = true;
                    }
                }
                else
                {
                    scrolling = true;
                }

                if (scrolling)
                {
                    // 设置滚动目标值
                    targetPos = tableview.OffsetAtIndex(selfIndex);
                    // Aims to center the player's row, clamped to 0 when moving down and to the
                    // table's maximum offset when moving up.
                    float targetY = targetPos.y - tableview.RectTransform.sizeDelta.y / 2f;
                    if (dir > 0 && targetY < 0)
                    {
                        targetY = 0;
                    }
                    else if (dir < 0)
                    {
                        if (targetY > tableview.MaxOffset().y)
                        {
                            targetY = tableview.MaxOffset().y;
                        }
                    }

                    targetPos = new Vector2(targetPos.x, targetY);
                }
            }
        }

        // With no change in rank, or no own row, the animation counts as done at once, so
        // OnScrollChanged starts acting.
        animateDone = !moving && !scrolling;

        if (scrolling)
        {
            dragButton.SetActive(true);
        }
    }

    void OnExitAnimationFinish()
    {
        Dismiss("cancel");
    }

    void UpdateSelfIndex()
    {
        if (ranksData != null)
        {
            string selfUserID = SaFBData.Current.Account.UserId;

            for (int i = 0; i < ranksData.Length; i++)
            {
                if (selfUserID.Equals(ranksData[i].uid))
                {
                    selfIndex = i;
                    newRank = ranksData[i].rank;
                    return;
                }
            }
        }

        // When the player is not in the list, the shared rank falls back to the list length, or to
        // 1 with no data, and no own row is tracked.
        newRank = ranksData != null ? ranksData.Length : 1;
        selfIndex = -1;
    }

    void UpdateSelfPos()
    {
        if (selfIndex == -1)
        {
            return;
        }
        float height = HeightForIndex(tableview, selfIndex);
        float scrollheight = tableview.RectTransform.sizeDelta.y;
        // bottomY is the scroll offset at which the player's row sits at the bottom of the view.
        // With a 600 high view and 107 high rows, 600/107 gives 5 and 6, so for index 10 bottomY
        // is 5*107 + (642-600) = 577 and topY is 1070.
        int minCount = Mathf.FloorToInt(scrollheight / height);
        int maxCount = Mathf.CeilToInt(scrollheight / height);
        if (maxCount == minCount)
        {   // 整除
            bottomY = scrollheight + (selfIndex - maxCount) * height;
        }
        else
        {
            bottomY = (selfIndex - minCount) * height + (maxCount * height - scrollheight);
        }
        topY = selfIndex * height;
    }

    void Update()
    {
        if (scrolling || moving)
        {
            // dt only grows while animating, so the speed step accSpeed*dt*dt grows each frame,
            // clamped between minSpeed and maxSpeed.
            dt += Time.deltaTime;

            speed += accSpeed * dt * dt;
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
            else if (speed < minSpeed)
            {
                speed = minSpeed;
            }
        }

        if (scrolling)
        {
            inter += Time.deltaTime;
            // 每帧执行
            if (inter > 0.033f)
            {
                inter = 0;
                Vector2 pos = tableview.GetOffset();
                float moveY = pos.y - speed * dt * dir;
                if ((dir > 0 && moveY <= targetPos.y) || (dir < 0 && moveY >= targetPos.y))
                {   // 滚动结束
                    scrolling = false;
                    dragButton.SetActive(false);
                    tableview.ScrollToOffset(targetPos);
                }
                else
                {
                    tableview.ScrollToOffset(new Vector2(pos.x, moveY));
                    // Within daccDistance of the target, accSpeed is negated once, so speed falls
                    // back toward minSpeed; the field keeps its negated value afterwards.
                    if (accSpeed > 0 && Mathf.Abs(moveY - targetPos.y) < daccDistance)
                    {   // 接近目标值，进入减速状态
                        accSpeed = -accSpeed;
                    }
                }
            }
        }

        if (moving)
        {
            UITableViewCell cell = tableview.CellAtIndex(selfIndex);
            // topCell moves multipleSpeed times faster than the scroll and is clamped to the live
            // cell's position. Reaching that position ends the move only once scrolling is over,
            // and then topCell is hidden.
            float moveY = rcTopCell.anchoredPosition.y + speed * multipleSpeed * dir * dt;
            if (null != cell)
            {
                float y = cell.rcTransform.anchoredPosition.y +
                        tableview.ScrollRect.content.anchoredPosition.y;

                if ((dir > 0 && moveY > y) || (dir < 0 && moveY < y))
                {
                    moveY = y;
                    if (!scrolling)
                    {   // 滚动结束
                        moving = false;
                        animateDone = true;
                        topCell.gameObject.SetActive(false);
                    }
                }
            }

            // topCell only moves inside the range from by to 0; outside it, it is pinned to 0 when
            // dir is 1 or to by when dir is -1.
            if (dir > 0 && moveY < 0 || dir < 0 && moveY > by)
            {
                rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x, moveY);
            }
            else
            {
                if ((dir > 0 && Mathf.Abs(rcTopCell.anchoredPosition.y) != 0) ||
                    (dir < 0 && by != rcTopCell.anchoredPosition.y))
                {
                    rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x,
                    dir > 0 ? 0 : by);
                }
            }
        }
    }

    public void OnScrollChanged(Vector2 pos)
    {   // 描述向上滚动了True
        if (animateDone && selfIndex != -1)
        {
            up = (pos.y > offset.y);
            offset = pos;
            // up means the scroll offset grew. topCell is shown at the top edge when scrolling up
            // past topY and at the bottom edge when scrolling down below bottomY, and hidden when
            // moving back into that range.
            if ((up && pos.y > topY) || (!up && pos.y < bottomY))
            {
                if (!topCell.gameObject.activeSelf)
                {
                    topCell.gameObject.SetActive(true);
                    float x = topCell.rcTransform.anchoredPosition.x;
                    if (up)
                    {
                        // 0
                        topCell.rcTransform.anchoredPosition = new Vector2(x, 0);
                    }
                    else
                    {
                        RectTransform viewport = tableview.transform.parent as RectTransform;
                        // 0 - sizeDelta.y + cell.sizeDelta.y
                        topCell.rcTransform.anchoredPosition = new Vector2(x, -viewport.sizeDelta.y + topCell.rcTransform.sizeDelta.y);

                    }
                }
            }
            else if ((!up && (pos.y < topY || Mathf.Abs(pos.y - topY) < 1)) || (up && pos.y > bottomY))
            {
                topCell.gameObject.SetActive(false);
            }
        }
    }

    #region 设置每行cell 大小
    public float HeightForIndex(UITableView tableview, int index)
    {
        // Every row has the same fixed height of 107, which UpdateSelfPos and the topCell
        // positions rely on.
        return 107;
    }
    #endregion

    #region 设置Cell总数
    public uint NumberOfCells(UITableView tableview)
    {
        if (ranksData == null)
        {
            return 0;
        }
        else
        {
            return (uint)ranksData.Length;
        }
    }
    #endregion
    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        // Reuses a dequeued cell or creates a new one from the prefab, then fills it from
        // ranksData at that index.
        LeaderboardCrownCell cell = (LeaderboardCrownCell)tableview.DequeueReusableCell();
        if (null == cell)
        {
            GameObject cellObj = Instantiate(prefabCell);

            cell = cellObj.GetComponent<LeaderboardCrownCell>();
        }

        cell.SetData(ref ranksData[index], 300);
        return cell;
    }

    public void onShareCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
        int levelId = UIUserDatasMgr.GetStageIdByLevel(UIUserDatasMgr.GetCurrentStageLevel());
        // Shares the player's rank as found in the list, or the fallback set by UpdateSelfIndex.
        SaShare.LeaderboardCrown(newRank, levelId);
    }
}
