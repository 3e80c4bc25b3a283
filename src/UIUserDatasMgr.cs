/*
 * 玩家数据管理器
 * */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 用户偏好数据
/// </summary>
public class UIUserDatasMgr
{
    /// <summary>
    /// Lazily created shared instance handed out by GetInstance. The instance fields below live
    /// only in memory, so they start over on each run, unlike the values kept in PlayerPrefs.
    /// </summary>
    private static UIUserDatasMgr instance = null;

    /// <summary>
    /// Ranking rows kept between calls. It stays null until setGameEndlevelRanks receives a
    /// non-empty array, and later empty or null arrays leave the last rows in place.
    /// </summary>
    private static SaRank[] levelRanks = null;  //玩家周围的排名

    /// <summary>
    /// Hearts taken by the latest ReduceOneHeart call, either 0 or 1. WinAddOneHeart adds back
    /// exactly this many, so the two calls pair up through this field.
    /// </summary>
    private int reducedHeart = 0; //减少心数
	
	/// <summary>
	/// Static, so every caller shares it whatever instance they use. It is not persisted and goes
	/// back to false when the process restarts.
	/// </summary>
	public static bool isShowLoadingEndOfMap = false;   //地图界面是否是戴金币出现
    /// <summary>
    /// Per-instance and not persisted. It is changed only through SetMapIsEnterFromStart and read
    /// through GetMapIsEnterFromStart.
    /// </summary>
    private bool mapIsEnterFromStart = false;   //记录地图界面是否来源于开始界面

    public UIUserDatasMgr()
    {
    }

    /// <summary>
    /// 单实例资源管理
    /// </summary>
    /// <returns></returns>
    public static UIUserDatasMgr GetInstance()
    {
        // The object is created on the first call, and every later call returns that same object.
        // All instance members of this class therefore share one set of in-memory fields.
        if (instance == null)
        {
            instance = new UIUserDatasMgr();
        }
        return instance;
    }

    public int Coins
    {
        get
        {
            // This reads the raw stored value, which is 0 when unset. The setter below writes with
            // no clamping and no UI refresh; SetCoin is the path that does both.
            return PlayerPrefs.GetInt("keyCoins", 0);
        }
        set
        {
            PlayerPrefs.SetInt("keyCoins", value);
        }
    }

    public int Stars
    {
        get
        {
            // Like Coins, this accessor pair touches PlayerPrefs directly. Use SetStar instead
            // when negative values must become 0 or the star display must update.
            return PlayerPrefs.GetInt("keyStar", 0);
        }
        set
        {
            PlayerPrefs.SetInt("keyStar", value);
        }
    }

    public static int GetHeart()
    {
        // A player with no stored value counts as having 5 hearts.
        return PlayerPrefs.GetInt("keyHearts", 5);
    }

	/// <summary> 恢复次数，会触发UI更新 </summary>
	/// <summary> limit 小于5的时候limit为true 不能超过 5</summary>
    public static void SetHeart( int num, bool limit = false )
    {
        // GetInt without a default returns 0 for a missing key. So on a fresh install the limit
        // check here sees 0, even though GetHeart reports 5.
        int oldHeart = PlayerPrefs.GetInt("keyHearts");
        int maxCount = 5;

        if ( limit )
        {
            // When limited, nothing is written once the stored count is already at or above 5. An
            // over-full count is left as it is rather than lowered.
            if( oldHeart >= maxCount )
            {
                return;
            }
            
            // Because of the early return above, oldHeart is below 5 here, so Max(oldHeart, 5) is
            // always 5 and num is capped at 5. Example: oldHeart 3 and num 7 gives Min(7, 5) = 5.
            num = Mathf.Min(num, Mathf.Max(oldHeart, maxCount));
        }

        // Negative input becomes 0 in both limited and unlimited calls, after any cap has been
        // applied.
        if (num<0)
        {
            num = 0;
        }

        // The clamped count is stored and copied to SaRecovery.Current.Times before the UI
        // refresh, so both places hold the same number.
        PlayerPrefs.SetInt("keyHearts", num);
		SaRecovery.Current.Times = num;

        // The amount passed to the heart refresh is always 0, unlike SetCoin, which passes the
        // change.
        SaUIMgr.Current.RefreshUI(RefreshUIType.Hearts, 0);
    }

	/// <summary> 金币，会触发UI更新 </summary>
    public static void SetCoin(int num, bool limit = true, bool isRefresh = true)
    {
		// The old balance is read before the write so that the signed change can be passed to the
		// UI. Example: old 120 and num 150 gives diff 30. Old 120 and num -10 is clamped to 0,
		// giving diff -120.
		int oldMoney = UIUserDatasMgr.GetInstance().Coins;

        if (num < 0)
        {
            num = 0;
        }

		int diff = num - oldMoney;
        PlayerPrefs.SetInt("keyCoins", num);
        // The coin write is flushed to disk at once with PlayerPrefs.Save. Many other setters here
        // go through SaAppMgr.SavePrefs, and some do not save at all.
        PlayerPrefs.Save();

        // The refresh is skipped when the caller asks for no refresh or when no UI manager exists
        // yet. The stored value is already written in both cases.
        if (isRefresh && SaUIMgr.Current != null)
        {
            SaUIMgr.Current.RefreshUI(RefreshUIType.Coins, diff);
        }
    }

    /// <summary>
    /// 设置星数
    /// </summary>
    /// <returns></returns>
    public static void SetStar(int num)
    {
        // Negative star totals are stored as 0. The refresh is sent only when a UI manager is
        // present.
        if (num < 0)
        {
            num = 0;
        }
        PlayerPrefs.SetInt("keyStar", num);
        if (SaUIMgr.Current != null)
            SaUIMgr.Current.RefreshUI(RefreshUIType.Stars, 0);
    }

