/*
 * Exposes game settings from the remote config source SaS3 as typed static getters, and keeps two
 * local counters in PlayerPrefs: the install timestamp and the number of levels started.
 * OnAppLaunch and OnPlayLevel write these counters. GetPlayTimes feeds most ad-placement checks,
 * which require a remote switch to be on, the play count to reach a remote threshold and, for most
 * placements, the no-ads purchase flag from DDJni to be off. Many getters parse compact delimited
 * strings from SaS3: they drop the first and last character, split on commas, then split each
 * field on colons. The time-server getters parse JSON with LitJson into TimeApi arrays instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static DG.Network;
using LitJson;

public class SaGameConfig {
	/// <summary>
	/// Process-wide cache of the install timestamp, filled lazily by GetInstallDate. Any value
	/// below basePast, including the initial 0, counts as not yet loaded, so the next
	/// GetInstallDate call reads PlayerPrefs again.
	/// </summary>
	private static double sInstallDate = 0;

	//
	// PlayerPrefs
	//

	public const string kPlayTimes = "SaGameConfig_PlayTimes";
	/// <summary>
	/// The install timestamp is stored as text rather than as a PlayerPrefs float. OnAppLaunch
	/// writes it only once, when the key is empty or missing, and GetInstallDate parses it back.
	/// </summary>
	public const string kInstallDate = "SaGameConfig_InstallDate";
	/// <summary>
	/// Lower bound for a usable install timestamp. GetInstallDate only trusts its cache once the
	/// cached value is at or above this number.
	/// </summary>
	public const double basePast = 1530000666;

	//
	// Disrupt Time: 混淆游戏时间。记录玩家安装时间，每玩1局+1。
	//

	public static int GetPlayTimes() {
		// Defaults to 0 before the first OnPlayLevel. The ad checks compare their remote
		// thresholds against this count, so a fresh install passes only placements whose threshold
		// is 0 or less.
		return PlayerPrefs.GetInt(kPlayTimes, 0);
	}

	public static double GetInstallDate() {
		// Once a parsed value reaches basePast, the cache is returned directly for the rest of the
		// process. A stored value below basePast never sticks, so every call re-reads and
		// re-parses PlayerPrefs.
		if(sInstallDate < basePast) {
			string strInstallDate = PlayerPrefs.GetString(kInstallDate);
			if(strInstallDate != null && strInstallDate.Length > 0) {
				// If parsing fails, double.TryParse sets the out value to 0, so the cache falls
				// back to "not loaded" and the method returns 0.
				double.TryParse(strInstallDate, out sInstallDate);
			}
		}
		// Returns 0 when the key has never been written, for example if this is called before
		// OnAppLaunch has run on a fresh install.
		return sInstallDate; 
	}

	/// <summary>
	/// Call this at startup, before anything relies on GetInstallDate. It does not touch
	/// sInstallDate, but the cache check in GetInstallDate still picks up the new value, because
	/// the cache is below basePast until a load succeeds.
	/// </summary>
	public static void OnAppLaunch() {
		string strInstallDate = PlayerPrefs.GetString(kInstallDate);
		if(strInstallDate == null || strInstallDate.Length == 0) {
			// The converted local time is saved with ToString, so the stored text must stay
			// parseable by the double.TryParse call in GetInstallDate.
			double timestamp = DG.Utils.ConvertToUnixTimestamp(System.DateTime.Now);
			PlayerPrefs.SetString(kInstallDate, timestamp.ToString());
		}
	}

	/// <summary>
	/// levelId is not used. Each call adds exactly one to the stored count, so calling it twice for
	/// one level start counts two plays toward every ad threshold.
	/// </summary>
	public static void OnPlayLevel(int levelId) {
		int playTimes = GetPlayTimes();
		PlayerPrefs.SetInt(kPlayTimes, playTimes + 1);
	}

	/// <summary>
	/// Does nothing, so ending a level never changes the play count. Only OnPlayLevel advances it.
	/// </summary>
	public static void OnLevelEnd(int levelId, bool passed) {
	}

	//
	// DM Config Data
	//

	public static bool IsChargingBoostOn() { return SaAppConfig.GetIsChargingBoost(); }
	public static bool IsTapjoyFreeCoin() { return SaS3.IsTapjoyFreeCoin(); }

	/// <summary>
	/// Each placement check from here to IsFullAdGameover follows the same three-step rule. The
	/// remote switch must be on, the count from GetPlayTimes must be at least that placement's
	/// remote threshold, and DDJni must not report a no-ads purchase.
	/// </summary>
	public static bool IsBanner() {
		if (!SaS3.IsBanner()) {
			return false;
		}
		// Worked case: with a threshold of 3 and a play count of 2, this is false. After the third
		// OnPlayLevel, 3 <= 3 makes it true, unless IsIAPNoAD returns true.
		return SaS3.GetNumsBanner() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// Same gate as IsBanner, but it uses the in-game banner switch and its own threshold.
	/// </summary>
	public static bool IsBannerGame() {
		if (!SaS3.IsBannerGame()) {
			return false;
		}
		return SaS3.GetNumsBannerGame() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// The threshold comes from GetNumsNativeLoading and is compared against the same shared play
	/// counter.
	/// </summary>
	public static bool IsNativeLoading() {
		if (!SaS3.IsNativeLoading()) {
			return false;
		}
		return SaS3.GetNumsNativeLoading() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// A paused-state native placement, gated the same way by switch, play count and the no-ads
	/// flag.
	/// </summary>
	public static bool IsNativePaused() {
		if (!SaS3.IsNativePaused()) {
			return false;
		}
		return SaS3.GetNumsNativePaused() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// Uses the GetNumsNativeX threshold, following the same gating pattern.
	/// </summary>
	public static bool IsNativeX() {
		if (!SaS3.IsNativeX()) {
			return false;
		}
		return SaS3.GetNumsNativeX() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// Uses the GetNumsNativeOver threshold, following the same gating pattern.
	/// </summary>
	public static bool IsNativeOver() {
		if (!SaS3.IsNativeOver()) {
			return false;
		}
		return SaS3.GetNumsNativeOver() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// The full-screen launch placement. Its threshold is checked against plays counted so far, so
	/// on a fresh install it can only pass with a threshold of 0.
	/// </summary>
	public static bool IsFullAdLaunch() {
		if (!SaS3.IsFullAdLaunch()) {
			return false;
		}
		return SaS3.GetNumsFullAdLaunch() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// The switch is IsFullAdAppPause, while the threshold is read from GetNumsFullAdPause.
	/// </summary>
	public static bool IsFullAdAppPause() {
		if (!SaS3.IsFullAdAppPause()) {
			return false;
		}
		return SaS3.GetNumsFullAdPause() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// Full-screen placement on a win, gated by its own switch, its own threshold and the no-ads
	/// flag.
	/// </summary>
	public static bool IsFullAdWin() {
		if (!SaS3.IsFullAdWin()) {
			return false;
		}
		return SaS3.GetNumsFullAdWin() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// Full-screen placement on game over, with the same three conditions.
	/// </summary>
	public static bool IsFullAdGameover() {
		if (!SaS3.IsFullAdGameover()) {
			return false;
		}
		return SaS3.GetNumsFullAdGameover() <= GetPlayTimes() && !DDJni.IsIAPNoAD();
	}
	/// <summary>
	/// This gate has only two conditions: the remote switch and the GetNumsFullGift threshold. The
	/// no-ads purchase flag is not consulted, so it can return true for a player who bought no-ads.
	/// </summary>
	public static bool IsFullAdGift() {
		if (!SaS3.IsFullAdGift()) {
			return false;
		}
		return SaS3.GetNumsFullGift() <= GetPlayTimes();
	}
	/// <summary>
	/// No play-count threshold and no no-ads check; this is the remote switch alone.
	/// </summary>
	public static bool IsFullAdBox() { return SaS3.IsFullAdBox(); }

	/// <summary>
	/// Requires the switch and the GetNumsVideoWinCoin play-count threshold. The no-ads flag is not
	/// part of this check.
	/// </summary>
	public static bool IsVideoWinCoin() {
		if (!SaS3.IsVideoWinCoin()) {
			return false;
		}
		return SaS3.GetNumsVideoWinCoin() <= GetPlayTimes();
	}
	/// <summary>
	/// The next three video switches pass the remote value through, with no play-count threshold.
	/// </summary>
	public static bool IsVideoFullEnergy() { return SaS3.IsVideoFullEnergy(); }
	public static bool IsVideoContinueGame() { return SaS3.IsVideoContinueGame(); }
	public static bool IsVideoFreeCoin() { return SaS3.IsVideoFreeCoin(); }


	/// <summary>
	/// The rate getters return SaS3 values unchanged, without scaling or clamping.
	/// </summary>
	public static float GetVideoWinCoinRate() { return SaS3.GetVideoWinCoinRate(); }
	public static float GetVideoFullEnergyRate() { return SaS3.GetVideoFullEnergyRate(); }
	public static float GetVideContinueGameRate() { return SaS3.GetVideContinueGameRate() ; }


	//
	// 多服务器
	//

	// "[[\"worldtimeapi.org\", 1, 8, \"unixtimestamp\"], [\"api.timezonedb.com\", 1, 8, \"timestamp\"]" ...
	private static TimeApi[] ParseTimeServers(string json) {
		// Expects a JSON array of tuples of the form [url, responseType, utcOffsetHours, keyPath],
		// where only the first two elements are required. For example, [u, 1, 8, "timestamp"]
		// yields url u, respone (DataType)1, utcOffset of 8 hours and keyPath "timestamp".
		JsonData servers = LitJson.JsonMapper.ToObject(json);
		if (servers != null && servers.IsArray) {
			// The result always has one slot per top-level element, and each slot is filled in
			// place through apis[i].
			TimeApi[] apis = new TimeApi[servers.Count];
			for (int i = 0; i < servers.Count; ++i) {
				JsonData tuple = servers[i];
				// A tuple that is not an array, or has fewer than two elements, is skipped. Its
				// slot keeps the default TimeApi value, and it stays in the array rather than
				// being removed.
				if(tuple.IsArray && tuple.Count > 1) {
					apis[i].url = JsonHelper.GetString(tuple[0]);
					// The second element is read as an integer and cast directly to DataType.
					apis[i].respone = (DataType)JsonHelper.GetInt(tuple[1]);
					if (tuple.Count > 2) {
						// The third element is a whole number of hours. For example, 8 becomes a
						// TimeSpan of 8:00:00; fractional offsets cannot be expressed this way.
						apis[i].utcOffset = new TimeSpan(JsonHelper.GetInt(tuple[2]), 0, 0);
						if (tuple.Count > 3) {
							// keyPath is set only when a fourth element exists. Shorter tuples
							// leave it at its default.
							apis[i].keyPath = JsonHelper.GetString(tuple[3]);
						}
					}
				}
			}
			return apis;
		}
		// Returned when the parsed JSON is not an array, so callers must handle null as well as
		// default entries.
		return null;
	}

	/// <summary>
	/// The CN and global lists differ only in which SaS3 string they read; both go through the same
	/// parser.
	/// </summary>
	public static TimeApi[] GetTimeServersCN() {
		string json = SaS3.GetTimeServersCN();
		return ParseTimeServers(json);
	}
	public static TimeApi[] GetTimeServersGlobal() {
		string json = SaS3.GetTimeServersGlobal();
		return ParseTimeServers(json);
	}

	//
	//  Force Update
	//

	public static string GetWebURL() { return SaS3.GetWebURL(); }
	public static string GetCurrentVersion() { return SaS3.GetCurrentVersion(); }
	public static string GetForceUpdateMinVersion() { return SaS3.GetForceUpdateMinVersion(); }

	/// <summary>
	/// Any nonzero remote value counts as true here, whereas ISFBShareOn below requires exactly 1.
	/// </summary>
	public static bool GetISAuditedVersion() { return SaS3.GetISAuditedVersion() == 0? false: true; }
	public static int GetISFBOpen() { return SaS3.GetISFBOpen(); }
	/// <summary>
	/// Only the value 1 is true; 2 or -1 give false.
	/// </summary>
	public static bool ISFBShareOn() { return SaS3.ISFBShareOn() == 1; }
	/// <summary>
	/// Parses a string shaped like {k1:1,k2:2} into a map from k1 to 1 and k2 to 2. The first and
	/// last characters are dropped whatever they are. A repeated key keeps its last value, because
	/// the indexer overwrites.
	/// </summary>
	public static Dictionary<string, int> GetABVersionOriginal() {
		string str = SaS3.GetABVersionOriginal();
		// The source string must be at least two characters long, or Substring throws. There is no
		// null or length guard in this method.
		str = str.Substring(1, str.Length - 2);
		string[] kvStrs = str.Split(',');
		Dictionary<string, int> output = new Dictionary<string, int>();
		foreach (string kv in kvStrs) {
			string[] kvArr = kv.Split(':');
			// Every field needs a colon and an integer after it. Otherwise the index or int.Parse
			// throws, and nothing is returned.
			output[kvArr[0]] = int.Parse(kvArr[1]);
		}
		return output;
	}

	/// <summary>
	/// Same key:value layout as GetABVersionOriginal, but values stay strings.
	/// </summary>
	public static Dictionary<string, string> GetABVersionChange() {
		string str = SaS3.GetABVersionChange();
		// A string shorter than 21 characters is treated as "no change" and gives null, so callers
		// must handle null here. The original-version map never returns null.
		if (str.Length < 21) { return null; }
		str = str.Substring(1, str.Length - 2);
		string[] kvStrs = str.Split(',');
		Dictionary<string, string> output = new Dictionary<string, string>();
		foreach (string kv in kvStrs) {
			string[] kvArr = kv.Split(':');
			output[kvArr[0]] = kvArr[1];
		}
		return output;
	}


	public static int GetUpdateBonusThisVersion() { return SaS3.GetUpdateBonusThisVersion(); }
	public static int GetUpdateBonusNextVersion() { return SaS3.GetUpdateBonusNextVersion(); }

	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                  广告 - 通配体验
	////////////////////////////////////////////////////////////////////////////////////////////////

	public static int GetAppRestartWaitingTimes() { return SaS3.GetAppRestartWaitingTimes(); }

	/// <summary>
	/// The two pass-level switches treat any nonzero remote value as on.
	/// </summary>
	public static bool GetPassADNoAdVersionIsOpen() { return SaS3.GetPassADNoAdVersionIsOpen() == 0? false : true; }
	public static bool GetPassADAdVersionIsOpen() { return SaS3.GetPassADAdVersionIsOpen() == 0? false : true; }
	public static int GetPassADWaitingTime() { return SaS3.GetPassADWaitingTime(); }
	public static int GetPassADStartLevel() { return SaS3.GetPassADStartLevel(); }

	//
	// Configable Ad Type
	//

	public static uint GetAlternativeInterstitial() { return (uint)SaS3.GetAlternativeInterstitial(); }
	public static uint GetAlternativeNative() { return (uint)SaS3.GetAlternativeNative(); }
	public static uint GetAlternativeVideo() { return (uint)SaS3.GetAlternativeVideo(); }
	public static uint GetAlternativeVideoOfLevelPassed() { return (uint)SaS3.GetAlternativeVideoOfLevelPassed(); }
	/// <summary>
	/// Unlike the three getters above, this one stays a signed int.
	/// </summary>
	public static int GetAlternativeVideoOfFly() { return SaS3.GetAlternativeVideoOfFly(); }

	public static int GetVideoOfLPStartLevel() { return SaS3.GetVideoOfLPStartLevel(); }
	public static int GetVideoOfLPDailyNums() { return SaS3.GetVideoOfLPDailyNums(); }
	public static int GetVideoOfLPAfterWins() { return SaS3.GetVideoOfLPAfterWins(); }
	public static int GetVideoOfLPLevelsInterval() { return SaS3.GetVideoOfLPLevelsInterval(); }
	public static int GetVideoOfFlyStartLevel() { return SaS3.GetVideoOfFlyStartLevel(); }


	/// <summary>
	/// Passed through unchanged; the meaning of each status value is decided by callers.
	/// </summary>
	public static int GetNativeStatus() { return SaS3.GetNativeStatus(); }

	//
	//  Resume Full
	//

	public static bool GetResumeFullIsOpen() { return SaS3.GetResumeFullIsOpen () == 1; }
	/// <summary>
	/// Returned as the raw remote number; no unit conversion happens here.
	/// </summary>
	public static int GetResumeFullWaitingTimes() { return SaS3.GetResumeFullWaitingTimes(); }

	//
	// CPI推荐
	//

	public static int GetCrossPromotiomFirstWaitingTime() { return SaS3.GetCrossPromotiomFirstWaitingTime(); }
	public static int GetCrossPromotiomSleepTimeAfterClick() { return SaS3.GetCrossPromotiomSleepTimeAfterClick(); }
	public static int GetCrossPromotionAppearRandomValue() { return SaS3.GetCrossPromotionAppearRandomValue(); }
	/// <summary>
	/// Only 1 opens cross promotion; any other value, including 2, keeps it closed.
	/// </summary>
	public static bool GetCrossPromotionIsOpen() { return SaS3.GetCrossPromotionIsOpen() == 1; }

	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                      Versions  1.2
	////////////////////////////////////////////////////////////////////////////////////////////////

	public static bool GetDailyBonusOfDay(int day, out int itemId, out int itemNum, int times = 1) {
		// Only days 1 through 7 are accepted. Outside that range, both outs are 0 and the method
		// returns false without reading config.
		if (day < 1 || day > 7) { itemId = 0; itemNum = 0; return false; }
		// times equal to 1 selects the first table; every other value, including 0 and 3, selects
		// the second table.
		string str = (times == 1) ? SaS3.GetDailyBonus() : SaS3.GetDailyBonus2nd();
		str = str.Substring(1, str.Length - 2);
		string[] dayStrs = str.Split(',');
		// day is 1-based. Example: with [5:100,6:2,...], day 2 picks "6:2", giving itemId 6 and
		// itemNum 2. A table with fewer than day entries throws here.
		string dayStr = dayStrs[day - 1];
		string[] dayStr2 = dayStr.Split(':');
		itemId = int.Parse(dayStr2[0]);
		itemNum = int.Parse(dayStr2[1]);
		return true;
	}

	//// Video To Coin

	public static int GetVideoDailyNums() { return SaS3.GetVideoDailyNums(); }
	public static bool GetVideoToCoinsRange(int times, out int min, out int max) {
		// times must lie between 1 and the current daily video limit. The limit is read from SaS3
		// on every call, so a config change moves the valid range.
		if (times < 1 || times > GetVideoDailyNums()) { min = 0; max = 0; return false; }
		string str = SaS3.GetVideoToCoinsRange();
		str = str.Substring(1, str.Length - 2);
		string[] minMaxs = str.Split(',');
		// The list holds flat min,max pairs per viewing. For times 2 it reads indices 2 and 3, so
		// [10,20,30,50] gives min 30 and max 50.
		min = int.Parse(minMaxs[(times - 1) * 2]);
		max = int.Parse(minMaxs[(times - 1) * 2 + 1]);
		return true;
	}
	public static int GetVideoResetTime() { return SaS3.GetVideoResetTime(); }

	//// Crown RWs

	public static List<int> GetCrownsTargets() {
		// Bracketed comma list of integers, kept in config order. An empty inner list makes
		// int.Parse throw on the single empty field.
		string str = SaS3.GetCrownsTargets();
		str = str.Substring(1, str.Length - 2);
		string[] targetStrs = str.Split(',');
		List<int> targets = new List<int>();
		foreach(string targetStr in targetStrs) {
			targets.Add(int.Parse(targetStr));
		}
		return targets;
	}

	/// <summary>
	/// Each entry is item:num:weight, and the three output lists stay parallel, with index i
	/// describing the same reward. Every entry needs all three fields, or parsing throws.
	/// </summary>
	public static void GetCrownsBonus1st(out List<int> items, out List<int> nums, out List<int> weights) {
		string str = SaS3.GetCrownsBonus1st();
		str = str.Substring(1, str.Length - 2);
		string[] bonusStrs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		List<int> _weights = new List<int>();
		foreach(string bonusStr in bonusStrs) {
			string[] inws = bonusStr.Split(':');
			_items.Add(int.Parse(inws[0]));
			_nums.Add(int.Parse(inws[1]));
			_weights.Add(int.Parse(inws[2]));
		}
		items = _items;
		nums = _nums;
		weights = _weights;
	}

	/// <summary>
	/// Same item:num:weight format and parallel-list rule as GetCrownsBonus1st, read from the
	/// second table.
	/// </summary>
	public static void GetCrownsBonus2nd(out List<int> items, out List<int> nums, out List<int> weights) {
		string str = SaS3.GetCrownsBonus2nd();
		str = str.Substring(1, str.Length - 2);
		string[] bonusStrs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		List<int> _weights = new List<int>();
		foreach(string bonusStr in bonusStrs) {
			string[] inws = bonusStr.Split(':');
			_items.Add(int.Parse(inws[0]));
			_nums.Add(int.Parse(inws[1]));
			_weights.Add(int.Parse(inws[2]));
		}
		items = _items;
		nums = _nums;
		weights = _weights;
	}


	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                      Versions  1.3
	////////////////////////////////////////////////////////////////////////////////////////////////

	//// Box Config

	public static List<int> GetSafeBoxStarToCoins() {
		// A comma list of integers in config order, parsed the same way as the crown targets.
		string str = SaS3.GetSafeBoxStarToCoins();
		str = str.Substring(1, str.Length - 2);
		string[] coinStrs = str.Split(',');
		List<int> coins = new List<int>();
		foreach(string coinStr in coinStrs) {
			coins.Add(int.Parse(coinStr));
		}
		return coins;
	}
	public static int GetSafeBox1stCoins() { return SaS3.GetSafeBox1stCoins(); }
	public static int GetSafeBox2ndCoins() { return SaS3.GetSafeBox2ndCoins(); }
	public static int GetSafeBox1stCountDown() { return SaS3.GetSafeBox1stCountDown(); }
	public static int GetSafeBox2ndCountDown() { return SaS3.GetSafeBox2ndCountDown(); }
	public static int GetSafeBoxOpenableCoins() { return SaS3.GetSafeBoxOpenableCoins(); }
	public static int GetSafeBoxFullCoins() { return SaS3.GetSafeBoxFullCoins(); }


	//// Items Config

	public static Dictionary<int, int> GetItemsPrice() {
		// Maps item id to price from id:price pairs. A repeated id keeps the last price.
		string str = SaS3.GetItemsPrice();
		str = str.Substring(1, str.Length - 2);
		string[] itemPrices = str.Split(',');
		Dictionary<int, int> items = new Dictionary<int, int>();
		foreach (string itemPrice in itemPrices) {
			string[] idp = itemPrice.Split(':');
			items[int.Parse(idp[0])] = int.Parse(idp[1]);
		}
		return items;
	}


	/// <summary>
	/// Splits openLevel:gift pairs into two parallel lists, keeping config order.
	/// </summary>
	public static void GetItemsOfStartOpenOrder(out List<int> openLevel, out List<int> gifts) {
		string str = SaS3.GetItemsOfStartOpenOrder();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _openLevel = new List<int>();
		List<int> _gifts = new List<int>();
		foreach(string strl in strs) {
			string[] openLevelAndGifts = strl.Split(':');
			_openLevel.Add(int.Parse(openLevelAndGifts[0]));
			_gifts.Add(int.Parse(openLevelAndGifts[1]));
		}
		openLevel = _openLevel;
		gifts = _gifts;
	}


	//// Level Leaderboard

	public static int GetStarsLeaderboardOpenLevel() { return SaS3.GetStarsLeaderboardOpenLevel(); }
	public static int GetStarsLeaderboardDuration() { return SaS3.GetStarsLeaderboardDuration(); }

	/// <summary>
	/// Valid ranks are 1 through 10. Both outs are set to null first, so every false return leaves
	/// them null.
	/// </summary>
	public static bool GetStarsLeaderBonus(int rank,
		out List<int> items, out List<int> nums) {
		items = null; nums = null;
		if (rank < 1 || rank > 10) { return false; }
		string str = null;
		// Exactly one of these branches matches a rank already known to be in range. The string
		// then goes through the shared item:num parsing below.
		if (rank == 1) { str = SaS3.GetStarsLeaderBonus01(); }
		if (rank == 2) { str = SaS3.GetStarsLeaderBonus02(); }
		if (rank == 3) { str = SaS3.GetStarsLeaderBonus03(); }
		if (rank == 4) { str = SaS3.GetStarsLeaderBonus04(); }
		if (rank == 5) { str = SaS3.GetStarsLeaderBonus05(); }
		if (rank == 6) { str = SaS3.GetStarsLeaderBonus06(); }
		if (rank == 7) { str = SaS3.GetStarsLeaderBonus07(); }
		if (rank == 8) { str = SaS3.GetStarsLeaderBonus08(); }
		if (rank == 9) { str = SaS3.GetStarsLeaderBonus09(); }
		if (rank == 10) { str = SaS3.GetStarsLeaderBonus10(); }

		// A missing or too-short string gives false instead of letting Substring throw.
		if (str == null || str.Length < 2) { return false; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
		return true;
	}

	/// <summary>
	/// Same as GetStarsLeaderBonus, but with twenty rank slots and their own config strings.
	/// </summary>
	public static bool GetRepeatStarsLeaderBonus(int rank,
		out List<int> items, out List<int> nums) {
		items = null; nums = null;
		if (rank < 1 || rank > 20) { return false; }
		string str = null;
		if (rank == 1) { str = SaS3.GetRepeatStarsLeaderBonus01(); }
		if (rank == 2) { str = SaS3.GetRepeatStarsLeaderBonus02(); }
		if (rank == 3) { str = SaS3.GetRepeatStarsLeaderBonus03(); }
		if (rank == 4) { str = SaS3.GetRepeatStarsLeaderBonus04(); }
		if (rank == 5) { str = SaS3.GetRepeatStarsLeaderBonus05(); }
		if (rank == 6) { str = SaS3.GetRepeatStarsLeaderBonus06(); }
		if (rank == 7) { str = SaS3.GetRepeatStarsLeaderBonus07(); }
		if (rank == 8) { str = SaS3.GetRepeatStarsLeaderBonus08(); }
		if (rank == 9) { str = SaS3.GetRepeatStarsLeaderBonus09(); }
		if (rank == 10) { str = SaS3.GetRepeatStarsLeaderBonus10(); }
		if (rank == 11) { str = SaS3.GetRepeatStarsLeaderBonus11(); }
		if (rank == 12) { str = SaS3.GetRepeatStarsLeaderBonus12(); }
		if (rank == 13) { str = SaS3.GetRepeatStarsLeaderBonus13(); }
		if (rank == 14) { str = SaS3.GetRepeatStarsLeaderBonus14(); }
		if (rank == 15) { str = SaS3.GetRepeatStarsLeaderBonus15(); }
		if (rank == 16) { str = SaS3.GetRepeatStarsLeaderBonus16(); }
		if (rank == 17) { str = SaS3.GetRepeatStarsLeaderBonus17(); }
		if (rank == 18) { str = SaS3.GetRepeatStarsLeaderBonus18(); }
		if (rank == 19) { str = SaS3.GetRepeatStarsLeaderBonus19(); }
		if (rank == 20) { str = SaS3.GetRepeatStarsLeaderBonus20(); }

		if (str == null || str.Length < 2) { return false; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
		return true;
	}

	//// FaceBook

	public static int GetFBInviteCoins() { return SaS3.GetFBInviteCoins(); }
	public static int GetFbInviteBonusTimes() { return SaS3.GetFbInviteBonusTimes(); }

	public static int GetDailyTaskOpenLevel() { return SaS3.GetDailyTaskOpenLevel(); }
	public static int GetVipCardOpenLevel() { return SaS3.GetVipCardOpenLevel(); }
	public static int GetFreeIconOpenLevel() { return SaS3.GetFreeIconOpenLevel(); }

	//// Bombs Leader Bonus

	public static bool GetBombsLeaderBonus(int rank,
		out List<int> items, out List<int> nums) {
		// Rank must be 1 through 20. The outs stay null on any false return.
		items = null; nums = null;
		if (rank < 1 || rank > 20) { return false; }
		string str = null;
		if (rank == 1) { str = SaS3.GetBombsLeaderBonus01(); }
		if (rank == 2) { str = SaS3.GetBombsLeaderBonus02(); }
		if (rank == 3) { str = SaS3.GetBombsLeaderBonus03(); }
		if (rank == 4) { str = SaS3.GetBombsLeaderBonus04(); }
		if (rank == 5) { str = SaS3.GetBombsLeaderBonus05(); }
		if (rank == 6) { str = SaS3.GetBombsLeaderBonus06(); }
		if (rank == 7) { str = SaS3.GetBombsLeaderBonus07(); }
		if (rank == 8) { str = SaS3.GetBombsLeaderBonus08(); }
		if (rank == 9) { str = SaS3.GetBombsLeaderBonus09(); }
		if (rank == 10) { str = SaS3.GetBombsLeaderBonus10(); }
		if (rank == 11) { str = SaS3.GetBombsLeaderBonus11(); }
		if (rank == 12) { str = SaS3.GetBombsLeaderBonus12(); }
		if (rank == 13) { str = SaS3.GetBombsLeaderBonus13(); }
		if (rank == 14) { str = SaS3.GetBombsLeaderBonus14(); }
		if (rank == 15) { str = SaS3.GetBombsLeaderBonus15(); }
		if (rank == 16) { str = SaS3.GetBombsLeaderBonus16(); }
		if (rank == 17) { str = SaS3.GetBombsLeaderBonus17(); }
		if (rank == 18) { str = SaS3.GetBombsLeaderBonus18(); }
		if (rank == 19) { str = SaS3.GetBombsLeaderBonus19(); }
		if (rank == 20) { str = SaS3.GetBombsLeaderBonus20(); }

		// Entries are item:num pairs, parsed into parallel lists the same way as the stars
		// leaderboard bonuses.
		if (str == null || str.Length < 2) { return false; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
		return true;
	}

	//// Element Leader Bonus
	public static bool GetElementsLeaderBonus(int rank,
		out List<int> items, out List<int> nums) {
		// Same contract as GetBombsLeaderBonus, but reading the element leaderboard strings.
		items = null; nums = null;
		if (rank < 1 || rank > 20) { return false; }
		string str = null;
		if (rank == 1) { str = SaS3.GetElementsLeaderBonus01(); }
		if (rank == 2) { str = SaS3.GetElementsLeaderBonus02(); }
		if (rank == 3) { str = SaS3.GetElementsLeaderBonus03(); }
		if (rank == 4) { str = SaS3.GetElementsLeaderBonus04(); }
		if (rank == 5) { str = SaS3.GetElementsLeaderBonus05(); }
		if (rank == 6) { str = SaS3.GetElementsLeaderBonus06(); }
		if (rank == 7) { str = SaS3.GetElementsLeaderBonus07(); }
		if (rank == 8) { str = SaS3.GetElementsLeaderBonus08(); }
		if (rank == 9) { str = SaS3.GetElementsLeaderBonus09(); }
		if (rank == 10) { str = SaS3.GetElementsLeaderBonus10(); }
		if (rank == 11) { str = SaS3.GetElementsLeaderBonus11(); }
		if (rank == 12) { str = SaS3.GetElementsLeaderBonus12(); }
		if (rank == 13) { str = SaS3.GetElementsLeaderBonus13(); }
		if (rank == 14) { str = SaS3.GetElementsLeaderBonus14(); }
		if (rank == 15) { str = SaS3.GetElementsLeaderBonus15(); }
		if (rank == 16) { str = SaS3.GetElementsLeaderBonus16(); }
		if (rank == 17) { str = SaS3.GetElementsLeaderBonus17(); }
		if (rank == 18) { str = SaS3.GetElementsLeaderBonus18(); }
		if (rank == 19) { str = SaS3.GetElementsLeaderBonus19(); }
		if (rank == 20) { str = SaS3.GetElementsLeaderBonus20(); }

		if (str == null || str.Length < 2) { return false; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
		return true;
	}

	//// Donuts

	public static List<int> GetDonutsOpenNums() {
		// Comma list of integers in config order. There is no length guard, so a string shorter
		// than two characters throws.
		string str = SaS3.GetDonutsOpenNums();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> openNums = new List<int>();
		foreach(string strl in strs) {
			openNums.Add(int.Parse(strl));
		}
		return openNums;
	}

	/// <summary>
	/// Only indices 1 through 4 are valid; anything else, or a missing string, gives null.
	/// </summary>
	public static List<List<List<int>>> GetDonutsBonus(int bonusIndex) {
		if (bonusIndex < 1 || bonusIndex > 4) { return null; }
		string str = null;
		if (bonusIndex == 1) { str = SaS3.GetDonutsBonus01(); }
		if (bonusIndex == 2) { str = SaS3.GetDonutsBonus02(); }
		if (bonusIndex == 3) { str = SaS3.GetDonutsBonus03(); }
		if (bonusIndex == 4) { str = SaS3.GetDonutsBonus04(); }
		if (str == null || str.Length < 2) { return null; }
		List<List<List<int>>> bonus = new List<List<List<int>>>();
		str = str.Substring(1, str.Length - 2);
		// After the outer characters are dropped, groups are separated by "][". Example:
		// [1:2:3,4:5:6][7:8:9] becomes two groups. The first holds [1,2,3] and [4,5,6], and the
		// second holds [7,8,9].
		string[] strs1 = str.Split(new string[]{"]["}, StringSplitOptions.None);
		foreach(string strl1 in strs1) {
			List<List<int>> rBonus = new List<List<int>>();
			string[] strs2 = strl1.Split(',');
			foreach(string strl2 in strs2) {
				List<int> inws = new List<int>();
				string[] strs3 = strl2.Split(':');
				// Each inner list always has exactly three ints in config order. An entry with
				// fewer than three colon fields throws.
				inws.Add(int.Parse(strs3[0]));
				inws.Add(int.Parse(strs3[1]));
				inws.Add(int.Parse(strs3[2]));
				rBonus.Add(inws);
			}
			bonus.Add(rBonus);
		}
		return bonus;
	}

	/// <summary>
	/// Only the twelve car, plane and motobike pack ids select a string. Any other id leaves str
	/// null and returns null.
	/// </summary>
	public static List<BrProp> GetWinningStreakItemPackageContents(BrPropId packId) {
		string str = null;
		if (packId == BrPropId.WinningCarPack1) { str = SaS3.GetWinningCarPack1(); }
		if (packId == BrPropId.WinningCarPack2) { str = SaS3.GetWinningCarPack2(); }
		if (packId == BrPropId.WinningCarPack3) { str = SaS3.GetWinningCarPack3(); }
		if (packId == BrPropId.WinningCarPack4) { str = SaS3.GetWinningCarPack4(); }
		if (packId == BrPropId.WinningPlanePack1) { str = SaS3.GetWinningPlanePack1(); }
		if (packId == BrPropId.WinningPlanePack2) { str = SaS3.GetWinningPlanePack2(); }
		if (packId == BrPropId.WinningPlanePack3) { str = SaS3.GetWinningPlanePack3(); }
		if (packId == BrPropId.WinningPlanePack4) { str = SaS3.GetWinningPlanePack4(); }
		if (packId == BrPropId.WinningMotobikePack1) { str = SaS3.GetWinningMotobikePack1(); }
		if (packId == BrPropId.WinningMotobikePack2) { str = SaS3.GetWinningMotobikePack2(); }
		if (packId == BrPropId.WinningMotobikePack3) { str = SaS3.GetWinningMotobikePack3(); }
		if (packId == BrPropId.WinningMotobikePack4) { str = SaS3.GetWinningMotobikePack4(); }

		if (str == null || str.Length < 2) { return null; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<BrProp> props = new List<BrProp>();
		foreach(string packIdStr in strs) {
			// Each comma entry is a prop id, and every prop gets a count of 1, so a repeated id
			// produces separate entries.
			props.Add(new BrProp((BrPropId)(int.Parse(packIdStr)),1));
		}
		return props;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                      Versions  1.4
	////////////////////////////////////////////////////////////////////////////////////////////////

	public static int GetDailyTaskBPlanInterval() { return SaS3.GetDailyTaskBPlanInterval(); }
	public static int GetFreeIconNotificationLevel() { return SaS3.GetFreeIconNotificationLevel(); }

	public static int GetLivesOfVideoInterval() { return SaS3.GetLivesOfVideoInterval(); }
	public static int GetLivesOfVideoMaxNum() { return SaS3.GetLivesOfVideoMaxNum(); }
	public static int GetLivesOfVideoLives() { return SaS3.GetLivesOfVideoLives(); }

	public static int GetLivesOfMessengerInterval() { return SaS3.GetLivesOfMessengerInterval(); }
	public static int GetLivesOfMessengerMaxNum() { return SaS3.GetLivesOfMessengerMaxNum(); }
	public static int GetLivesOfMessengerLives() { return SaS3.GetLivesOfMessengerLives(); }

	public static float GetLifeShowDelay() { return SaS3.GetLifeShowDelay(); }
	public static float GetTimesShowDelay() { return SaS3.GetTimesShowDelay(); }

	public static int GetBuyDailyTaskNeededCoins() { return SaS3.GetBuyDailyTaskNeededCoins(); }
	public static int GetBuyDailyTaskCoinDuration() { return SaS3.GetBuyDailyTaskCoinDuration(); }
	public static int GetBuyDailyTaskVideoDuration() { return SaS3.GetBuyDailyTaskVideoDuration(); }

	public static int GetCoinsTaskWaitingTime() { return SaS3.GetCoinsTaskWaitingTime(); }
	public static int GetCoinsTaskSkipNeedVideos() { return SaS3.GetCoinsTaskSkipNeedVideos(); }
	public static int GetCoinsTaskSkipNeededCoins() { return SaS3.GetCoinsTaskSkipNeededCoins(); }
	public static int GetCoinsTaskOpenLevel() { return SaS3.GetCoinsTaskOpenLevel(); }

	public static int GetDigChestsSkipNeedVideos() { return SaS3.GetDigChestsSkipNeedVideos(); }
	public static int GetDigChestsSkipNeedCoins() { return SaS3.GetDigChestsSkipNeedCoins(); }

	public static int GetEndGameCoinOpenLevel() { return SaS3.GetEndGameCoinOpenLevel(); }
	public static bool GetOpenPetCoin() { return SaS3.GetOpenPetCoin() == 1; }
	/// <summary>
	/// Converts a percentage to a fraction using float division, so 25 becomes 0.25.
	/// </summary>
	public static float GetRateInStoreProb() {
		return SaS3.GetRateInStoreProb() / 100f;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                      Versions  1.7
	////////////////////////////////////////////////////////////////////////////////////////////////

	public static int GetBoosterDirectlyGuideLevel() { return SaS3.GetBoosterDirectlyGuideLevel(); }
	/// <summary>
	/// Random.Range with int bounds returns 0 through 99, so a rate of 30 succeeds about 30 times
	/// in 100. A rate of 0 or less never shows the booster, and 100 or more always does. Each call
	/// rolls again.
	/// </summary>
	public static bool GetWillShowBoosterAtStartScreen() {
		int rate = SaS3.GetBoosterAvailableRate();
		return UnityEngine.Random.Range(0, 100) < rate;
	}

	public static int GetIAPNewOffSale() { return SaS3.GetIAPNewOffSale(); }
	public static int GetIAPNewCountDown() { return SaS3.GetIAPNewCountDown(); }
	public static int GetIAPNewPrice() { return SaS3.GetIAPNewPrice(); }
	public static int GetIAPNewAppearLevel() { return SaS3.GetIAPNewAppearLevel(); }
	/// <summary>
	/// Parses item:num pairs into parallel lists. There is no length guard, so a string shorter
	/// than two characters throws.
	/// </summary>
	public static void GetIAPNewContents(out List<int> items, out List<int> nums) {
		string str = SaS3.GetIAPNewContents();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
	}

	public static int GetIAPNewTimeInterval() { return SaS3.GetIAPNewTimeInterval(); }

	public static int GetIAPTopLifecycle() { return SaS3.GetIAPTopLifecycle(); }
	public static int GetIAPTopShowInterval() { return SaS3.GetIAPTopShowInterval(); }
	/// <summary>
	/// The four IAPTop content getters share this item:num parsing and differ only in their source
	/// string.
	/// </summary>
	public static void GetIAPTopAContent1(out List<int> items, out List<int> nums) {
		string str = SaS3.GetIAPTopAContent1();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
	}
	public static int GetIAPTopAPrice1() { return SaS3.GetIAPTopAPrice1(); }
	public static int GetIAPTopADiscount1() { return SaS3.GetIAPTopADiscount1(); }
	/// <summary>
	/// Same parsing as GetIAPTopAContent1, reading the second A-variant content string.
	/// </summary>
	public static void GetIAPTopAContent2(out List<int> items, out List<int> nums) {
		string str = SaS3.GetIAPTopAContent2();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
	}
	public static int GetIAPTopAPrice2() { return SaS3.GetIAPTopAPrice2(); }
	public static int GetIAPTopADiscount2() { return SaS3.GetIAPTopADiscount2(); }
	/// <summary>
	/// Same parsing, for the first B-variant content string.
	/// </summary>
	public static void GetIAPTopBContent1(out List<int> items, out List<int> nums) {
		string str = SaS3.GetIAPTopBContent1();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
	}
	public static int GetIAPTopBPrice1() { return SaS3.GetIAPTopBPrice1(); }
	public static int GetIAPTopBDiscount1() { return SaS3.GetIAPTopBDiscount1(); }
	/// <summary>
	/// Same parsing, for the second B-variant content string.
	/// </summary>
	public static void GetIAPTopBContent2(out List<int> items, out List<int> nums) {
		string str = SaS3.GetIAPTopBContent2();
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<int> _items = new List<int>();
		List<int> _nums = new List<int>();
		foreach(string strl in strs) {
			string[] item_nums = strl.Split(':');
			_items.Add(int.Parse(item_nums[0]));
			_nums.Add(int.Parse(item_nums[1]));
		}
		items = _items;
		nums = _nums;
	}
	public static int GetIAPTopBPrice2() { return SaS3.GetIAPTopBPrice2(); }
	public static int GetIAPTopBDiscount2() { return SaS3.GetIAPTopBDiscount2(); }

	public static int GetRMTPlayerFree() { return SaS3.GetRMTPlayerFree(); }
	public static int GetRMTPlayerS() { return SaS3.GetRMTPlayerS(); }
	public static int GetRMTPlayerM() { return SaS3.GetRMTPlayerM(); }
	public static int GetRMTPlayerL() { return SaS3.GetRMTPlayerL(); }

	/// <summary>
	/// The two level-data values are returned as raw remote integers.
	/// </summary>
	public static int GetLevelLastUpdate() { return SaS3.GetLevelLastUpdate(); }
	public static int GetLevelDataUpdateInterval() { return SaS3.GetLevelDataUpdateInterval(); }

	// Continue Config

	public static bool GetContinueBonusOfTimes(int times,
											   out int cost, out int steps,
											   out List<int> items) {
		// All outs are reset first, so a false return leaves cost and steps at 0 and items null.
		cost = 0; steps = 0; items = null;
		// Only continue counts 1 through 7 have a config string; other counts return false.
		if (times < 1 || times > 7) { return false; }
		string str = null;
		if (times == 1) { str = SaS3.GetContinueBonus1(); }
		if (times == 2) { str = SaS3.GetContinueBonus2(); }
		if (times == 3) { str = SaS3.GetContinueBonus3(); }
		if (times == 4) { str = SaS3.GetContinueBonus4(); }
		if (times == 5) { str = SaS3.GetContinueBonus5(); }
		if (times == 6) { str = SaS3.GetContinueBonus6(); }
		if (times == 7) { str = SaS3.GetContinueBonus7(); }
		if (str == null || str.Length < 2) { return false; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		// Layout is cost,steps,item,item,... For example, [50,5,3,4] gives cost 50, steps 5 and
		// items [3,4].
		if (strs.Length > 0) { cost = int.Parse(strs[0]); }
		if (strs.Length > 1) { steps = int.Parse(strs[1]); }
		// items is created only when a third field exists, so [50,5] returns true with items still
		// null.
		if (strs.Length > 2) {
			items = new List<int>();
			for(int i = 2; i != strs.Length; ++i) {
				items.Add(int.Parse(strs[i]));
			}
		}
		return true;
	}
	/// <summary>
	/// Both outs stay null when the config string is missing or too short. Otherwise they are
	/// parallel lists built from level:duration pairs.
	/// </summary>
	public static void GetInfiniteLifes(out List<int> levels, out List<int> durations) {
		levels = null;
		durations = null;
		string str = SaS3.GetInfiniteLifes();
		if (str == null || str.Length < 2) {return; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		levels = new List<int>();
		durations = new List<int>();
		foreach (string strl in strs) {
			string[] ld = strl.Split(':');
			levels.Add(int.Parse(ld[0]));
			durations.Add(int.Parse(ld[1]));
		}
	}

	//// Pet 

	public static List<BrProp> GetPetCareWheelContents() {
		// Each item:num entry becomes one BrProp, with its id cast from the first field and its
		// count taken from the second.
		string str = SaS3.GetPetCareWheelContents();
		if (str == null || str.Length < 2) { return null; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		List<BrProp> props = new List<BrProp>();
		foreach (string strl in strs) {
			string[] item_nums = strl.Split(':');
			BrProp prop = new BrProp();
			prop.propId = (BrPropId)int.Parse(item_nums[0]);
			prop.propNum = int.Parse(item_nums[1]);
			props.Add(prop);
		}
		return props;
	}
	/// <summary>
	/// Maps prop id to the second field. A repeated id keeps the last value.
	/// </summary>
	public static Dictionary<BrPropId, int> GetPetCareWheelLockInfo() {
		string str = SaS3.GetPetCareWheelLockInfo();
		if (str == null || str.Length < 2) { return null; }
		str = str.Substring(1, str.Length - 2);
		string[] lockInfos = str.Split(',');
		Dictionary<BrPropId, int> lockInfodDic = new Dictionary<BrPropId, int>();
		foreach (string lockInfo in lockInfos) {
			string[] layerAndNum = lockInfo.Split(':');
			lockInfodDic[(BrPropId)int.Parse(layerAndNum[0])]
				= int.Parse(layerAndNum[1]);
		}
		return lockInfodDic;
	}
	/// <summary>
	/// Entries have three colon fields, and the first is ignored. For example, "0:100:60" adds 100
	/// to neededExps and 60 to wheelCoolDown.
	/// </summary>
	public static void GetPetCareLevelupInfo(out List<int> neededExps, out List<int> wheelCoolDown) {
		neededExps = null;
		wheelCoolDown = null;
		string str = SaS3.GetPetCareLevelupInfo();
		if (str == null || str.Length < 2) { return; }
		str = str.Substring(1, str.Length - 2);
		string[] strs = str.Split(',');
		neededExps = new List<int>();
		wheelCoolDown = new List<int>();
		foreach (string strl in strs) {
			string[] state = strl.Split(':');
			neededExps.Add(int.Parse(state[1]));
			wheelCoolDown.Add(int.Parse(state[2]));
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	//                                     1.7 Classic
	////////////////////////////////////////////////////////////////////////////////////////////////

	//// Daily Bonus

	public static List<int> GetClassicDailyBonus() {
		// Always returns 30 values. Index 0 holds bonus 01, so the value for day n sits at index n
		// - 1.
		return new List<int> {
			SaS3.GetClassicDailyBonus01(),
			SaS3.GetClassicDailyBonus02(),
			SaS3.GetClassicDailyBonus03(),
			SaS3.GetClassicDailyBonus04(),
			SaS3.GetClassicDailyBonus05(),
			SaS3.GetClassicDailyBonus06(),
			SaS3.GetClassicDailyBonus07(),
			SaS3.GetClassicDailyBonus08(),
			SaS3.GetClassicDailyBonus09(),
			SaS3.GetClassicDailyBonus10(),
			SaS3.GetClassicDailyBonus11(),
			SaS3.GetClassicDailyBonus12(),
			SaS3.GetClassicDailyBonus13(),
			SaS3.GetClassicDailyBonus14(),
			SaS3.GetClassicDailyBonus15(),
			SaS3.GetClassicDailyBonus16(),
			SaS3.GetClassicDailyBonus17(),
			SaS3.GetClassicDailyBonus18(),
			SaS3.GetClassicDailyBonus19(),
			SaS3.GetClassicDailyBonus20(),
			SaS3.GetClassicDailyBonus21(),
			SaS3.GetClassicDailyBonus22(),
			SaS3.GetClassicDailyBonus23(),
			SaS3.GetClassicDailyBonus24(),
			SaS3.GetClassicDailyBonus25(),
			SaS3.GetClassicDailyBonus26(),
			SaS3.GetClassicDailyBonus27(),
			SaS3.GetClassicDailyBonus28(),
			SaS3.GetClassicDailyBonus29(),
			SaS3.GetClassicDailyBonus30()
		};
	}

	//// Weekly Bonus

	public static List<int> GetClassicWeeklyBonus() {
		// Thirty weekly bonus values in the same order as the daily list, with index 0 holding
		// bonus 01.
		return new List<int> {
			SaS3.GetClassicWeeklyBonus01(),
			SaS3.GetClassicWeeklyBonus02(),
			SaS3.GetClassicWeeklyBonus03(),
			SaS3.GetClassicWeeklyBonus04(),
			SaS3.GetClassicWeeklyBonus05(),
			SaS3.GetClassicWeeklyBonus06(),
			SaS3.GetClassicWeeklyBonus07(),
			SaS3.GetClassicWeeklyBonus08(),
			SaS3.GetClassicWeeklyBonus09(),
			SaS3.GetClassicWeeklyBonus10(),
			SaS3.GetClassicWeeklyBonus11(),
			SaS3.GetClassicWeeklyBonus12(),
			SaS3.GetClassicWeeklyBonus13(),
			SaS3.GetClassicWeeklyBonus14(),
			SaS3.GetClassicWeeklyBonus15(),
			SaS3.GetClassicWeeklyBonus16(),
			SaS3.GetClassicWeeklyBonus17(),
			SaS3.GetClassicWeeklyBonus18(),
			SaS3.GetClassicWeeklyBonus19(),
			SaS3.GetClassicWeeklyBonus20(),
			SaS3.GetClassicWeeklyBonus21(),
			SaS3.GetClassicWeeklyBonus22(),
			SaS3.GetClassicWeeklyBonus23(),
			SaS3.GetClassicWeeklyBonus24(),
			SaS3.GetClassicWeeklyBonus25(),
			SaS3.GetClassicWeeklyBonus26(),
			SaS3.GetClassicWeeklyBonus27(),
			SaS3.GetClassicWeeklyBonus28(),
			SaS3.GetClassicWeeklyBonus29(),
			SaS3.GetClassicWeeklyBonus30()
		};
	}

	//// Monthly Bonus

	public static List<int> GetClassicMonthlyBonus() {
		// Thirty monthly bonus values, also with index 0 holding bonus 01.
		return new List<int> {
			SaS3.GetClassicMonthlyBonus01(),
			SaS3.GetClassicMonthlyBonus02(),
			SaS3.GetClassicMonthlyBonus03(),
			SaS3.GetClassicMonthlyBonus04(),
			SaS3.GetClassicMonthlyBonus05(),
			SaS3.GetClassicMonthlyBonus06(),
			SaS3.GetClassicMonthlyBonus07(),
			SaS3.GetClassicMonthlyBonus08(),
			SaS3.GetClassicMonthlyBonus09(),
			SaS3.GetClassicMonthlyBonus10(),
			SaS3.GetClassicMonthlyBonus11(),
			SaS3.GetClassicMonthlyBonus12(),
			SaS3.GetClassicMonthlyBonus13(),
			SaS3.GetClassicMonthlyBonus14(),
			SaS3.GetClassicMonthlyBonus15(),
			SaS3.GetClassicMonthlyBonus16(),
			SaS3.GetClassicMonthlyBonus17(),
			SaS3.GetClassicMonthlyBonus18(),
			SaS3.GetClassicMonthlyBonus19(),
			SaS3.GetClassicMonthlyBonus20(),
			SaS3.GetClassicMonthlyBonus21(),
			SaS3.GetClassicMonthlyBonus22(),
			SaS3.GetClassicMonthlyBonus23(),
			SaS3.GetClassicMonthlyBonus24(),
			SaS3.GetClassicMonthlyBonus25(),
			SaS3.GetClassicMonthlyBonus26(),
			SaS3.GetClassicMonthlyBonus27(),
			SaS3.GetClassicMonthlyBonus28(),
			SaS3.GetClassicMonthlyBonus29(),
			SaS3.GetClassicMonthlyBonus30()
		};
	}

	//// Classic Opening Delay

	public static int GetClassicTimeOpeningDelay() { return SaS3.GetClassicTimeOpeningDelay(); }
	public static int GetClassicDropOpeningDelay() { return SaS3.GetClassicDropOpeningDelay(); }

	//// Classic Max Stage

	public static int GetClassicMaxRankOfTime() { return SaS3.GetClassicMaxRankOfTime(); }
	public static int GetClassicMaxRankOfDrop() { return SaS3.GetClassicMaxRankOfDrop(); }

	//// Classic Open Control

	public static bool GetClassicIsNotOpen() { return SaS3.GetClassicIsNotOpen() == 1? true : false; }

	//// Bot Configables

	public static int GetBotPreFixedStart() { return SaS3.GetBotPreFixedStart(); }
	public static int GetBotCurFixedStart() { return SaS3.GetBotCurFixedStart(); }
	public static int GetBotCurMovingStart() { return SaS3.GetBotCurMovingStart(); }

	/// <summary>
	/// Reads a two-number pair such as [3,8] into min 3 and max 8. Any fields after the second are
	/// ignored, and the order of the two values is not checked.
	/// </summary>
	public static void GetBotCurFixedNUms(out int min, out int max)	{
		string str = SaS3.GetBotCurFixedNUms();
		str = str.Substring(1, str.Length - 2);
		string[] nums = str.Split(',');
		min = int.Parse(nums[0]);
		max = int.Parse(nums[1]);
	}
	/// <summary>
	/// Same pair parsing as GetBotCurFixedNUms, for the moving bot counts.
	/// </summary>
	public static void GetBotCurMovingNums(out int min, out int max)	{
		string str = SaS3.GetBotCurMovingNums();
		str = str.Substring(1, str.Length - 2);
		string[] nums = str.Split(',');
		min = int.Parse(nums[0]);
		max = int.Parse(nums[1]);
	}
	/// <summary>
	/// Same pair parsing, for the previous fixed bot counts.
	/// </summary>
	public static void GetBotPreFixedNums(out int min, out int max)	{
		string str = SaS3.GetBotPreFixedNums();
		str = str.Substring(1, str.Length - 2);
		string[] nums = str.Split(',');
		min = int.Parse(nums[0]);
		max = int.Parse(nums[1]);
	}

	/// <summary>
	/// Same pair parsing; the two numbers arrive as min and max.
	/// </summary>
	public static void GetBot1stLead(out int min, out int max) {
		string str = SaS3.GetBot1stLead();
		str = str.Substring(1, str.Length - 2);
		string[] nums = str.Split(',');
		min = int.Parse(nums[0]);
		max = int.Parse(nums[1]);
	}

	/// <summary>
	/// Same pair parsing for the second lead range.
	/// </summary>
	public static void GetBot2ndLead(out int min, out int max) {
		string str = SaS3.GetBot2ndLead();
		str = str.Substring(1, str.Length - 2);
		string[] nums = str.Split(',');
		min = int.Parse(nums[0]);
		max = int.Parse(nums[1]);
	}

	public static int GetBotCurMovingRefresh() { return SaS3.GetBotCurMovingRefresh(); }

	//// optimize RMT

	public static int GetOptimizeRMTPlayerLNormal() { return SaS3.GetOptimizeRMTPlayerLNormal(); }
	public static int GetOptimizeRMTPlayerLHard() { return SaS3.GetOptimizeRMTPlayerLHard(); }
	public static int GetOptimizeRMTPlayerLVeryHard() { return SaS3.GetOptimizeRMTPlayerLVeryHard(); }

	public static int GetOptimizeRMTPlayerMNormal() { return SaS3.GetOptimizeRMTPlayerMNormal(); }
	public static int GetOptimizeRMTPlayerMHard() { return SaS3.GetOptimizeRMTPlayerMHard(); }
	public static int GetOptimizeRMTPlayerMVeryHard() { return SaS3.GetOptimizeRMTPlayerMVeryHard(); }

	public static int GetOptimizeRMTPlayerSNormal() { return SaS3.GetOptimizeRMTPlayerSNormal(); }
	public static int GetOptimizeRMTPlayerSHard() { return SaS3.GetOptimizeRMTPlayerSHard(); }
	public static int GetOptimizeRMTPlayerSVeryHard() { return SaS3.GetOptimizeRMTPlayerSVeryHard(); }

	//// get times of free lifes of levels

	public static int GetOptimizeInfiniteLifeNormal() { return SaS3.GetOptimizeInfiniteLifeNormal(); }
	public static int GetOptimizeInfiniteLifeHard() { return SaS3.GetOptimizeInfiniteLifeHard(); }
	public static int GetOptimizeInfiniteLifeVeryHard() { return SaS3.GetOptimizeInfiniteLifeVeryHard(); }

	//// get use times of items

	public static int GetOptimizeInfiniteItemNormal() { return SaS3.GetOptimizeInfiniteItemNormal(); }
	public static int GetOptimizeInfiniteItemHard() { return SaS3.GetOptimizeInfiniteItemHard(); }
	public static int GetOptimizeInfiniteItemVeryHard() { return SaS3.GetOptimizeInfiniteItemVeryHard(); }
}
