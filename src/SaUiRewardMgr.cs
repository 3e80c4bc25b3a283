/*
 * Keeps reward props in PlayerPrefs through a singleton component. Timed (infinity) props store an
 * end timestamp under a normal or an activity key, and other props store a count. localProps
 * mirrors the timed keys that have not expired. Awake loads that list, and Update prunes it once
 * per second and raises eventRewardPropDeleted. Adding through SaveLocalRewardProp extends the end
 * time and raises evenRewardPropAdd for a new id and flag pair. Life and Coins counts are routed
 * to other data stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;

/// <summary>
/// Pairs a prop id with the key family holding its end time, so the same id can appear twice, once
/// per flag.
/// </summary>
public struct PropSaveInfo
{
    public PropSaveInfo(BrPropId id,bool bActivityGet)
    {
        propId = id;
        bActivity = bActivityGet;
    }
    public BrPropId propId;
    public bool bActivity;
}

public class SaUiRewardMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null outside that window.
    /// </summary>
    private static SaUiRewardMgr sCurrent = null;
    private float duration = 0;

    /// <summary>
    /// Timed props whose stored end time was still ahead when loaded or added.
    /// </summary>
    public List<PropSaveInfo> localProps = new List<PropSaveInfo>();

    #region : 公开属性 :
    public static SaUiRewardMgr Current
    {
        get { return sCurrent; }
    }

    #endregion
    #region MonoBehaviour Method

    protected void Awake()
    {
        sCurrent = this;

        ReadLocalRewardProp();
    }

    protected void OnDestroy()
    {
        sCurrent = null;
    }


    protected void Update()
    {
        duration += Time.deltaTime;
        if (duration >= 1f)
        {
            duration -= 1f;
            UpdateTimes();
        }
    }
    #endregion
    /// <summary>
    /// Each timed entry reads only its own key family; entries whose key is empty or does not parse
    /// are skipped. Expired entries leave the list and raise the deleted event, while their
    /// PlayerPrefs value is left as it is.
    /// </summary>
    protected void UpdateTimes()
    {
        for (int i = 0; i < localProps.Count; i++)
        {
            if (localProps[i].propId.IsInfinity())
            {
                string endTimeStr = GetEndTimeByPropId(localProps[i].propId,localProps[i].bActivity);
                if (endTimeStr == string.Empty)
                {
                    continue;
                }
                else
                {
                    double endTime;
                    if (double.TryParse(endTimeStr, out endTime))
                    {
                        // Stored end times and GetNowTime are compared as plain doubles, so both
                        // must use the same timestamp scale.
                        double nowTime = SaLocalTime.Current.GetNowTime;
                        if (endTime <= nowTime)
                        {
                            BrPropId tmpPropId = localProps[i].propId;
                            localProps.RemoveAt(i);
                            if (eventRewardPropDeleted != null)
                            {
                                eventRewardPropDeleted(tmpPropId);
                            }
                        }
                    }
                }
            }
        }
    }

    public int IndexOfMail(int id)
    {
        if (localProps != null)
        {
            for (int i = 0; i < localProps.Count; i++)
            {
                if (localProps[i].Equals(id))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public void ReadRewardProp()
    {
    }

    /// <summary>
    /// Clears only the in-memory list; the keys stay, so the next Awake reloads any unexpired
    /// entries.
    /// </summary>
    public void ClearRewardProp()
    {
        if (localProps != null && localProps.Count > 0)
        {
            localProps.Clear();
        }
    }

    /// <summary>
    /// Scans ids 1 through BrPropIdExt.Last() inclusive and checks both the normal (j = 0) and
    /// activity (j = 1) key of every timed id. One entry is added per unexpired key, so an id can
    /// be listed twice.
    /// </summary>
    private void ReadLocalRewardProp()
    {
        BrPropId lastId = BrPropIdExt.Last();
        for (int i = 1; i <= (int)lastId; i++)
        {
            if (((BrPropId)i).IsInfinity())
            {
                string endTimeStr = null;
                for (int j = 0; j < 2; j++) {
                    endTimeStr = GetEndTimeByPropId((BrPropId)i, j > 0 ? true : false);
                    if (endTimeStr == string.Empty)
                    {
                        continue;
                    } else {
                        double endTime;
                        if (double.TryParse(endTimeStr, out endTime))
                        {
                            double nowTime = SaLocalTime.Current.GetNowTime;
                            if (endTime > nowTime)
                            {
                                PropSaveInfo tmpInfo;
                                tmpInfo = new PropSaveInfo();
                                tmpInfo.propId = (BrPropId)i;
                                tmpInfo.bActivity = j > 0 ? true : false;
                                localProps.Add(tmpInfo);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timed props get an extended end time and, for a new id and flag pair, a list entry plus the
    /// add event. Other props add propNum to the stored count. Prefs are saved in both cases.
    /// </summary>
    public void SaveLocalRewardProp(BrProp rewardProp, bool bActivity = false)
    {
        if (rewardProp.propId.IsInfinity())
        {
            // This runs before the pair is added, so a new pair's end time starts from now rather
            // than from an old stored value.
            SetEndTimeByPropId(rewardProp, bActivity);
            if (!bAddProp(rewardProp.propId, bActivity))
            {
                PropSaveInfo tmpInfo;
                tmpInfo = new PropSaveInfo();
                tmpInfo.propId = rewardProp.propId;
                tmpInfo.bActivity = bActivity;
                localProps.Add(tmpInfo);
                if (evenRewardPropAdd != null)
                {
                    evenRewardPropAdd(rewardProp.propId);
                }
            }
        }
        else
        {
            int tempPropCount = getCountByPropId(rewardProp.propId);
            // Example: stored count 2 plus propNum 3 stores 5; Life and Coins go through
            // SetCountByPropId to their own stores.
            SetCountByPropId(rewardProp.propId, tempPropCount + rewardProp.propNum);
        }
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// The first list entry with the id is used whatever its activity flag. Timed props are only
    /// cleared when listed; counted props lose one unit.
    /// </summary>
    public void DeleteOneRewardProp(BrPropId propId)
    {
        int tmpId = -1;
        for (int i = 0; i < localProps.Count; i++)
        {
            if (propId == localProps[i].propId)
            {
                tmpId = i;
                break;
            }
        }

        if (propId.IsInfinity())
        {
            if (tmpId >= 0)
            {
                string str = string.Format("KeyReWardProp{0}", (int)propId);
                // Only the normal end-time key is blanked; any activity key keeps its value.
                PlayerPrefs.SetString(str + "EndTime", string.Empty);
                SaAppMgr.SavePrefs();
                localProps.RemoveAt(tmpId);
                if (eventRewardPropDeleted != null)
                {
                    eventRewardPropDeleted(propId);
                }
            }
        }
        else
        {
            int tempPropCount = getCountByPropId(propId);
            // Example: count 1 stores 0, while count 0 gives -1 and nothing is written.
            int number = tempPropCount - 1;
            if (number>=0)
            {
                string str = string.Format("KeyReWardProp{0}Count", (int)propId);
                PlayerPrefs.SetInt(str, number);
                SaAppMgr.SavePrefs();
            }

        }
    }

    /// <summary>
    /// Life and Coins come from other stores. Other ids read the saved count, defaulting to 0,
    /// except the first three bomb ids, which default to config positions 0, 1 and 2 until a count
    /// is saved.
    /// </summary>
    public int getCountByPropId(BrPropId propId)
    {
        if (propId == BrPropId.Life)
        {
            return SaGameData.ShareInstance.Hearts;
        }
        if (propId == BrPropId.Coins)
        {
            return UIUserDatasMgr.GetInstance().Coins;
        }
        BrPropId[] IdArray = new BrPropId[3] { BrPropId.BombHV2, BrPropId.BombArea2, BrPropId.BombColors };

        List<int> items;
        List<int> go;
        // The config's second list must hold at least three values whenever one of those three
        // bomb ids is asked for.
        SaGameConfig.GetItemsOfStartOpenOrder(out items, out go);
        int initCount = 0;
        if (propId == IdArray[0])
        {
            initCount = go[0];
        }
        else if (propId == IdArray[1])
        {
            initCount = go[1];
        }
        else if (propId == IdArray[2])
        {
            initCount = go[2];
        }
        string currentStr = string.Format("KeyReWardProp{0}", (int)propId);
        int currentProCount = PlayerPrefs.GetInt(currentStr + "Count", initCount);
        return currentProCount;
    }

    /// <summary>
    /// Negative counts are ignored; Life and Coins are delegated with their own save flags, and
    /// everything else is written and saved.
    /// </summary>
    public void SetCountByPropId(BrPropId propId, int count)
    {
        if (count < 0)
        {
            return;
        }
        if (propId == BrPropId.Life)
        {
            UIUserDatasMgr.SetHeart(count, false);
            return;
        }
        if (propId == BrPropId.Coins)
        {
            UIUserDatasMgr.SetCoin(count, false, true);
            return;
        }
        string str = string.Format("KeyReWardProp{0}", (int)propId);
        PlayerPrefs.SetInt(str + "Count", count);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Returns the later of the normal and activity end strings, e.g. "100" and "250" give "250".
    /// If only the activity string parses, that string is returned; otherwise the normal string is
    /// returned, which may be empty.
    /// </summary>
    public string GetEndTimeByPropId(BrPropId propId)
    {
        string tmpStr = null;
        string str = string.Format("KeyReWardProp{0}", (int)propId);
        string endTime = PlayerPrefs.GetString(str + "EndTime");

        string strA = string.Format("KeyReWardPropActivity{0}",  (int)propId);
        string endTimeA = PlayerPrefs.GetString(strA + "EndTime");

        double dEndTime;
        bool bGetEndtime = true;
        bool bGetEndtimeA = true;
        if (!double.TryParse(endTime, out dEndTime))
        {
            bGetEndtime = false;
        }
        double dEndTimeA;
        if (!double.TryParse(endTimeA, out dEndTimeA))
        {
            bGetEndtimeA = false;
        }
        if (bGetEndtime && bGetEndtimeA)
        {
            if (dEndTime >= dEndTimeA)
            {
                tmpStr = endTime;
            }
            else
            {
                tmpStr = endTimeA;
            }
        }
        else if (!bGetEndtime && bGetEndtimeA)
        {
            tmpStr = endTimeA;
        }
        else if (!(bGetEndtimeA))
        {
            tmpStr = endTime;
        }
        return tmpStr;
    }

    /// <summary>
    /// Returns the raw string of one key family. A call with only an id binds to the public
    /// overload, because C# prefers the candidate that needs no default argument.
    /// </summary>
    private string GetEndTimeByPropId(BrPropId propId,bool bActivity = false)
    {
        string tmpStr = null;
        if (bActivity)
        {
            tmpStr = string.Format("KeyReWardPropActivity{0}", (int)propId);
        }else{
            tmpStr = string.Format("KeyReWardProp{0}", (int)propId);
        }
        // PlayerPrefs.GetString returns an empty string for a missing key, which is why callers
        // test for string.Empty.
        string endTime = PlayerPrefs.GetString(tmpStr + "EndTime");
        return endTime;
    }
    
    /// <summary>
    /// propNum counts minutes, since seconds are propNum * 60. For a listed pair with a parsable
    /// end, the larger of the stored end and now plus propNum minutes wins. Example: 10 minutes
    /// left and propNum 30 gives now + 30, not now + 40.
    /// </summary>
    private void SetEndTimeByPropId(BrProp rewardProp, bool bActivity)
    {
        DateTime tmpEnTime = SaLocalTime.Current.GetNowTime.ConvertFromLocalTimestamp();
        if (bAddProp(rewardProp.propId, bActivity))
        {
            string propEndTimeStr = GetEndTimeByPropId(rewardProp.propId,bActivity);
            double propEndTime;
            if (!double.TryParse(propEndTimeStr, out propEndTime))
            {
                tmpEnTime = tmpEnTime.AddSeconds(rewardProp.propNum * 60);

            }
            else
            {
                DateTime oldTm = propEndTime.ConvertFromLocalTimestamp();
                DateTime newTm = tmpEnTime.AddSeconds(rewardProp.propNum * 60);
                if (DateTime.Compare(newTm, oldTm) > 0)
                {
                    tmpEnTime = newTm;
                }
                else
                {
                    tmpEnTime = oldTm;
                }
            }
        }
        else
        {
            tmpEnTime = tmpEnTime.AddSeconds(rewardProp.propNum * 60);
        }
        double endTime = tmpEnTime.ConvertToLocalTimestamp();
        string tmpStr = null;
        if (bActivity)
        {
            tmpStr = string.Format("KeyReWardPropActivity{0}", (int)rewardProp.propId);
        }else{
            tmpStr = string.Format("KeyReWardProp{0}", (int)rewardProp.propId);
        }
        PlayerPrefs.SetString(tmpStr + "EndTime", endTime.ToString());
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// True if any entry has the id, with either activity flag.
    /// </summary>
    public bool bHaveProp(BrPropId propId)
    {
      
        for (int i = 0; i < localProps.Count; i++)
        {
            if (propId == localProps[i].propId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the exact id and activity pair is already listed.
    /// </summary>
    private bool bAddProp(BrPropId propId, bool bAcitiviy)
    {
        for (int i = 0; i < localProps.Count; i++)
        {
            if (propId == localProps[i].propId)
            {
                if (bAcitiviy == localProps[i].bActivity)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns seconds left until the later of the two end times, or 0 when neither key parses or
    /// the time has passed. Example: 1 h 30 min 5 s left gives 5405.
    /// </summary>
    public double getInfinityToolLastTime(BrPropId toolId) {
        string endTimeStr = GetEndTimeByPropId(toolId, false);
        string endTimeStrA = GetEndTimeByPropId(toolId, true);
        if (endTimeStr == string.Empty && endTimeStrA == string.Empty)
        {
            return 0;
        }
        double endTime;
        double endTimeA;
        DateTime tmEnTime = SaLocalTime.Current.GetNowTime.ConvertFromLocalTimestamp();
        DateTime tmEnTimeA = SaLocalTime.Current.GetNowTime.ConvertFromLocalTimestamp();
        bool bHaveT = true;
        bool bHaveA = true;
        if (!double.TryParse(endTimeStr, out endTime))
        {
            bHaveT = false;
        }
        if (!double.TryParse(endTimeStrA, out endTimeA))
        {
            bHaveA = false;
        }

        if (!bHaveT && !bHaveA)
        {
            return 0;
        }
        if(bHaveT){
            tmEnTime = endTime.ConvertFromLocalTimestamp();
        }
        if(bHaveA){
            tmEnTimeA = endTimeA.ConvertFromLocalTimestamp();
        }
        // A failed activity parse leaves endTimeA at 0, so the > 0 test keeps the normal time; a
        // failed normal parse leaves tmEnTime at now, so a later activity time wins.
        if (DateTime.Compare(tmEnTime, tmEnTimeA) < 0&&endTimeA>0)
        {
            endTime = endTimeA;
            tmEnTime = tmEnTimeA;
        }
        double nowTime = SaLocalTime.Current.GetNowTime;
        DateTime useTime = nowTime.ConvertFromLocalTimestamp();
        if (endTime > nowTime)
        {
            TimeSpan span = tmEnTime - useTime;
            double duration = span.Hours*60*60 + span.Minutes*60 + span.Seconds;
            return duration;
        }
        return 0;
    }

    /// <summary>
    /// Sets the activity end time to midnight at the start of today, which is already past, so the
    /// next UpdateTimes tick drops the activity entry.
    /// </summary>
    public void terminateActivityInfinityTool(BrPropId toolId) {
        DateTime tmpEnTime = SaLocalTime.Current.GetNowTime.ConvertFromLocalTimestamp();
        DateTime newTm = new DateTime(tmpEnTime.Year, tmpEnTime.Month, tmpEnTime.Day,0,0,0);
        double endTime = newTm.ConvertToLocalTimestamp();
        string tmpStr = null;
        tmpStr = string.Format("KeyReWardPropActivity{0}", (int)toolId);

        PlayerPrefs.SetString(tmpStr + "EndTime", endTime.ToString());
        SaAppMgr.SavePrefs();
    }

	/// <summary>
	/// Raised by SaveLocalRewardProp when a new id and flag pair is listed.
	/// </summary>
	public event OnRewardPropAdd		evenRewardPropAdd;
	public event OnRewardProp			eventRewardProp;
	/// <summary>
	/// Raised when a timed entry leaves the list, either on expiry in UpdateTimes or through
	/// DeleteOneRewardProp.
	/// </summary>
	public event OnRewardPropDeleted	eventRewardPropDeleted;
}
