/*
 * Gates and sends social shares. IsOn decides whether sharing is offered, and IsCheck and SetCheck
 * keep one persisted flag per Id. Each share method formats localized title and content from
 * PushInfo and passes them, with a numbered image URL, to SaFBData.Current. Share2Messenger
 * instead sends to the page id with one of three fixed images chosen at random.
 */
using UnityEngine;
using System;
using DG;

public class SaShare {

  	public enum Id {
    	Others,
		Chapter,
      	Crown,
      	CrossFriend,
      	DailyBonus,
      	LuckySpin,
      	Level,
      	Star,
      	ExtremeBox,
		CollectsCandy,
		CollectsBomb,
		CollectsDonut,
		CollectsDiamond,
	}

	const string kCheck = "SaShare_Check";
	const string pageId = "YOUR_FB_PAGE_ID";

	/// <summary>
	/// {0} is filled with each method's path number, which is an image index and does not follow
	/// the Id values, e.g. PassChapter uses 0 while Id.Chapter is 1.
	/// </summary>
	private static readonly string urls = @"https://assets.example/u2d/petmatch3/fb/{0}.png";
	private static readonly string[] messengerUrls = {
		@"https://assets.example/u2d/petmatch3/fbmessenger/A.jpg",
		@"https://assets.example/u2d/petmatch3/fbmessenger/B.jpg",
		@"https://assets.example/u2d/petmatch3/fbmessenger/C.jpg"
	};

	static public bool IsOn() {

        if (!SaGameConfig.ISFBShareOn())
        {
            return false;
        }

		if (!SaFBData.Current.IsLogin ()) {
			return false;
		}

		// Sharing needs MaxLevel strictly above the open level; an equal level is not enough.
		if (SaFBData.Current.Account.MaxLevel <= SaS3.GetFBShareOpenLevel()) {
			return false;
		}

        double installDate = SaGameConfig.GetInstallDate();
        // Any install date below this threshold, including 0, turns sharing off.
        if(installDate < 1530000666)
        {
            return false;
        }

        DateTime installDateTime = Utils.ConvertFromUnixTimestamp(installDate);
        // Days since install count from 1, e.g. an install 2 days and 5 hours ago gives Days 2 and
        // nDays 3, so an open day of 3 passes; the install day itself is day 1.
        int nDays = (DateTime.Now - installDateTime).Days + 1;
        int nOpenDay = SaS3.GetFBShareOpenDay();
        if (nDays < nOpenDay)
        {
            return false;
        }
		return true;
	}

	static public bool IsCheck(Id shareId) {
		// Flags are stored under the key prefix plus the enum's integer value, e.g. Id.LuckySpin
		// is 5 and uses SaShare_Check5; an unset key reads as unchecked.
		return PlayerPrefs.GetInt (kCheck + (int)shareId, 0) == 1;
	}

	static public void SetCheck(Id shareId, bool check) {
		// Writes and saves only when the value actually changes.
		if (IsCheck (shareId) != check) {
			PlayerPrefs.SetInt (kCheck + (int)shareId, (check ? 1 : 0));
			SaAppMgr.SavePrefs ();
		}
	}

	static public void PassChapter(int chapterId) 
	{
		int path = 0;
		string title = PushInfo.ShareChapterTitle();
		// PushInfo strings are format templates, so their placeholders must match the arguments
		// passed, such as chapterId here.
		string content = string.Format(PushInfo.ShareChapterContent(), chapterId);
		// Every share links the same store page; only the title, content and image differ.
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");

	}

	static public void LeaderboardCrown(int rank, int chapterId) {
		int path = 1;
		string title = string.Format(PushInfo.ShareCrownTitle(), rank);
		string content = string.Format(PushInfo.ShareCrownContent(), rank, chapterId);
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void CrossFriend(string name, int levelId) {
		int path = 2;
		string title = string.Format(PushInfo.ShareCrossTitle(), name, levelId);
		string content = PushInfo.ShareCrossContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void DailyBonus() {
		int path = 3;
		string title = PushInfo.ShareDailyBonusTitle();
		string content = PushInfo.ShareDailyBonusContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void LuckySpin() {
		int path = 4;
		string title = PushInfo.ShareSpinTitle();
		string content = PushInfo.ShareSpinContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void LeaderboardLevel(int rank, int levelId) {
		int path = 5;
		string title = string.Format(PushInfo.ShareLevelTitle(), rank, levelId);
		string content = PushInfo.ShareLevelContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void LeaderboardStar() {
		int path = 6;
		string title = PushInfo.ShareStarTitle();
		string content = PushInfo.ShareStarContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}


	static public void CollectsCandy(int rank) {
		int path = 8;
		string title = PushInfo.ShareCollectCandyTitle();
		string content = string.Format(PushInfo.ShareCollectCandyContent(), rank);
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void CollectsBomb(int rank) {
		int path = 9;
		string title = PushInfo.ShareCollectBombTitle();
		string content = string.Format(PushInfo.ShareCollectBombContent(), rank);
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}

	static public void CollectsDonut() {
		int path = 10;
		string title = PushInfo.ShareDonutTitle();
		string content = PushInfo.ShareDonutContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}
	
	static public void CollectsDiamond() {
		int path = 11;
		string title = PushInfo.ShareDiamondTitle();
		string content = PushInfo.ShareDiamondContent();
		SaFBData.Current.Share (title, content, string.Format (urls, path), "https://play.google.com/store/apps/details?id=com.example.funmatch");
	}


	static public void Share2Messenger(int levelId) {
		string title = string.Format(PushInfo.ShareMessengerTitle(), levelId);
		string content = PushInfo.ShareMessengerContent();
		string btn = PushInfo.ShareMessengerButton ();
		// The int overload of Random.Range excludes its maximum, so i is 0, 1 or 2.
		int i = UnityEngine.Random.Range (0, messengerUrls.Length);
		SaFBData.Current.Share2Messenger (pageId, title, content, messengerUrls [i], btn);
	}
}