    /// <summary>
    /// 获得显示数据之 某宠物的某点击栏位值
    /// </summary>
    /// <param name="pet"></param>
    /// <returns></returns>
    public static int GetGameCategoryId(PetModel pet)
    {
        // The key is the text form of petKind followed by a fixed suffix, so each pet kind keeps
        // its own selected category. It defaults to 1 when unset.
        return PlayerPrefs.GetInt(pet.petKind + "curGameCategoryId", 1);
    }

    /// <summary>
    /// 设置某宠物的某点击栏位值
    /// </summary>
    /// <returns></returns>
    public static void SetGameCategoryId(PetModel pet, int index)
    {
        PlayerPrefs.SetInt(pet.petKind + "curGameCategoryId", index);
    }

    /// <summary>
    /// 获取当前宠物 当前栏位点击的选项Id
    /// </summary>
    /// <returns></returns>
    public static int GetGameItemId(PetModel pet, GameCategoryModel gameCategory)
    {
        // The key is the text form of petKind joined directly to the category name, so one stored
        // selection exists per pet and category. It defaults to 0.
        return PlayerPrefs.GetInt(pet.petKind + gameCategory.name, 0);
    }

    /// <summary>
    /// 设置当前宠物 当前栏位点击的选项Id
    /// </summary>
    /// <returns></returns>
    public static void SetGameItemId(PetModel pet, GameCategoryModel gameCategory, int index)
    {
        PlayerPrefs.SetInt(pet.petKind + gameCategory.name, index);
    }

    public int GetPotionCountById(BrPropId toolId, int initNum = 0)
    {
        // The count comes from the reward manager, not from PlayerPrefs.
        return SaUiRewardMgr.Current.getCountByPropId(toolId);
    }

    public void SetPotionCountById(BrPropId toolId, int index)
    {
        SaUiRewardMgr.Current.SetCountByPropId(toolId, index);
    }

    public static int GetIsFirstEnter(string name)
    {
        // The caller supplies the whole key. A key that was never written reads as 1, meaning
        // first entry, until SetIsFirstEnter stores another value.
        return PlayerPrefs.GetInt(name, 1);
    }

    public static void SetIsFirstEnter(string name, int num)
    {
        PlayerPrefs.SetInt(name, num);
    }

    /// <summary>
    /// 抽奖次数
    /// </summary>
    /// <returns></returns>
    public static int GetScoopNum()
    {
        // An unset draw count reads as 1.
        return PlayerPrefs.GetInt("Scoop", 1);
    }

    /// <summary>
    /// 设置抽奖次数
    /// </summary>
    /// <returns></returns>
    public static void SetScoopNum(int num)
    {
        PlayerPrefs.SetInt("Scoop", num);
    }

