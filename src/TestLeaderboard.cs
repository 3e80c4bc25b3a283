/*
 * Test hooks that start leaderboard and activity calls on SaFBData and SaActivityMgr and write the
 * results to FBLog. Most requests subscribe a one-shot handler that removes itself when the reply
 * comes in. Chapter answers served from the cache skip the subscription. The chapter handler also
 * swaps the player's entry into a chosen slot and opens a crown ranking dialog, using the
 * inspector scroll indices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestLeaderboard : MonoBehaviour {
	public int scrollFromIndex = 0;
	public int scrollToIndex = 0;
	public uint totalCollects = 0;
	public int starOpenLevel = 10;
	public string collectActivityId = "203";
	public int collectActivityDuration = 1;

	private const int levelSection=20;

	public void OnTestData(int startLevel)
	{
		// A section covers 20 levels inclusive: start 21 gives end 40.
		int endLevel = startLevel + levelSection - 1;
		FBLog.Log(string.Format("OnTestData:level from {0} to {1}", startLevel, endLevel));
		SaFBData.Current.TestRandLevelData(startLevel, endLevel);
	}

	public void OnChapter(int chapterId)
	{
		FBLog.Log("OnChapter:chapterId"+chapterId);
		SaRank[] ranks = SaFBData.Current.GetChapterLeaderboardCache (chapterId);
		// A non-empty cache answers at once; otherwise the handler waits for the server reply.
		if (null != ranks && ranks.Length > 0) {
			OnChapterLeaderBoard (ranks, chapterId);
		} else {
			SaFBData.Current.eventChapterLeaderBoard += OnChapterLeaderBoard;
			SaFBData.Current.ChapterLeaderBoard (chapterId);
		}
	}

	private void OnChapterLeaderBoard(SaRank[] ranks, int chapterId)
	{
		// Removing the handler is harmless on the cache path, where it was never added.
		SaFBData.Current.eventChapterLeaderBoard -= OnChapterLeaderBoard;
		int index = -1;
		if (null != ranks && ranks.Length > 0) {
			for(int i=0; i<ranks.Length; ++i){
				// Only the first entry with the player's id is kept as index.
				if(index == -1 && SaFBData.Current.Account.UserId.Equals(ranks[i].uid)) {
					index = i;
				}
				// The braces are passed as arguments because a bare brace in the format string
				// would be read as a placeholder.
				FBLog.Log(string.Format("{0}{1}, {2}, {3}, {4}{5}", "{", ranks[i].rank, ranks[i].score, ranks[i].name, ranks[i].uid, "}"));
			}
		}else {
			FBLog.Log("OnChapterLeaderBoard:empty!");
		}

		if (index != -1) {
			// A zero or out-of-range start index falls back to the last entry: with 50 ranks, 0
			// becomes 49.
			if (scrollFromIndex == 0 || scrollFromIndex > ranks.Length-1) {
				scrollFromIndex = ranks.Length-1;
			}
			// An out-of-range target falls back to the top slot, index 0.
			if (scrollToIndex > ranks.Length - 1) {
				scrollToIndex = 0;
			}
			Debug.Log (string.Format ("{0} ==> {1}", scrollFromIndex, scrollToIndex));
			SaRank rank = ranks [index];
			// Swaps the player into the target slot and renumbers both entries by their new
			// positions. For example, a player at index 7 moved to index 0 gets rank 1, and the
			// displaced entry gets rank 8.
			ranks [index] = ranks [scrollToIndex];
			ranks [scrollToIndex] = rank;
			ranks [scrollToIndex].rank = scrollToIndex + 1;
			ranks [index].rank = index + 1;

			// The dialog takes a one-based start position, hence scrollFromIndex+1.
			SaUIMgr.Current.ShwoCrownRanking (ranks, scrollFromIndex+1, OnDialogDismiss);
		}else {
			Debug.LogError("no user data!");
		}
	}

	private void OnDialogDismiss(DG.UIDialog dialog, string button) {
		Debug.Log ("OnDialogDismiss with button:" + button);
	}

	public void OnStarEnter() {
		// Star enter, new star enter and collect enter share OnEnterActivity, which detaches
		// itself on the first reply.
		SaActivityMgr.Instance.eventEnterActivity += OnEnterActivity;
		SaActivityMgr.Instance.EnterStarActivity (starOpenLevel);
	}

	public void OnNewStarEnter() {
		SaActivityMgr.Instance.eventEnterActivity += OnEnterActivity;
		SaActivityMgr.Instance.EnterStarActivity2 (starOpenLevel);
	}

	private void OnEnterActivity(bool succeed, string activityId, SaActivityInfo info) {
		SaActivityMgr.Instance.eventEnterActivity -= OnEnterActivity;
		FBLog.Log("enter:"+activityId+";succeed="+succeed);
	}

	public void OnStarLeaderboard() {
		SaActivityMgr.Instance.eventStarLeaderBoard += OnActivityLeaderBoard;
		SaActivityMgr.Instance.StarLeaderboard (starOpenLevel);
	}

	public void OnNewStarLeaderboard() {
		SaActivityMgr.Instance.eventStarLeaderBoard += OnActivityLeaderBoard;
		SaActivityMgr.Instance.StarLeaderboard2 (starOpenLevel);
	}
	
	private void OnActivityLeaderBoard(SaRank[] ranks, string activityId) {
		SaActivityMgr.Instance.eventStarLeaderBoard -= OnActivityLeaderBoard;
		PrintRanks (ranks);
	}

	//collect test
	public void OnElementEnter() {
		SaActivityMgr.Instance.eventEnterActivity += OnEnterActivity;
		SaActivityMgr.Instance.EnterCollectsActivity (collectActivityId, collectActivityDuration);
	}

	public void OnElementUpload() {
		SaActivityMgr.Instance.eventUploadActivityData += OnUploadActivityData;
		// The unsigned inspector total is cast to int for the upload.
		SaActivityMgr.Instance.UploadCollects (collectActivityId, (int)totalCollects);
	}
	private void OnUploadActivityData(bool succeed, string activityId) {
		SaActivityMgr.Instance.eventUploadActivityData -= OnUploadActivityData;
		FBLog.Log("upload:"+activityId+";succeed:"+succeed);
	}

	public void OnElementLeaderboard() {
		// The collect leaderboard answers on the star leaderboard event, so OnActivityLeaderBoard
		// and PrintRanks handle it too.
		SaActivityMgr.Instance.eventStarLeaderBoard += OnActivityLeaderBoard;
		SaActivityMgr.Instance.ElementLeaderboard (collectActivityId);
	}

	private void PrintRanks(SaRank[] ranks) {
		// A null list logs a marker; an empty list logs only the two braces.
		if (null == ranks) {
			FBLog.Log("ranks: null");
			return;
		}
		
		FBLog.Log("{");
		for(int i=0;i<ranks.Length;++i) {
			FBLog.Log(string.Format("\t{0},{1},{2}", ranks[i].uid, ranks[i].score, ranks[i].name));
		}
		FBLog.Log("}");
	}

	public void QueryInfo() {
		SaActivityMgr.Instance.eventActivityInfo += OnActivityInfo;
		SaActivityMgr.Instance.QueryInfo (starOpenLevel);
	}
	
	private void OnActivityInfo(Dictionary<string, SaActivityInfo> info) {
		SaActivityMgr.Instance.eventActivityInfo -= OnActivityInfo;
		// info must be non-null, since it is iterated directly; each entry logs its activity id,
		// rank and end time.
		foreach(KeyValuePair<string, SaActivityInfo> pair in info) {
			FBLog.Log(string.Format("{0}:{1},{2}", pair.Key, pair.Value.rank, pair.Value.endTime));
		}
	}
}
