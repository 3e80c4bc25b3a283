/*
 * Maps fixed keys to text strings held in the dictionary returned by
 * UIDatasMgr.GetInstance().GetPushInfo(), with one static method per key. Each method fetches the
 * dictionary again on every call and reads one entry with the indexer. A missing key therefore
 * throws KeyNotFoundException rather than yielding null; nothing is cached here. Except for
 * PushIdle10min, each method's key is spelled exactly like its own name. A new text needs both a
 * dictionary key and a matching method.
 */
using System.Collections.Generic;


    public class PushInfo
    {
        /// <summary>
        /// Builds a new three-element array on each call from PushIdle10min1, PushIdle10min2 and
        /// PushIdle10min3, in that order, so index 0 holds the text stored under the key ending in
        /// 1. All three keys must exist. If the second is missing, the call throws after filling
        /// only index 0 and no array is returned.
        /// </summary>
        public static string[] PushIdle10min()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            string[] idles = new string[3];
            idles[0] =  data["PushIdle10min1"];
            idles[1] = data["PushIdle10min2"];
            idles[2] = data["PushIdle10min3"];
            return idles;
        }

        /// <summary>
        /// Returns the string under PushDailyBonus exactly as stored, with no fallback text.
        /// </summary>
        public static string PushDailyBonus()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDailyBonus"];
        }

        /// <summary>
        /// The lookup happens at call time, so PushRecover only has to be present when this runs,
        /// not when the class is first touched.
        /// </summary>
        public static string PushRecover()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushRecover"];
        }

        /// <summary>
        /// This and the getters down to PushPandaChemist each read one entry keyed by an animal and
        /// a role name.
        /// </summary>
        public static string PushDogRacing()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDogRacing"];
        }

        public static string PushDogAircraft()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDogAircraft"];
        }

        /// <summary>
        /// Same direct read as its neighbours; the key is PushCatChef.
        /// </summary>
        public static string PushCatChef()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCatChef"];
        }

        public static string PushCatMining()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCatMining"];
        }

        /// <summary>
        /// Reads PushTigerMagician; like every getter here it fetches the dictionary anew instead
        /// of sharing one lookup.
        /// </summary>
        public static string PushTigerMagician()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushTigerMagician"];
        }

        public static string PushTigerCaptain()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushTigerCaptain"];
        }

        /// <summary>
        /// Reads PushRabbitCourier with the same indexer access, so it throws when the key is
        /// absent.
        /// </summary>
        public static string PushRabbitCourier()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushRabbitCourier"];
        }

        public static string PushRabbitExplorer()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushRabbitExplorer"];
        }

        /// <summary>
        /// Reads PushPandaDoctor; its partner PushPandaChemist is a separate key and a separate
        /// lookup.
        /// </summary>
        public static string PushPandaDoctor()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushPandaDoctor"];
        }

        public static string PushPandaChemist()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushPandaChemist"];
        }
        /// <summary>
        /// Returns the PushDonut entry; the share texts for the same subject come from
        /// ShareDonutTitle and ShareDonutContent.
        /// </summary>
        public static string PushDonut()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDonut"];
        }

        /// <summary>
        /// Returns the PushDiamond entry, paired with ShareDiamondTitle and ShareDiamondContent
        /// further down.
        /// </summary>
        public static string PushDiamond()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDiamond"];
        }

        /// <summary>
        /// Collect texts come in pairs, a base key and an End key, and each is read on its own; a
        /// caller that wants both makes two dictionary fetches.
        /// </summary>
        public static string PushCollectBomb()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectBomb"];
        }

        /// <summary>
        /// Reads PushCollectBombEnd independently of PushCollectBomb, so either can be present
        /// without the other until it is requested.
        /// </summary>
        public static string PushCollectBombEnd()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectBombEnd"];
        }

        /// <summary>
        /// Base text for the star collection; its End counterpart follows.
        /// </summary>
        public static string PushCollectStar()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectStar"];
        }

        public static string PushCollectStarEnd()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectStarEnd"];
        }

        /// <summary>
        /// Base text for the candy collection; PushCollectCandyEnd is read by the next method.
        /// </summary>
        public static string PushCollectCandy()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectCandy"];
        }

        public static string PushCollectCandyEnd()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushCollectCandyEnd"];
        }

        /// <summary>
        /// Reads PushPetGift with no transformation of the stored string.
        /// </summary>
        public static string PushPetGift()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushPetGift"];
        }

        /// <summary>
        /// The two classic getters read PushClassicTime and PushClassicDrop as separate keys.
        /// </summary>
        public static string PushClassicTime()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushClassicTime"];
        }

        public static string PushClassicDrop()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushClassicDrop"];
        }

        /// <summary>
        /// Reads PushSevenChests directly.
        /// </summary>
        public static string PushSevenChests()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushSevenChests"];
        }

        /// <summary>
        /// Reads PushDrawCards directly.
        /// </summary>
        public static string PushDrawCards()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushDrawCards"];
        }

        /// <summary>
        /// Reads PushTermlyBooster; it is the last Push key before the Share texts.
        /// </summary>
        public static string PushTermlyBooster()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["PushTermlyBooster"];
        }

        /// <summary>
        /// Share texts come in Title and Content pairs, each fetched by its own call, so showing a
        /// full share needs two lookups.
        /// </summary>
        public static string ShareChapterTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareChapterTitle"];
        }

        public static string ShareChapterContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareChapterContent"];
        }

        /// <summary>
        /// Crown share pair: this title and ShareCrownContent below.
        /// </summary>
        public static string ShareCrownTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCrownTitle"];
        }

        public static string ShareCrownContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCrownContent"];
        }

        /// <summary>
        /// Cross share pair: this title and ShareCrossContent below.
        /// </summary>
        public static string ShareCrossTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCrossTitle"];
        }

        public static string ShareCrossContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCrossContent"];
        }

        /// <summary>
        /// Daily bonus share title, separate from the PushDailyBonus key above.
        /// </summary>
        public static string ShareDailyBonusTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDailyBonusTitle"];
        }

        public static string ShareDailyBonusContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDailyBonusContent"];
        }

        /// <summary>
        /// Spin share pair: title here, content in the next method.
        /// </summary>
        public static string ShareSpinTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareSpinTitle"];
        }

        public static string ShareSpinContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareSpinContent"];
        }

        /// <summary>
        /// Level share pair: title here, content next.
        /// </summary>
        public static string ShareLevelTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareLevelTitle"];
        }

        public static string ShareLevelContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareLevelContent"];
        }

        /// <summary>
        /// Star share pair, read as two separate keys.
        /// </summary>
        public static string ShareStarTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareStarTitle"];
        }

        public static string ShareStarContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareStarContent"];
        }

        /// <summary>
        /// The messenger share has three keys, title, content and button, where the other shares
        /// have only two.
        /// </summary>
        public static string ShareMessengerTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareMessengerTitle"];
        }

        public static string ShareMessengerContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareMessengerContent"];
        }

        /// <summary>
        /// Button text that only the messenger share provides.
        /// </summary>
        public static string ShareMessengerButton()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareMessengerButton"];
        }

        /// <summary>
        /// Bomb share pair, matching the PushCollectBomb texts by subject.
        /// </summary>
        public static string ShareCollectBombTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCollectBombTitle"];
        }

        public static string ShareCollectBombContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCollectBombContent"];
        }

        /// <summary>
        /// Candy share pair, matching the PushCollectCandy texts by subject.
        /// </summary>
        public static string ShareCollectCandyTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCollectCandyTitle"];
        }

        public static string ShareCollectCandyContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareCollectCandyContent"];
        }

        /// <summary>
        /// Donut share pair, read by two separate calls.
        /// </summary>
        public static string ShareDonutTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDonutTitle"];
        }

        public static string ShareDonutContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDonutContent"];
        }

        /// <summary>
        /// Diamond share pair, the last two keys this class reads.
        /// </summary>
        public static string ShareDiamondTitle()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDiamondTitle"];
        }

        public static string ShareDiamondContent()
        {
            Dictionary<string, string> data = UIDatasMgr.GetInstance().GetPushInfo();
            return data["ShareDiamondContent"];
        }
    }