    /// <summary>
    /// 设置每个关卡失败的次数
    /// </summary>
    /// <returns></returns>
    public static void SetLevelLoseTimes(int levelIndex, int number)
    {
        // There is one key per level. For example, level 12 uses "kLevelLoseTimes12". The write is
        // saved at once through SaAppMgr.SavePrefs.
        string keyName = "kLevelLoseTimes" + levelIndex;
        PlayerPrefs.SetInt(keyName, number);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// 获取每个关卡失败的次数
    /// </summary>
    /// <returns></returns>
    public static int GetLevelLoseTimes(int levelIndex)
    {
        string keyName = "kLevelLoseTimes" + levelIndex;
        return PlayerPrefs.GetInt(keyName, 0);
    }

    private static int GetStarByLevel(int stage, int level)
    {
        // The stage and level pair is first turned into a global level index. The stars are then
        // read from the SaFBData record, and a level with no record counts as 0 stars.
        int actualIndex = getGameLevelActually(stage, level);
        SaGameLevel star = SaFBData.Current.GetLevelData(actualIndex);
        if (star != null)
            return star.star;
        return 0;
    }

	public static int GetStarByStageLevel( int stageLevel )
    {
        SaGameLevel star = SaFBData.Current.GetLevelData(stageLevel);
        if (star != null)
            return star.star;
        return 0;
    }

    public static int getMaxStageLevel()
    {
        // The highest level reached comes from the SaFBData account, not PlayerPrefs. Much of the
        // stage and map logic below builds on this value.
        return SaFBData.Current.Account.MaxLevel;
    }

    /// <summary>
    /// 是否是章节的最后一场
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static bool CheckIsLastLevelOfStage(int level)
    {
        // Both the given level and the next one are fetched from the bridge, and their stage
        // fields are compared.
        BrLevelData currentLevelData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(level);
        BrLevelData nextLevelData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(level + 1);

        // 当前关有效，并且下一关是不一样的关卡
        if (nextLevelData.levelId != 0 && currentLevelData.stage != nextLevelData.stage)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 把关卡从 StageLevel 转换为 ActualIndex
    /// </summary>
    public static int getGameLevelActually(int stageIndex, int levelIndex)
    {
        int actualIndex = 0;
        // This adds the level counts of stages 1 to stageIndex-1. The loop stops only when i
        // equals stageIndex-1, so stageIndex must be 1 or more. Example: stages of 15 and 20
        // levels, with stage 3 level 4, gives 15 + 20 + 4 = 39.
        for (int i = 0; i != stageIndex - 1; i++)
        {
            actualIndex += UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
        }
        actualIndex += levelIndex;

        return actualIndex;
    }

    public static int getLevelPlayTimes(int level)
    {
        // There is one key per level. For example, level 7 is stored under "levelPlayTimeslevel7",
        // and it defaults to 0.
        return PlayerPrefs.GetInt("levelPlayTimeslevel" + level, 0);
    }

    public static void setLevelPlayTimes(int level, int times)
    {
        PlayerPrefs.SetInt("levelPlayTimeslevel" + level, times);
    }

    public static int getAdsPlayCount()
    {
        return PlayerPrefs.GetInt("kAdDPalyCount", 0);
    }

    public static void setAdsPlayCount(int playCount)
    {
        // The value is stored without a flush and reads back as 0 until first set.
        PlayerPrefs.SetInt("kAdDPalyCount", playCount);
    }
    public static void setBuyCount(int playCount)
    {
        PlayerPrefs.SetInt("kBuyPalyCount", playCount);
    }

    public static int getBuyCount()
    {
        return PlayerPrefs.GetInt("kBuyPalyCount", 0);
    }

    public static long getLevelMaxScore(int level)
    {
        // The best score comes from the SaFBData record as a long. A level with no record returns
        // 0.
        SaGameLevel levelInfo = SaFBData.Current.GetLevelData(level);
        if (levelInfo != null)
            return levelInfo.score;
        return 0;
    }

    public static int getLastScoreRanking()
    {
        // This is backed by the static oldLevelLeaderIndex field, not PlayerPrefs, so it is -1
        // until set in the current run.
        return oldLevelLeaderIndex;
    }

    public static void setLastScoreRanking(int rankingIndex)
    {
        oldLevelLeaderIndex = rankingIndex;
    }

    public static int getLastLevelRanking()
    {
        // 999999 is what this returns while no ranking has been stored.
        return PlayerPrefs.GetInt("LastLevelRanking", 999999);
    }

    public static void setLastLevelRanking(int levelRankingIndex)
    {
        PlayerPrefs.SetInt("LastLevelRanking", levelRankingIndex);
    }

    public static void SaveGameLevelData(int level, int starNum, int scoreNum, bool firstWin)
    {
        // A fresh SaGameLevel record is built from the four values and handed to SaFBData, which
        // owns storage.
        SaFBData.Current.SaveLevelData(new SaGameLevel(level, starNum, scoreNum, firstWin));
    }

    public static SaGameLevel GetGameLevelData(int gameLevel)
    {
        return SaFBData.Current.GetLevelData(gameLevel);
    }

    public static void SaveClassicScore(BrPlayModel playMode, int scoreNum, uint[] scores)
    {
        SaFBData.Current.SaveClassicScore(playMode, scoreNum, scores);
    }

    public static int GetClassicLastScore(BrPlayModel playMode)
    {
        return SaFBData.Current.GetClassicLastScore(playMode);
    }

    public static int GetClassicMaxScore(BrPlayModel playMode)
    {
        return SaFBData.Current.GetClassicMaxScore(playMode);
    }
    
    /// <summary>
    /// 获取对应好友头像
    /// </summary>
    /// <returns></returns>
    public static string GetFriendHeadIcon(int ActuralLevelIndex, SaRank[] ranks)
    {
        string result = null;
        // A null or empty array returns null without searching.
        if (ranks == null|| ranks.Length < 1)
        {
            return result;
        }
        // The search runs from the last entry backwards and stops at the first rank whose score
        // equals the level index. If several ranks match, the one nearest the end wins.
        for (int i = ranks.Length - 1; i >= 0; i--)
        {
            SaRank rank = ranks[i];
            if (rank.score == ActuralLevelIndex)
            {
                // A matching rank with an empty picture still ends the search, so null is returned
                // rather than trying earlier matches.
                if (rank.picture != string.Empty)
                    result = rank.picture;
                break;
            }
        }

        return result;
    }

	/// <summary>
    /// 获取对应好友头像
    /// </summary>
    /// <returns></returns>
    public static string GetRobotIcon( int ActuralLevelIndex, MapRobot[] robots )
    {
        string result = null;
        if (robots == null|| robots.Length < 1)
        {
            return result;
        }
        // This uses the same backwards search as GetFriendHeadIcon, but it matches on the robot's
        // levelId. The last matching robot decides the result, even when its picture is empty.
        for (int i = robots.Length - 1; i >= 0; i--)
        {
            MapRobot rank = robots[i];
            if (rank.levelId == ActuralLevelIndex)
            {
                if (rank.picture != string.Empty)
                    result = rank.picture;
                break;
            }
        }

        return result;
    }

    public static string getLatestLoadTime()
    {
        // GetString returns an empty string when the key was never set. bSignedToday then fails to
        // parse it and reports false.
        return PlayerPrefs.GetString("kLatestLoadTime");
    }

    public static void setLatestLoadTime(string currentTime)
    {
        PlayerPrefs.SetString("kLatestLoadTime", currentTime);
        SaAppMgr.SavePrefs();
    }

    public static int getDailyCliamTimes()
    {
        // The daily claim count reads as 1 when never stored.
        return PlayerPrefs.GetInt("kDailyCliamTimes", 1);
    }
    public static void setDailyCliamTimes(int times)
    {
        PlayerPrefs.SetInt("kDailyCliamTimes", times);
        SaAppMgr.SavePrefs();
    }
    
    public static bool bSignedToday()
    {
        string lastLoadTimeString = getLatestLoadTime();
        double lastLoadTime;
        // The stored value is a numeric timestamp saved as text. Anything that does not parse
        // counts as not signed today.
        if (!double.TryParse(lastLoadTimeString, out lastLoadTime))
        {
            return false;
        }

        if (lastLoadTimeString == String.Empty)
        {
            return false;
        }

        // The check uses server time, not the local clock, while the lives timers and tool expiry
        // below use SaLocalTime.
        double serverTimeStamp = SaTime.Current.ServerTime;
        bool hasSigned = DG.Utils.bSameDayWithUnixTimestamp(lastLoadTime, serverTimeStamp);

        return hasSigned;
    }

    /// <summary>
    /// 获得总的章节数
    /// </summary>
    /// <returns></returns>
    public static int GetStages()
    {
        // The stage count is fixed at 21. getFirstLevelOfStage, getMaxLevelOfStage and GetMaxStage
        // use it as their upper bound.
        return 21;
    }

    /// <summary>
    /// 设置数据，关卡是否为第一次游玩
    /// </summary>
    public static void SetLevelIsFirstPlay(int level, bool b)
    {
        // The flag is stored as 1 or 0 and saved at once.
        PlayerPrefs.SetInt("LevelIsFirstPlay_" + level, b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public static bool GetLevelIsFirstPlay(int level)
    {
        // A level never written reads as 1, so it counts as a first play until
        // SetLevelIsFirstPlay(level, false) runs.
        return PlayerPrefs.GetInt("LevelIsFirstPlay_" + level, 1) == 1 ? true : false;
    }

    /// <summary>
    /// 该关卡是否为金色
    /// </summary>
    public static void setGoldByLevel(int stageLevel, bool isGold)
    {
        // 金色的信息需要反映到每个组件中
        PlayerPrefs.SetInt("LevelIsGold_" + stageLevel, isGold ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public static bool getGoldByLevel(int stageLevel)
    {
        // Only a stored 1 counts as gold, and an unset key reads as not gold.
        int levelIsGold = PlayerPrefs.GetInt("LevelIsGold_" + stageLevel, 0);
        return levelIsGold == 1 ? true : false;
    }

    public static int GetGoldsOfStage(int stage)
    {
        // This counts gold flags from the stage's first level up to the highest reached level
        // within that stage. Example: stages of 15 and 20 levels with level 22 reached. Stage 2
        // checks levels 16 to 22. Stage 3 gets a maximum of 22, below its first level of 36, so it
        // counts 0.
        int min = getFirstLevelOfStage(stage);
        int max = getMaxLevelOfStage(stage);

        int count = 0;
        for (int i = min; i <= max; i++)
        {
            count += getGoldByLevel(i) ? 1 : 0;
        }

        return count;
    }

    public static int getFirstLevelOfStage(int stage)
    {
        // Stages outside 1 to 21 return 0.
        if (stage < 1 || stage > GetStages())
        {
            return 0;
        }

        // The first level is 1 plus the sizes of all earlier stages. Example: with stage 1 holding
        // 15 levels, stage 2 starts at 16.
        int level = 1;
        for (int i = 0; i != stage - 1; i++)
        {
            level += UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
        }

        return level;
    }

    public static int getMaxLevelOfStage(int stage)
    {
        int currentLevel = getMaxStageLevel();

        if (stage < 1 || stage > GetStages())
        {
            return 0;
        }
        int level = 0;
        // This subtracts stage sizes from the highest reached level. When the remainder goes
        // negative inside a stage, that stage holds the reached level, and the returned value is
        // the reached level itself. Example: sizes 15 and 20 with level 22 reached. Stage 1
        // returns 15. Stage 2 gets -13 at i = 1 and returns 15 - 13 + 20 = 22.
        for (int i = 0; i != stage; i++)
        {
            currentLevel -= UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
            if (currentLevel < 0)
            {
                return level + currentLevel + UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
            }

            level += UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
        }

        // This is reached only when the reached level lies at or past the stage's end, so the
        // stage's last level is returned. A remainder of exactly 0 keeps the level in this stage.
        return level;
    }

    /// <summary>
    /// 设置当前关卡
    /// </summary>
    /// <param name="level"></param>
    public static void SetCurrentStageLevel(int level)
    {
        PlayerPrefs.SetInt("CurrentStageLevel", level);
    }

    public static int GetCurrentStageLevel()
    {
        // The current level defaults to 1.
        return PlayerPrefs.GetInt("CurrentStageLevel", 1);
    }

    public static int GetMaxStage()
    {
        int currentLevel = getMaxStageLevel();
        // This walks the stages, removing each full stage the reached level has passed. A level
        // equal to a stage's size stays in that stage. Example: sizes 15 and 20 with level 15
        // reached gives stage 1, and level 16 gives stage 2. Past all 21 stages, the result is 21.
        for (int i = 0; i != GetStages(); i++)
        {
            int levelCount = UIDatasMgr.GetInstance().GetLevelsOfStage(i + 1);
            if (currentLevel > levelCount)
            {
                currentLevel -= levelCount;
            }
            else
            {
                return i + 1;
            }
        }
        return GetStages();
    }

    public static int GetCurrentStage()
    {
        int level = GetCurrentStageLevel();

        // The stage comes from the bridge's level data for the current level, not from the local
        // stage-size tables.
        return GetStageIdByLevel(level);
    }

    public static void SetCurrentChoicePetId(int id)
    {
        PlayerPrefs.SetInt("CurrentChoicePetId", id);
        SaAppMgr.SavePrefs();
    }

    public static int GetCurrentChoicePetId()
    {
        // Pet 1 is assumed until a choice is stored.
        return PlayerPrefs.GetInt("CurrentChoicePetId", 1);
    }

    public static string GetCurrentPetHeadSkin()
    {
        int chapter = GetCurrentStage();
        // The head skin follows the stage of the current level, not the chosen pet id.
        return UIDatasMgr.GetInstance().GetPetSkinByStage(chapter);
    }

    public static void SetLastMaxStageLevel(int level)
    {
        PlayerPrefs.SetInt("LastMaxStageLevel", level);
        SaAppMgr.SavePrefs();
    }

    public static int GetLastMaxStageLevel()
    {
        // The last max level defaults to 1.
        return PlayerPrefs.GetInt("LastMaxStageLevel", 1);
    }

    public static bool GetShowLevelUpProcess()
    {
        // Off unless it was stored as 1.
        return PlayerPrefs.GetInt("ShowLevelUpProcess", 0) == 1 ? true : false;
    }

    public static void SetShowLevelUpProcess(bool b)
    {
        PlayerPrefs.SetInt("ShowLevelUpProcess", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public static UserMapButtonData GetUserMapButtonDataByLevel(int stage, int level)
    {
        UserMapButtonData data = new UserMapButtonData();
        data.taskId = level;

        // The level equal to LastMaxStageLevel always reports hasGold false. isGold below still
        // reflects the stored flag.
        if (level == GetLastMaxStageLevel())
        {
            data.hasGold = false;
        }
        else
        {
            data.hasGold = getGoldByLevel(level);
        }

        data.isGold = getGoldByLevel(level);

        data.stars = GetStarByStageLevel(level);
        // The previously shown star count is read before being overwritten, so addStar is the gain
        // since the last call. Example: stored 1 and now 3 gives addStar 2, and an immediate
        // second call gives 0. Calling this method therefore changes stored data.
        data.lastStar = GetLastButtonStarCountById(level);
        data.addStar = data.stars - data.lastStar;

        SetLastButtonStarCountById(level, data.stars);

        int maxLevel;
        // When the level-up process flag is set, the reached level is treated as one lower.
        // Example: with level 10 reached, level 9 becomes Select, level 10 becomes Lock, and lower
        // levels become Unlock.
        if (GetShowLevelUpProcess())
        {
            maxLevel = getMaxStageLevel() - 1;
        }
        else
        {
            maxLevel = getMaxStageLevel();
        }

        data.difficulty = GetTaskHardType(level);

        // Levels below the threshold are Unlock, the threshold level is Select, and levels above
        // it are Lock.
        if (level < maxLevel)
        {
            data.type = MapButtonType.Unlock;
        }
        else if (level == maxLevel)
        {
            data.type = MapButtonType.Select;
        }
        else
        {
            data.type = MapButtonType.Lock;
        }

        return data;
    }

    public static int GetAllStarCountStageLevel()
    {
        return PlayerPrefs.GetInt("keyGetStarCount", 0);
    }

    public static void SetAllStarCountStageLevel(int count)
    {
        PlayerPrefs.SetInt("keyGetStarCount", count);
    }

    public static int GetLastStarCountStageLevel()
    {
        return PlayerPrefs.GetInt("keyLastStarCount", 0);
    }

    public static void SetLastStarCountStageLevel(int count)
    {
        PlayerPrefs.SetInt("keyLastStarCount", count);
    }

    public static int GetLastButtonStarCountById(int id)
    {
        // The stars last shown on each map button are kept here per level id.
        // GetUserMapButtonDataByLevel reads this to compute addStar and then overwrites it.
        return PlayerPrefs.GetInt("keyLastButtonStarStageLevel" + id, 0);
    }

    public static void SetLastButtonStarCountById(int id, int count)
    {
        PlayerPrefs.SetInt("keyLastButtonStarStageLevel" + id, count);
    }

    public static bool bUnlimitedLivesType()
    {
        // Lives count as unlimited while the reward manager holds the InfiLife prop.
        return SaUiRewardMgr.Current.bHaveProp(BrPropId.InfiLife);
    }

    public static System.TimeSpan getUnlimitedToolLastTime(BrPropId toolId)
    {
        string infoString = SaUiRewardMgr.Current.GetEndTimeByPropId(toolId);

        // If the prop has no stored end time, the method returns a zero span.
        if (infoString == String.Empty)
        {
            System.TimeSpan infoTimeSpan = new System.TimeSpan(0, 0, 0);
            return infoTimeSpan;
        }

        double expireTime;
        // An end time that does not parse as a number also gives a zero span, so callers can treat
        // zero as expired or absent.
        if (!double.TryParse(infoString, out expireTime))
        {
            System.TimeSpan infoTimeSpan = new System.TimeSpan(0, 0, 0);
            return infoTimeSpan;
        }

        System.DateTime t = DG.Utils.ConvertFromLocalTimestamp(expireTime); // 道具到期的时间

        // The current time comes from the local time source, the same one the lives timers below
        // use.
        double nowTimeStamp = SaLocalTime.Current.GetNowTime;

        System.DateTime now = DG.Utils.ConvertFromLocalTimestamp(nowTimeStamp); // 当前的时间

        System.TimeSpan expireTimeSpan = t - now; // 差值

        // The remaining span is returned only while the end timestamp is still ahead of now.
        // Otherwise the method returns a zero span. The span may include whole days beyond its
        // Hours part.
        if (expireTime > nowTimeStamp && expireTimeSpan.Hours >= 0 && expireTimeSpan.Minutes >= 0 && expireTimeSpan.Seconds >= 0)
        {
            return expireTimeSpan;
        }

        System.TimeSpan infoTimeSpanXX = new System.TimeSpan(0, 0, 0);
        return infoTimeSpanXX;		
    }
	public static int GetLevelLostNum(int level)
	{
		int lostNum = 0;
		// The result is 1 while the level still counts as a first play and 0 after, so it never
		// goes above 1.
		if(GetLevelIsFirstPlay(level))
			lostNum += 1;
		return lostNum;
	}

    public static int GetStageIdByLevel(int level)
    {
        // The stage and difficulty both come straight from the bridge's level data.
        return BridgeMgr.Instance.UIBridgeImp.GetLevelData(level).stage;
    }

    public static int GetTaskHardType(int level)
    {
        return BridgeMgr.Instance.UIBridgeImp.GetLevelData(level).difficulty;
    }

    public static SaRank[] GetGameEndlevelRanks()
    {
        return levelRanks;
    }

    public static void setGameEndlevelRanks(SaRank[] ranks)
    {
        // A null or empty array is ignored, so the previous ranking survives a failed or empty
        // fetch.
        if(ranks != null && ranks.Length > 0)
            levelRanks = ranks;
    }

    /// <summary>
    /// These leader indexes are static and in memory only, with -1 meaning none recorded.
    /// oldLevelLeaderIndex backs getLastScoreRanking and setLastScoreRanking.
    /// </summary>
    public static int oldChapterLeaderIndex = -1;

    public static int oldLevelLeaderIndex = -1;

    public static int oldLeaderIndex = -1;

	public int getToolPriceByToolId(int toolId)
    {
        Dictionary<int, int> priceDic = SaGameConfig.GetItemsPrice();
        // The Dictionary indexer throws KeyNotFoundException for a tool id that has no configured
        // price.
        return priceDic[toolId];
    }

    /// <summary>
    /// 检测弹出退出提示框
    /// </summary>
    public bool HasExitConfirmPannel()
    {
        // The collect check runs only when no in-game task progress is pending.
        return bHaveActiveLose() || bHaveCollectLose();
    }

    ///// <summary>
    ///// 检测是否任务未完成
    ///// </summary>
    public bool bHaveActiveLose()
    {
        // 可恢复对局，还原之前未完成的任务
        if (UITasksMgr.GetInstance().GetTaskProgressInGame().Count > 0)
        {
            return true;
        }
        return false;
    }

    ///// <summary>
    ///// 检测是否普通未完成
    ///// </summary>
    public bool bHaveCollectLose()
    {
        // This is true when any collection target of the current level is short by 1 or 2.
        // Example: with 20 needed, 18 collected gives true, 17 gives false, and 20 or more gives
        // false.
        bool bHaveCollectLose = false;

        int curGameLevel = GetCurrentStageLevel();

        int normalCanFailCondition = 2;

        List<int> needNums = GetStageData.GetTaskNeedNums(curGameLevel, false);

        // The collected counts are matched to needNums by position, so the array must have at
        // least as many entries as needNums.
        int[] collectedNums = BridgeMgr.Instance.GameBridgeImp.GetCollectedNums();
        for (int i = 0; i < needNums.Count; i++)
        {
            int diff = needNums[i] - collectedNums[i];
			if (diff <= normalCanFailCondition && diff > 0)
            {
                bHaveCollectLose = true;
                break;
            }
        }

        return bHaveCollectLose;
    }

	public bool bIsUnlimited(BrPropId toolId)
    {
        bool bIsUnlimited = false;

        // Each bomb type and its infinite variant both check for the infinite prop. Any other id
        // returns false.
        if (toolId == BrPropId.BombHV2 || toolId == BrPropId.InfiBombHV2)
        {
            bIsUnlimited = SaUiRewardMgr.Current.bHaveProp(BrPropId.InfiBombHV2);
        }
        else if(toolId == BrPropId.BombArea2 || toolId == BrPropId.InfiBombArea2)
        {
            bIsUnlimited = SaUiRewardMgr.Current.bHaveProp(BrPropId.InfiBombArea2);
        }
        else if(toolId == BrPropId.BombColors || toolId == BrPropId.InfiBombColors)
        {
            bIsUnlimited = SaUiRewardMgr.Current.bHaveProp(BrPropId.InfiBombColors);
        }

        return bIsUnlimited;
    }

    public static bool GetStartToolBSelected(int id)
    {
        return PlayerPrefs.GetInt("keyStartToolBSelected" + id, 0) == 1;
    }

    public static void SetStartToolBSelected(BrPropId id, bool bSelected = false)
    {
		// The three bomb families are folded onto the fixed slots 3, 4 and 5, and other ids use
		// their numeric value. GetStartToolBSelected takes the slot number, so reading a bomb flag
		// needs 3, 4 or 5. Calling with only an id clears the flag.
		int res = (int)id;
        if(id == BrPropId.BombHV2 || id == BrPropId.InfiBombHV2)
        {
            res = 3;
        }
        else if(id == BrPropId.BombArea2 || id == BrPropId.InfiBombArea2)
        {
            res = 4;
        }
        else if(id == BrPropId.BombColors || id == BrPropId.InfiBombColors)
        {
            res = 5;
        }
        PlayerPrefs.SetInt("keyStartToolBSelected" + (res), bSelected ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    ///////////////////
    /// 宠物道具相关
    ///////////////////
    public void SetUserUsePetTool(int stagetId, int toolId)
    {
        // The key joins the first number and the tool id. Example: 2 and 7 give
        // "NewUserPetToolLV_2_7". Here the value is only ever set to 1.
        string keyStr = "NewUserPetToolLV_" + stagetId + "_" + toolId;
        PlayerPrefs.SetInt(keyStr, 1);
        SaAppMgr.SavePrefs();
    }
    public bool GetUserPetToolIsUsed(int stagetId, int toolId)
    {
        string keyStr = "NewUserPetToolLV_" + stagetId + "_" + toolId;
        return PlayerPrefs.GetInt(keyStr, 0) == 1 ? true : false;
    }

    public void SetIsFirstGuid(string keyN)
    {
        string keyStr = "IsIsFirstGuid" + keyN;
        PlayerPrefs.SetInt(keyStr, 1);
        SaAppMgr.SavePrefs();
    }
    public bool GetIsFirstGuid(string keyN)
    {
        string keyStr = "IsIsFirstGuid" + keyN;
        // This returns true while the key is unset. It turns false once SetIsFirstGuid has run for
        // the same suffix.
        return PlayerPrefs.GetInt(keyStr, 0) == 0 ? true : false;
    }

    public int GetUserRemainPetTools(int level)
    {
        int num = 0;
        //遍历
        for (int i = 1; i < level + 1; i++)
        {
            BrLevelData data = BridgeMgr.Instance.UIBridgeImp.GetLevelData(i);
            if (data.tool != 0 && !GetUserPetToolIsUsed(data.stage, data.tool))
            {
                num += 1;
            }
        }

        return num;
    }

    public void SetUserRemainPetTools(int level)
    {
    }

    public void AddUserPetToolEXP(int value = 1)
    {
        string keyStr = "UserPetToolEXP";
        // This reads, adds (1 by default) and writes back, then saves.
        int num = GetUserPetToolEXP() + value;
        PlayerPrefs.SetInt(keyStr, num);
        SaAppMgr.SavePrefs();
    }

    public void SetUserPetToolEXP(int value = 0)
    {
        string keyStr = "UserPetToolEXP";
        PlayerPrefs.SetInt(keyStr, value);
        SaAppMgr.SavePrefs();
    }

    public int GetUserPetToolEXP()
    {
        string keyStr = "UserPetToolEXP";
        return PlayerPrefs.GetInt(keyStr, 0);
    }

    public void GetUserPetToolData(out int level,out int exp_l, out int exp_r)
    {
        List<int> exps;
        List<int> timeCD;
        SaGameConfig.GetPetCareLevelupInfo(out exps, out timeCD);

        exp_l = GetUserPetToolEXP();
        level = GetUserPetToolLevel();
        int remainEXP;
        // Each pass spends exps[level] to advance one level while the experience covers it.
        // Example: level 1, 35 experience, and costs 10, 20 and 30 for levels 1 to 3. The player
        // reaches level 3 with 5 experience left, and exp_r is 30. An exact cost leaves 0 and ends
        // the loop. exps and timeCD need entries for every level reached.
        do
        {
            remainEXP = exp_l;
            remainEXP -= exps[level];
            if (remainEXP >= 0)
            {
                level++;
                exp_l = remainEXP;
                // The callback receives the cooldown of the new level, since level has already
                // been increased.
                UITaskPetPrizes.Current.OnPetLevelUp(timeCD[level]);
            }
        } while (remainEXP > 0);

        exp_r = exps[level];

        // The final level and leftover experience are saved. This applies any pending level-ups,
        // so calling this method changes stored data.
        SetUserPetToolEXP(exp_l);
        SetUserPetToolLevel(level);
    }

    public int GetWheelCoolDown()
    {
        List<int> exps;
        List<int> timeCD;
        SaGameConfig.GetPetCareLevelupInfo(out exps, out timeCD);

        int level = GetUserPetToolLevel();
        // This looks up the stored level directly without applying pending experience. Its result
        // can lag until GetUserPetToolData has run.
        return timeCD[level];
    }

    public void SetUserPetToolLevel(int value = 1)
    {
        string keyStr = "UserPetToolLevel";
        PlayerPrefs.SetInt(keyStr, value);
        SaAppMgr.SavePrefs();
    }
    public int GetUserPetToolLevel()
    {
        string keyStr = "UserPetToolLevel";
        // The tool level defaults to 1 when never stored.
        return PlayerPrefs.GetInt(keyStr, 1);
    }

    public bool bIsUserPetTools(int toolId)
    {
        // The chosen pet id is used as the first key number, matching SetUserUsePetTool when it is
        // given that pet id.
        return GetUserPetToolIsUsed(GetCurrentChoicePetId(), toolId);
    }

    /// <summary>
    /// 获取当前栏目 的可用道具数量
    /// </summary>
    /// <param name="gameCategory"></param>
    public int GetToolsNumByCategory(GameCategoryModel gameCategory)
    {
        int num = 0;
        int maxLevel = getMaxStageLevel();
        // This uses the tool levels of the chosen pet's stage and the items of the given category.
        List<BrLevelData> dataList = UIDatasMgr.GetInstance().GetAllLevelWithToolByStage(GetCurrentChoicePetId());
        List<GameItemModel> list = UIDatasMgr.GetInstance().GetAllGameItemsByCategory(gameCategory);

        foreach (var item in list)
        {
            // Items whose matching level has tool 0 are skipped.
            BrLevelData numData = dataList.Find(delegate (BrLevelData x) { return x.tool.Equals(item.id); });
            if (numData.tool != 0)
            {
                // The first item whose level lies beyond the highest reached level ends the count.
                // Items after it are not checked, so the list order affects the result.
                if(numData.levelId > maxLevel)
                {
                    return num;
                }

                if (!bIsUserPetTools(item.id))
                {
                    num++;
                }
            }
        }
        
        return num;
    }

    /// <summary>
    /// 获取当前栏目 的可用道具数量
    /// </summary>
    /// <param name="stage"></param>
    public int GetToolsNumByPetId(int stage)
    {
        int num = 0;
        int maxLevel = getMaxStageLevel();

        List<BrLevelData> dataList = UIDatasMgr.GetInstance().GetAllLevelWithToolByStage(stage);

        foreach (var item in dataList)
        {
            // A tool counts only when its level has been reached and it is not marked used for
            // this stage.
            if (!GetUserPetToolIsUsed(stage, item.tool) && item.levelId <= maxLevel)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// 挑战失败时，减少一颗心
    /// </summary>
    public void ReduceOneHeart()
    {
        if (!bUnlimitedLivesType())
        {
            // One heart is taken unless lives are unlimited. The result is recorded so a later win
            // can return it.
            reducedHeart = 1;
        }
        else
        {
            reducedHeart = 0;
        }

        if (reducedHeart > 0)
        {
            // The count is taken from SaGameData.ShareInstance.Hearts, not PlayerPrefs. SetHeart
            // then clamps a result below 0 to 0 and refreshes the UI.
            SetHeart(SaGameData.ShareInstance.Hearts - reducedHeart);
        }
    }

    /// <summary>
    /// 挑战胜利了，加一颗心回来
    /// </summary>
    public void WinAddOneHeart()
    {
        if (reducedHeart > 0)
        {
            // SetHeart is called without its limit here, so the return is not capped at 5.
            // reducedHeart is left unchanged, because only ReduceOneHeart sets it.
            SetHeart(SaGameData.ShareInstance.Hearts + reducedHeart);
        }
    }

    /// <summary>
    /// 设置某道具是否已经显示出来
    /// </summary>
    /// <param name="toolIndex"></param>
    /// <param name="guidanced"></param> 
    public void SetGuidancedTool(int toolIndex, bool guidanced)
    {
        // The key embeds the tool index. Example: index 2 gives "GameTaskTool_2Guidanced".
        string keyName = "GameTaskTool_" + toolIndex + "Guidanced";
        PlayerPrefs.SetInt(keyName, guidanced ? 1 : 0);
        SaAppMgr.SavePrefs();
    }
    public bool GetGuidancedTool(int toolIndex)
    {
        string keyName = "GameTaskTool_" + toolIndex + "Guidanced";
        return PlayerPrefs.GetInt(keyName, 0) == 1 ? true : false;
    }

    public void SetMapIsEnterFromStart(bool b)
    {
        mapIsEnterFromStart = b;
    }
    public bool GetMapIsEnterFromStart()
    {
        return mapIsEnterFromStart;
    }

    public bool GetIsUnlockMapRoll()
    {
        string keyName = "IsUnlockMapRoll";
        return PlayerPrefs.GetInt(keyName, 0) == 1 ? true : false;
    }
    public void SetUnlockMapRoll()
    {
        // The flag can only be set to 1 here, and nothing in this class clears it.
        string keyName = "IsUnlockMapRoll";
        PlayerPrefs.SetInt(keyName, 1);
        SaAppMgr.SavePrefs();
    }

    ///////////////////
    /// 视频点击送生命相关
    ///////////////////
    public static void SetNextTimeStartVideoGetLives()
    {
        DateTime t = DG.Utils.ConvertFromLocalTimestamp(SaLocalTime.Current.GetNowTime);
        // The configured interval is multiplied by 60 and then by 60 again, so it is counted in
        // hours. Example: an interval of 2 adds 7200 seconds.
        int lastSecond = SaGameConfig.GetLivesOfVideoInterval() * 60;
        t = t.AddSeconds(lastSecond * 60);
        double stamp = DG.Utils.ConvertToLocalTimestamp(t);
        // The next allowed time is stored as the text of a local timestamp. The getter returns an
        // empty string until this has run.
        PlayerPrefs.SetString("KeyVideoGetLive", stamp.ToString());
        SaAppMgr.SavePrefs();
    }
    public static string GetNextTimeStartVideoGetLives()
    {
        return PlayerPrefs.GetString("KeyVideoGetLive");
    }

    public static void SetTodayVideoGetLivesTimes(int times)
    {
        PlayerPrefs.SetInt("KeyVideoGetLiveTimes", times);
        SaAppMgr.SavePrefs();
    }

    public static int GetTodayVideoGetLivesTimes()
    {
        return PlayerPrefs.GetInt("KeyVideoGetLiveTimes", 0);
    }

    public static void SetTodayVideoGetLivesStamp()
    {
        double nowTimeStamp = SaLocalTime.Current.GetNowTime;
        // The current local timestamp is stored as text, which lets callers tell which day the
        // daily video count belongs to.
        PlayerPrefs.SetString("KeyVideoGetLiveStamp", nowTimeStamp.ToString());
        SaAppMgr.SavePrefs();
    }

    public static string GetTodayVideoGetLivesStamp()
    {
        return PlayerPrefs.GetString("KeyVideoGetLiveStamp");
    }

    public static void SetNextTimeStartMessageGetLives()
    {
        DateTime t = DG.Utils.ConvertFromLocalTimestamp(SaLocalTime.Current.GetNowTime);
        // This uses the same hour-based arithmetic as the video timer, but with the messenger
        // interval and its own key.
        int lastSecond = SaGameConfig.GetLivesOfMessengerInterval() * 60;
        t = t.AddSeconds(lastSecond * 60);
        double stamp = DG.Utils.ConvertToLocalTimestamp(t);
        PlayerPrefs.SetString("KeyMessageGetLive", stamp.ToString());
        SaAppMgr.SavePrefs();
    }
    public static string GetNextTimeStartMessageGetLives()
    {
        return PlayerPrefs.GetString("KeyMessageGetLive");
    }

    public static void SetTodayMessageGetLivesTimes(int times)
    {
        PlayerPrefs.SetInt("KeyMessageGetLiveTimes", times);
        SaAppMgr.SavePrefs();
    }

    public static int GetTodayMessageGetLivesTimes()
    {
        return PlayerPrefs.GetInt("KeyMessageGetLiveTimes", 0);
    }

    public static void SetTodayMessageGetLivesStamp()
    {
        double nowTimeStamp = SaLocalTime.Current.GetNowTime;
        PlayerPrefs.SetString("KeyMessageGetLiveStamp", nowTimeStamp.ToString());
        SaAppMgr.SavePrefs();
    }

    public static string GetTodayMessageGetLivesStamp()
    {
        return PlayerPrefs.GetString("KeyMessageGetLiveStamp");
    }

    public void SetPlayMode(BrPlayModel mode)
    {
        // The enum is stored as its integer value, and it reads back as mode 1 when unset.
        int iMode = (int)mode;
        PlayerPrefs.SetInt("UserPlayMode", iMode);
        SaAppMgr.SavePrefs();
    }

    public BrPlayModel GetPlayMode()
    {
        return (BrPlayModel)PlayerPrefs.GetInt("UserPlayMode", 1);
    }

    public void SetCurrentClassicMode(SaClassicModel classicMode)
    {
        int iMode = (int)classicMode;
        PlayerPrefs.SetInt("CurrentClassicMode", iMode);
        SaAppMgr.SavePrefs();  
    }
    public SaClassicModel GetCurrentClassicMode()
    {
        // The classic mode defaults to the enum value 2 when unset.
        return (SaClassicModel)PlayerPrefs.GetInt("CurrentClassicMode", 2);
    }

    public bool IsEnterGameScene = false;

    #region 解锁动效播放

    /// <summary>
    /// These flags are static and not persisted, so they go back to false when the process
    /// restarts.
    /// </summary>
    public static bool needShowFullAtGameEnd = false;
    
    public static bool showFullAtGameEnd = false;

  public static bool isRebornByVideo = false;
  #endregion
}
