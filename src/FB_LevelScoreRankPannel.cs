/*
 * Builds the per-level score ranking shown in a scroll view. When logged in, Start requests the
 * level leaderboard from SaFBData; otherwise it uses robot data from UIDatasMgr.
 * OnLevelLeaderBoard trims the friend list to ten entries plus the player's own row, or pads short
 * lists with robot entries. Both paths end in setScrollViewVisble, which finds the player's rank
 * and hands the array to LevelScoreRanking. bGameTask chooses between storing the new rank as the
 * last rank and reading the stored one as the scroll start. The Facebook button logs in and
 * re-requests the leaderboard, or shares the rank when already logged in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Spine.Unity;

public class FB_LevelScoreRankPannel : SaDialog
{
    public bool bGameTask = false;
    public int starNum = 0;
    public int gameLevel = -1;
    /// <summary>
    /// Rank remembered from an earlier visit; -1 means none, and then the scroll view's Rank falls
    /// back to the list length.
    /// </summary>
    private int oldSelfRank = -1;
    /// <summary>
    /// Player's rank handed to sharing; one past the list when unranked, e.g. 8 entries give 9.
    /// </summary>
    private int newSelfIndex = -1;
    private SaRank selfRankInfo = null;
    public RectTransform mapContentTran;
    public GameObject rankCellPrefab;
    public GameObject fbButtonObj;
    public SkeletonGraphic animal_Skeleton;
    public GameObject scorllViewPanel;
    public RankingCell topSelfCell;

    public GameObject loadingText;
    private SaRank[] m_ranks ;


    private  int maxCount = 11;
    /// <summary>
    /// Number of leading friend entries kept; an 11th slot holds the player's row when they rank
    /// below the top ten.
    /// </summary>
    private int CellNum = 10;
    private float cellInContentStartX;
    private Vector2 targetPos = Vector2.zero;

    protected override void Start()
    {
        base.Start();
        int gameStage = UIUserDatasMgr.GetStageIdByLevel(gameLevel);
        animal_Skeleton.gameObject.SetActive(false);
        // In game-task mode the stored rank is cleared here and rewritten in setScrollViewVisble,
        // so old and new ranks match; otherwise the stored value becomes the starting rank.
        if(bGameTask)
            UIUserDatasMgr.setLastScoreRanking(-1);
        else
            oldSelfRank = UIUserDatasMgr.getLastScoreRanking() ;


        if (SaFBData.Current.IsLogin())//login
        {
            // OnLevelLeaderBoard removes itself on its first call; OnDisable removes it too if no
            // response came.
            SaFBData.Current.eventLevelLeaderBoard += OnLevelLeaderBoard;
            SaFBData.Current.LevelLeaderBoard(gameLevel);
        }
        else
        {
            setFBButtonActive(true);
            UIDatasMgr.GetInstance().GetAllRobotData();
            m_ranks = UIDatasMgr.GetInstance().GetLevelRankByLevelId(gameLevel);
            setScrollViewVisble();
            
        }
        return;
    }

    private void setScrollViewVisble()
    {
        loadingText.SetActive(false);
        // With no data, only the loading text is hidden and the scroll view stays off.
        if(m_ranks == null || m_ranks.Length <= 0)
        {
            return ;
        }
        bool isFBlogin = SaFBData.Current.IsLogin();
        
        int selfIndex = -1;

        for (int i = 0; i < m_ranks.Length; ++i)
        {

            // A row matches on the Facebook uid only when logged in, but on UserId in every case;
            // the last match wins, and its rank field is used, not its position.
            if ((isFBlogin && SaFBData.Current.Account.uid.Equals(m_ranks[i].uid))
                ||SaFBData.Current.Account.UserId.Equals(m_ranks[i].uid))
            {
                selfIndex = m_ranks[i].rank;
            }
        }
        if (selfIndex != -1)
        {
            setFBButtonActive(true);
        }
        // Not found (-1) or a rank of 0 is treated as one past the end: with 12 rows this gives
        // 13.
        newSelfIndex = (selfIndex <= 0)?(m_ranks.Length+1): selfIndex;

        if(bGameTask)
        {
            UIUserDatasMgr.setLastScoreRanking(newSelfIndex) ;
            oldSelfRank = newSelfIndex;
        }

        scorllViewPanel.SetActive(true);
        LevelScoreRanking _panelScript = scorllViewPanel.GetComponent<LevelScoreRanking>();
        // For example, oldSelfRank of -1 with 12 rows gives Rank 12.
        _panelScript.Rank = oldSelfRank > 0 ? oldSelfRank : m_ranks.Length;
        _panelScript.RanksData = m_ranks ;
        _panelScript.bDoScorll = !bGameTask;
        _panelScript.ReloadData();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (null != SaFBData.Current)
        {
            SaFBData.Current.eventLoginAccount -= OnLoginResult;
            SaFBData.Current.eventLevelLeaderBoard -= OnLevelLeaderBoard;
        }
    }


    private void removeAllChild()
    {
        if (this.mapContentTran.childCount > 0)
        {
            // This local maxCount hides the field of the same name; Unity destroys objects at the
            // end of the frame, so child indexes stay valid during the loop.
            for (int i = 0, maxCount = this.mapContentTran.childCount; i < maxCount; ++i)
            {
                GameObject cellObj = this.mapContentTran.GetChild(i).gameObject;
                GameObject.Destroy(cellObj) ;
            }
        }
    }


    private void setFBButtonActive(bool visble)
    {
        // With visble false the button is always hidden; otherwise a logged-in user needs sharing
        // switched on, and a logged-out user needs the Facebook config flag equal to 1.
        if(SaFBData.Current.IsLogin())
        {
            if(visble && SaShare.IsOn()){
                fbButtonObj.SetActive(true);
            }
            else{
                fbButtonObj.SetActive(false);
            }
        }
        else{
            if(visble && (SaGameConfig.GetISFBOpen() == 1) ){
                fbButtonObj.SetActive(true);
            }
            else{
                fbButtonObj.SetActive(false);
            }
        }
    }

    private void OnLevelLeaderBoard(SaRank[] ranks)
    {
        SaFBData.Current.eventLevelLeaderBoard -= OnLevelLeaderBoard;

        // An empty or null friend list falls back to robot entries for a logged-in player, with
        // the button hidden.
        if (ranks == null || ranks.Length < 1)
        {
            setFBButtonActive(false);
            m_ranks = UIDatasMgr.GetInstance().GetRobotLogInNoFbFriend(gameLevel);
            setScrollViewVisble();
            return;
        }

        int selfIndex = -1;

        for (int i = 0; i < ranks.Length; ++i)
        {
            SaRank rank = ranks[i];

            // selfIndex is the 1-based position in the list, not the rank field; the last match
            // wins.
            if (SaFBData.Current.Account.uid.Equals(ranks[i].uid))
            {
                selfRankInfo = rank;
                selfIndex = i+1;
            }
        }
        
        if(bGameTask)
        {
            SaGameLevel levelInfo = UIUserDatasMgr.GetGameLevelData(gameLevel) ;
            // In game-task mode, a level with no stored data or a non-positive score hides the
            // share button.
            if (levelInfo == null || levelInfo.score <= 0)
            {
                setFBButtonActive(false);
            }
        }
        if(selfIndex == -1)
        {
            setFBButtonActive(false);
        }

        // True only when the player is the sole entry, which gets a robot-filled list built around
        // the player's own row.
        if (ranks.Length == 1 && selfIndex == ranks.Length)
        {
            m_ranks = UIDatasMgr.GetInstance().GetRobotNoOtherFbFriend(gameLevel, selfRankInfo);
        }
        else
        {
            List<SaRank> complementaryFriends = null;

            // Padding is fetched only for lists shorter than ten, based on the last friend entry.
            if(ranks.Length <CellNum)
            {
                SaRank lastRank = ranks[ranks.Length -1] ;

                complementaryFriends = UIDatasMgr.GetInstance().GetComplementaryRobot(gameLevel, lastRank) ;
            }
            m_ranks = null;
            // Example: with 25 friends and the player at position 14, the first 10 plus the
            // player's row make 11 entries; with the player at position 6, only the first 10 are
            // kept.
            if (ranks.Length > CellNum && selfIndex > CellNum)
            {
                m_ranks = new SaRank[CellNum+1];
                for (int i= 0; i < CellNum; i++)
                {
                	m_ranks[i]=ranks[i];
                }
                m_ranks [CellNum] = selfRankInfo;
            }
            else if(ranks.Length >= CellNum)
            {
                m_ranks = new SaRank[CellNum];
                for (int i= 0; i < CellNum; i++)
                {
                	m_ranks[i]=ranks[i];
                }
            }
            else
            {
                // Friends come first and robots follow; for example, 4 friends and 3 returned
                // robots give 7 entries, and a null robot list adds none.
                int complementaryNum = complementaryFriends != null ? complementaryFriends.Count : 0 ;

                m_ranks = new SaRank[ranks.Length  + complementaryNum];
                for (int i= 0; i < ranks.Length; i++)
                {
                    m_ranks[i] = ranks [i];
                }
                for (int j =ranks.Length; j< ranks.Length + complementaryNum ; j++)
                {
                    m_ranks[j] = complementaryFriends [j - ranks.Length];
                }
            }
        }

        setScrollViewVisble();
    }

    public void onFaceBook()
    {
        SaUIMgr.Current.PlayButtonSound();
        if (SaFBData.Current.IsLogin())
        {
            ShareFB() ;

        }
        else
        {
            // OnLoginResult removes itself on the first result; OnDisable also removes it.
            SaFBData.Current.eventLoginAccount += OnLoginResult;
            SaUIMgr.Current.Login();
        }
    }

    private void OnLoginResult(bool success)
    {
        if (null != SaFBData.Current)
        {
            SaFBData.Current.eventLoginAccount -= OnLoginResult;
        }

        if (success)
        {
            // After a successful login the leaderboard is requested again, so the robot list is
            // replaced by friend data.
            SaFBData.Current.eventLevelLeaderBoard += OnLevelLeaderBoard;
            SaFBData.Current.LevelLeaderBoard(gameLevel);
        }
    }

    public void ShareFB()
    {
        // When the player is unranked, this value is one past the list length.
        SaShare.LeaderboardLevel(newSelfIndex, gameLevel);
    }
}
