using System;
using DG;
using LitJson;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void OnRewardData(SaReward[] datas);
#endif

/// <summary>
/// Keeps the reward list in memory and mirrors it to PlayerPrefs, so the list survives restarts
/// until the server sends a different one.
/// </summary>
public class SaRewardMgr
{
	public delegate void OnRewardResult(int rewardId, bool success);

	//-- Events
	public event OnRewardData eventRewardData;
	public event OnRewardResult eventRewardResult;

	public static SaRewardMgr Instance {
		get {
			// Returns null while the application is quitting, so callers in shutdown paths must
			// allow for a null instance.
			if(instance == null && !CRUnityMessenger.applicationIsQuitting) {
				instance = new SaRewardMgr();
				instance.ReadFromCache();
			}
			return instance;
		}
	}

	public SaReward[] Rewards {
		get { return rewards; }
	}

	//-- methods
	public void Query()
	{
		// Removing the handler before adding it keeps exactly one subscription, however many times
		// Query is called.
		SaIServer.Current.eventRewardData -= OnRewardData;
		SaIServer.Current.eventRewardData += OnRewardData;
		SaIServer.Current.QueryRewards();
	}

	public void GetReward(int rewardId)
	{
		SaIServer.Current.eventGetRewards -=OnGetRewardResult;
		SaIServer.Current.eventGetRewards +=OnGetRewardResult;
		SaIServer.Current.GetRewards(rewardId);
	}

	//-- server response
	protected void OnRewardData(JsonData result, string error, JsonData postData) {
		// An error or an unchanged list skips the cache write and the event, so listeners hear
		// only about real changes.
		if(null == error && IsDataChanged(result))
		{
			if(result != null && result.IsArray && result.Count > 0)
			{
				rewards = new SaReward[result.Count];
				for(int i=0; i<result.Count; ++i)
					rewards[i].SetJsonData(result[i]);
			}
			else
			{
				// An empty or non-array result clears the list, and the cache is then saved as an
				// empty string.
				rewards = null;
			}
			SaveToCache();
			if(eventRewardData != null)
			{
				eventRewardData(rewards);
			}
		}
	}

	protected void OnGetRewardResult(JsonData result, string error, JsonData postData)
	{
		// The id comes from the posted request, not from the reply, so a failed call still reports
		// which reward it was for.
		int rewardId = JsonHelper.GetInt(postData, "id");
		if(null == error && rewards != null)
		{
			for(int i=0; i<rewards.Length; ++i)
			{
				if(rewards[i].rewardId == rewardId)
				{
					rewards = Utils.ArrayRemove(rewards, i);
					SaveToCache();
					break;
				}
			}
		}
		// Listeners are told on success and on failure, even when the id is not in the local list.
		if(eventRewardResult != null)
			eventRewardResult(rewardId, null == error);
	}
	
	//-- data
	protected bool IsDataChanged(JsonData result) {
		if(result != null && result.IsArray)
		{
			// A null list counts as zero, so a null list against an empty array reads as
			// unchanged.
			int count = null == rewards ? 0 : rewards.Length;
			if(count != result.Count)
				return true;
			if(count == 0 && 0 == result.Count)
				return false;
			for(int i=0; i<result.Count; ++i)
			{
				JsonData jdata = result[i];
				// Entries that are not arrays of at least two items are skipped, so they never
				// count as a change.
				if(jdata != null && jdata.IsArray && jdata.Count >= 2 && !rewards[i].Equals(jdata)) 
					return true;
			}
			return false;
		}
		else
			return null != rewards && rewards.Length > 0;
	}
	
	protected void ReadFromCache() {
		string json = UnityEngine.PlayerPrefs.GetString(kDatas);
		// Anything of two characters or fewer, such as "[]" or the empty string SaveToCache
		// writes, is treated as no cache.
		if(json != null && json.Length > 2) {
			JsonData jCache = JsonMapper.ToObject(json);
			if(jCache != null && jCache.IsArray) {
				System.Collections.Generic.List<SaReward> list = new System.Collections.Generic.List<SaReward>();
				for(int i=0; i<jCache.Count; ++i) {
					SaReward data = new SaReward();
					data.SetJsonData(jCache[i]);
					// Invalid entries are dropped on load, and a cache that leaves no valid
					// entries keeps the list null.
					if(data.IsValid())
						list.Add(data);
				}
				if(list.Count > 0){
					rewards = list.ToArray();
				}
			}
		}
	}
	
	protected void SaveToCache() {
		if(rewards != null && rewards.Length > 0){
			JsonData jdata = new JsonData();
			for(int i=0; i<rewards.Length; ++i){
				if(rewards[i].IsValid())
					jdata.Add(rewards[i].ToJson());
			}
			UnityEngine.PlayerPrefs.SetString(kDatas, jdata.ToJson());
		}else
			UnityEngine.PlayerPrefs.SetString(kDatas, string.Empty);
		SaAppMgr.SavePrefs();
	}

	private const string kDatas="kSaRewards"; //reward list
	private static SaRewardMgr instance = null;

	private SaReward[] rewards = null;
}
