/*
 * Loads in-app purchase offers from JSON text assets into typed lists, builds the shop and sale
 * lists from them, and settles finished purchases. A purchase in progress is queued with
 * AddPurchasingIAP, which rewrites the whole pending list to iap.dat. OnIapPurchased later matches
 * the store's product id against that list, grants coins or props, reports stats, raises
 * eventPurchaseSuccessed and removes the entry. Store prices arrive as a JSON string through
 * OnIabValidateFinished, are kept in PlayerPrefs and are parsed lazily into a dictionary.
 * Everything is reached through one lazily created instance, whose constructor reads the
 * pending-purchase file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Root object written to and read from iap.dat; the binder below accepts it as a top-level type.
/// </summary>
[Serializable]
public class UIAllIAPDatas
{
    public List<UIIAPData> datas = new List<UIIAPData>();
}

/// <summary>
/// IAP 数据
/// </summary>
[Serializable]
public class UIIAPData
{
    /// <summary>
    /// Read from the "no" key; the new-player bought flags in PlayerPrefs are keyed by this number.
    /// </summary>
    public int no;

    public float price;//介格
    public bool limitTimes;
    /// <summary>
    /// The loaders fill this from the "googleIapId" key, and OnIapPurchased matches store callbacks
    /// against it by string equality.
    /// </summary>
    public string iapId;//iapId Apple
    /// <summary>
    /// No loader here sets this, so it keeps its default unless a caller sets it before queuing the
    /// entry; OnIapPurchased passes it to every stats call.
    /// </summary>
    public SaStaIapPageId pageId;
}

/// <summary>
/// 普通IAP 数据
/// </summary>
[Serializable]
public class UIIAPDataNormal : UIIAPData
{
    public int coinNum;//购买能获得的金币数
    public string icon;//Resources中的Icon名，“coin0”之类的
}

/// <summary>
/// 新手IAP 数据
/// </summary>
[Serializable]
public class UIIAPDataNewPlayer : UIIAPData
{
    public string icon;
    public int coin;//基本金币数
    public string description;//描述显示文本，带颜色标记 
    /// <summary>
    /// Parallel to toolsNums: entry j of each list describes one reward, so both lists must stay
    /// the same length because OnIapPurchased indexes them together.
    /// </summary>
    public List<BrPropId> toolsTypes;
    public List<int> toolsNums;
    public int percent;//折扣
    /// <summary>
    /// Key that GetIAPDataNewPlayerByPriceIndex matches to pick a catalogue entry for sale
    /// packages.
    /// </summary>
    public int priceIndex;
}

/// <summary>
/// 终极IAP 数据
/// </summary>
[Serializable]
public class UIIAPDataGoldReserve : UIIAPData
{
    public int coinNum;
    public string description;//描述显示文本，带颜色标记	
}


/// <summary>
/// 月卡IAP 数据
/// </summary>
[Serializable]
public class UIMonthCardData : UIIAPData
{
    public string description;//描述显示文本，带颜色标记	
    public int everyDayCoinNum;
    public int allDays;
    public int remainDays;
    public int percent;
    public int priceIndex;
}

/// <summary>
/// 至尊礼包IAP 数据
/// </summary>
[Serializable]
public class SupremeBundleData : UIIAPData
{
    /// <summary>
    /// Wraps two sale tiers, indices 0 and 1, into one shop entry; OnIapPurchased grants nothing
    /// for this type itself.
    /// </summary>
    public List<UIIAPDataNewPlayer> supremeBundleDatas;
}

/// <summary>
/// IAP 数据管理器
/// </summary>
public class UIIAPDataMgr
{
    //文本文件决定这些List 已经载入时的顺序，不能运行时改变收尾位置
    private List<UIIAPDataNormal> allIapNormalDatas;
    private List<UIIAPDataNewPlayer> allIapNewPlayerDatas;
    private List<UIIAPDataGoldReserve> allIapGoldReserveDatas;
    private List<UIMonthCardData> allMonthCardDatas;
    /// <summary>
    /// Pending purchases, newest first, mirrored to iap.dat after every add or remove.
    /// </summary>
    private UIAllIAPDatas purchasingIAPs;

    /// <summary>
    /// Product id to price string; null until a stored price list parses, and null also marks that
    /// ValidateIAPIds still has to fetch prices.
    /// </summary>
    private Dictionary<string, string> allIapPrices;
    /// <summary>
    /// Set while a native price request is outstanding, so ValidateIAPIds does not send a second
    /// one.
    /// </summary>
    private bool iapIsValidating;

    /// <summary>
    /// Only stored and returned by the two panel methods below.
    /// </summary>
    private bool isBuyIAPNewPlayerPanel;

    private static UIIAPDataMgr instance = null;
    /// <summary>
    /// No locking, so the first call must come from a single thread; that first call also reads
    /// iap.dat through the constructor.
    /// </summary>
    public static UIIAPDataMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new UIIAPDataMgr();
        }

        return instance;
    }

    public UIIAPDataMgr()
    {
        // Exceptions from deserialising the cache are not caught here, so they propagate out of
        // GetInstance.
        LoadCachedPurchasingDatas();
    }

    public delegate void EventDelegate(UIIAPData iapData);
    /// <summary>
    /// Raised by OnIapPurchased with the matched pending record, before that record is removed from
    /// the list and the file.
    /// </summary>
    public event EventDelegate eventPurchaseSuccessed;

    /// <summary>
    /// 只允许缓存文件中出现 IAP 数据相关的类型
    /// </summary>
    private sealed class PurchasingDataBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves each type named in the stream and throws for any type that fails IsAllowed,
        /// which aborts the whole Deserialize call.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in iap.dat: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays are checked by their element type, because a serialised List<T> carries its
            // items as a T[].
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            // List<> passes only if its element type does: List<BrPropId> passes through BrPropId,
            // while List<object> fails because object matches none of the rules below.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsAllowed(type.GetGenericArguments()[0]);
            }
            // Besides the container cases, only primitives, string, the two listed enums, the
            // wrapper class and UIIAPData or any subclass of it are accepted.
            return type.IsPrimitive
                || type == typeof(string)
                || type == typeof(SaStaIapPageId)
                || type == typeof(BrPropId)
                || type == typeof(UIAllIAPDatas)
                || typeof(UIIAPData).IsAssignableFrom(type);
        }
    }

    /// <summary>
    /// 新手IAP Data 都是小数据量，get 不成功也会置空不能重复create实例
    /// </summary>
    private List<UIIAPDataNewPlayer> GetAllNewPlayerIapDatas()
    {
        if (allIapNewPlayerDatas == null)
        {
            allIapNewPlayerDatas = new List<UIIAPDataNewPlayer>();
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("NewPlayerIAPData");
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                JsonData jsonDatas = JsonMapper.ToObject(strData);
                if (jsonDatas.IsArray)
                {
                    for (int i = 0; i < jsonDatas.Count; i++)
                    {
                        JsonData jsonData = jsonDatas[i];
                        UIIAPDataNewPlayer iapData = new UIIAPDataNewPlayer();

                        iapData.no = JsonHelper.GetInt(jsonData, "no", 0);
                        iapData.price = JsonHelper.GetFloat(jsonData, "price", 0);
                        iapData.icon = JsonHelper.GetString(jsonData, "icon", null);
                        iapData.description = JsonHelper.GetString(jsonData, "description", null);
                        iapData.percent = JsonHelper.GetInt(jsonData, "discount", 0);
                        iapData.iapId = JsonHelper.GetString(jsonData, "googleIapId", null);
                        iapData.priceIndex = JsonHelper.GetInt(jsonData, "priceIndex", 0);
                        // Always true for a freshly constructed object, so the tool slots are read
                        // for every entry.
                        if (iapData.toolsTypes == null)
                        {
                            iapData.toolsTypes = new List<BrPropId>();
                            iapData.toolsNums = new List<int>();
                            // Reads at most seven slots, prup1/num1 through prup7/num7, and stops
                            // at the first slot where both are 0. For example, prup1=3 and num1=5
                            // with prup2 and num2 absent gives one reward, and any later slots are
                            // ignored even if they are filled.
                            for (int index = 0; index != 7; index++)
                            {
                                string propIdKey = "prup" + (index + 1);
                                BrPropId propId = (BrPropId)JsonHelper.GetInt(jsonData, propIdKey, 0);
                                string propNumKey = "num" + (index + 1);
                                int propNum = JsonHelper.GetInt(jsonData, propNumKey, 0);
                                // A slot is kept when only one of its two values is set, so an id
                                // of 0 can appear with a nonzero count.
                                if ((int)propId != 0 || propNum != 0)
                                {
                                    iapData.toolsTypes.Add(propId);
                                    iapData.toolsNums.Add(propNum);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        allIapNewPlayerDatas.Add(iapData);
                    }
                }
            }
        }
        return allIapNewPlayerDatas;
    }

    /// <summary>
    /// 终极IAP Data 都是小数据量，get 不成功也会置空不能重复create实例
    /// </summary>
    private List<UIIAPDataGoldReserve> GetAllGoldReserveIapDatas()
    {
        if (allIapGoldReserveDatas == null)
        {
            // The list is assigned before the asset is read, so empty text or a non-array JSON
            // leaves an empty list cached; later calls return it without reloading.
            allIapGoldReserveDatas = new List<UIIAPDataGoldReserve>();
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("GoldReserveIAPData");
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                JsonData jsonDatas = JsonMapper.ToObject(strData);
                if (jsonDatas.IsArray)
                {
                    for (int i = 0; i < jsonDatas.Count; i++)
                    {
                        JsonData jsonData = jsonDatas[i];
                        UIIAPDataGoldReserve iapData = new UIIAPDataGoldReserve();

                        iapData.no = JsonHelper.GetInt(jsonData, "no", 0);
                        iapData.coinNum = JsonHelper.GetInt(jsonData, "coinnum", 0);
                        iapData.price = JsonHelper.GetFloat(jsonData, "price", 0);
                        iapData.description = JsonHelper.GetString(jsonData, "description", null);
                        iapData.iapId = JsonHelper.GetString(jsonData, "googleIapId", null);

                        allIapGoldReserveDatas.Add(iapData);
                    }
                }
            }
        }
        return allIapGoldReserveDatas;
    }

    /// <summary>
    /// 普通IAP Data 都是小数据量，get 不成功也会置空不能重复create实例
    /// </summary>
    private List<UIIAPDataNormal> GetAllNormalIapDatas()
    {
        if (allIapNormalDatas == null)
        {
            allIapNormalDatas = new List<UIIAPDataNormal>();
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("NormalIAPData");
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                JsonData jsonDatas = JsonMapper.ToObject(strData);
                if (jsonDatas.IsArray)
                {
                    for (int i = 0; i < jsonDatas.Count; i++)
                    {
                        JsonData jsonData = jsonDatas[i];
                        UIIAPDataNormal iapData = new UIIAPDataNormal();

                        iapData.no = JsonHelper.GetInt(jsonData, "no", 0);
                        iapData.coinNum = JsonHelper.GetInt(jsonData, "coinnum", 0);
                        iapData.price = JsonHelper.GetFloat(jsonData, "price", 0);
                        iapData.icon = JsonHelper.GetString(jsonData, "icon", null);
                        iapData.iapId = JsonHelper.GetString(jsonData, "googleIapId", null);

                        allIapNormalDatas.Add(iapData);
                    }
                }
            }
        }
        return allIapNormalDatas;
    }

    /// <summary>
    /// 月卡IAP Data 都是小数据量，get 不成功也会置空不能重复create实例
    /// </summary>
    private List<UIMonthCardData> GetAllMonthCardDatas()
    {
        if (allMonthCardDatas == null)
        {
            allMonthCardDatas = new List<UIMonthCardData>();
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("MonthCardData");
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                JsonData jsonDatas = JsonMapper.ToObject(strData);
                if (jsonDatas.IsArray)
                {
                    for (int i = 0; i < jsonDatas.Count; i++)
                    {
                        JsonData jsonData = jsonDatas[i];
                        UIMonthCardData iapData = new UIMonthCardData();
                        iapData.no = JsonHelper.GetInt(jsonData, "no", 0);
                        iapData.description = JsonHelper.GetString(jsonData, "description", null);
                        iapData.everyDayCoinNum = JsonHelper.GetInt(jsonData, "perdaycoin", 0);
                        iapData.allDays = JsonHelper.GetInt(jsonData, "alldays", 0);
                        // remainDays is copied straight from the asset; nothing in this class
                        // counts it down.
                        iapData.remainDays = JsonHelper.GetInt(jsonData, "remaindays", 0);
                        iapData.price = JsonHelper.GetFloat(jsonData, "price", 0);
                        iapData.percent = JsonHelper.GetInt(jsonData, "discount", 0);
                        iapData.iapId = JsonHelper.GetString(jsonData, "googleIapId", null);
                        iapData.priceIndex = JsonHelper.GetInt(jsonData, "priceIndex", 0);
                        allMonthCardDatas.Add(iapData);
                    }
                }
            }
        }
        return allMonthCardDatas;
    }

    /// <summary>
    /// 获取商城上所有显示的IAP
    /// </summary>
    public List<UIIAPData> GetAllIapDatas()
    {
        // The result starts with the normal entries, in asset order; the entries added after them
        // depend on the build.
        List<UIIAPData> allIapDatas = new List<UIIAPData>();//icon必须有icon，否则就不会显示	

        foreach (UIIAPDataNormal data in GetAllNormalIapDatas())
        {
            allIapDatas.Add(data);
        }

        // Audited builds add gold-reserve and new-player entries. Other builds add month cards,
        // and only while the VIP card is active.
        if (SaGameConfig.GetISAuditedVersion())
        {
            if (GetShowGoldReserveIAP())
            {
                foreach (UIIAPDataGoldReserve data in GetAllGoldReserveIapDatas())
                {
                    allIapDatas.Add(data);
                }
            }

            // When new-player offers are shown, every entry is listed. Otherwise only the first
            // entry is listed, and only while its no is not flagged as bought. Index 0 throws if
            // the catalogue is empty.
            if (GetShowNewPlayerIAP())
            {
                foreach (UIIAPDataNewPlayer data in GetAllNewPlayerIapDatas())
                {
                    allIapDatas.Add(data);
                }
            }
            else
            {
                UIIAPDataNewPlayer newPlayerIAP = GetAllNewPlayerIapDatas()[0];
                if (!GetNewPlayerIAPIsBuy(newPlayerIAP.no))
                {
                    allIapDatas.Add(newPlayerIAP);
                }
            }
        }
        else
        {
            if (UIVIPCard.Current.GetIsActive())
            {
                foreach (UIMonthCardData data in GetAllMonthCardDatas())
                {
                    allIapDatas.Add(data);
                }
            }
        }

        return allIapDatas;
    }

    /// <summary>
    /// 获取促销IAP
    /// </summary>
    public List<UIIAPData> GetAllSaleData()
    {
        // Order is month cards, then the new-player sale package, then one supreme bundle wrapper;
        // each part depends on its own sale flag.
        List<UIIAPData> allIapDatas = new List<UIIAPData>();//icon必须有icon，否则就不会显示	


        if (UIVIPCard.Current.GetHasIAPSaleShow())
        {
            foreach (UIMonthCardData data in GetAllMonthCardDatas())
            {
                allIapDatas.Add(data);
            }
        }

        if (UITaskIAPSale.Current.GetHasIAPSale())
        {
            UIIAPDataNewPlayer newPlayerPackage = GetNewPlayerPackageIAP();
            allIapDatas.Add(newPlayerPackage);
        }

        if (UITaskIAPTop.Current.GetHasIAPSale())
        {
            // Both tiers are fresh copies from GetIAPDataNewPlayerByPriceIndex, so filling them in
            // does not alter the cached catalogue.
            UIIAPDataNewPlayer newPlayerPackage1 = GetSupremeBundle(0);
            UIIAPDataNewPlayer newPlayerPackage2 = GetSupremeBundle(1);
            List<UIIAPDataNewPlayer> list = new List<UIIAPDataNewPlayer>();
            list.Add(newPlayerPackage1);
            list.Add(newPlayerPackage2);
            SupremeBundleData temp = new SupremeBundleData();
            temp.supremeBundleDatas = list;
            allIapDatas.Add(temp);
        }

        return allIapDatas;
    }

    /// <summary>
    /// 获取新手礼包IAP
    /// </summary>
    public UIIAPDataNewPlayer GetNewPlayerPackageIAP()
    {
        int discount;
        int priceIndex;
        List<int> types;
        List<int> nums;

        UITaskIAPSale.Current.GetIAPSaleInfo(out discount, out priceIndex, out types, out nums);
        // Starts from the catalogue entry whose priceIndex matches the sale's, then overlays the
        // discount and rewards. Tool ids arrive as ints and are cast to BrPropId one by one.
        UIIAPDataNewPlayer newPlayerPackage = GetIAPDataNewPlayerByPriceIndex(priceIndex);
        newPlayerPackage.percent = discount;
        newPlayerPackage.toolsTypes = new List<BrPropId>();
        foreach (var temp in types)
        {
            newPlayerPackage.toolsTypes.Add((BrPropId)temp);
        }
        newPlayerPackage.toolsNums = new List<int>();
        // toolsNums ends up holding the nums list returned by the sale info itself. Types and nums
        // should have equal counts, because OnIapPurchased reads both lists at the same index.
        newPlayerPackage.toolsNums = nums;
        return newPlayerPackage;
    }

    /// <summary>
    /// 获取至尊礼包IAP
    /// </summary>
    public UIIAPDataNewPlayer GetSupremeBundle(int index)
    {
        int discount;
        int priceIndex;
        List<int> types;
        List<int> nums;
        // Built the same way as GetNewPlayerPackageIAP, but the sale info comes from UITaskIAPTop
        // for the given tier; GetAllSaleData passes 0 and 1.
        UITaskIAPTop.Current.GetIAPSale1Info(index,out discount, out priceIndex, out types, out nums);
        UIIAPDataNewPlayer newPlayerPackage = GetIAPDataNewPlayerByPriceIndex(priceIndex);
        newPlayerPackage.percent = discount;
        newPlayerPackage.toolsTypes = new List<BrPropId>();
        foreach (var temp in types)
        {
            newPlayerPackage.toolsTypes.Add((BrPropId)temp);
        }
        newPlayerPackage.toolsNums = new List<int>();
        newPlayerPackage.toolsNums = nums;
        return newPlayerPackage;
    }

    /// <summary>
    /// 获取应急礼包IAP
    /// </summary>
    public UIIAPDataGoldReserve GetGoldReserveIAP()
    {
        // Only the first gold-reserve entry is returned; index 0 throws
        // ArgumentOutOfRangeException if the asset gave no entries.
        return GetAllGoldReserveIapDatas()[0];
    }

    /// <summary>
    /// 获取月卡礼包IAP
    /// </summary>
    public UIMonthCardData GetMonthCardData()
    {
        // Only the first month card is returned; index 0 throws if the asset gave no entries.
        return GetAllMonthCardDatas()[0];
    }

    /// <summary>
    /// 是否购买过新手礼包
    /// </summary>
    public bool GetNewPlayerIAPIsBuy(int id)
    {
        // The key is the prefix plus the entry's no, so no 3 reads NewPlayerIAPIsBuy_3. A missing
        // key reads as 0, and only the value 1 counts as bought.
        if (PlayerPrefs.GetInt("NewPlayerIAPIsBuy_" + id, 0) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否购买过应急礼包
    /// </summary>
    public bool GetGoldReserveIAPIsBuy()
    {
        // One global flag, not kept per entry, unlike the new-player flags.
        if (PlayerPrefs.GetInt("GoldReserveIAPIsBuy", 0) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// set newplaertIsBuy
    /// </summary>
    public void SetNewPlayerIAPIsBuy(int id)
    {
        // No PlayerPrefs.Save call follows, so the flag is only in memory until PlayerPrefs is
        // next saved.
        PlayerPrefs.SetInt("NewPlayerIAPIsBuy_" + id, 1);
    }

    /// <summary>
    /// set goldReserveIsBuy
    /// </summary>
    public void SetGoldReserveIAPIsBuy()
    {
        PlayerPrefs.SetInt("GoldReserveIAPIsBuy", 1);
    }

    /// <summary>
    /// 是否显示 新手礼包
    /// </summary>
    public bool GetShowNewPlayerIAP()
    {
        return true;
    }

    /// <summary>
    /// 是否显示 应急礼包
    /// </summary>
    public bool GetShowGoldReserveIAP()
    {
        return true;
    }

    /// <summary>
    /// 主界面进来时，提前加载显示要用到的文件
    /// </summary>
    public void PreloadAllDatas()
    {
        GetAllNewPlayerIapDatas();
        // Fills only the new-player and normal caches; gold-reserve and month-card lists still
        // load on first use.
        GetAllNormalIapDatas();
    }

    /// <summary>
    /// 购买界面：是否是新手礼包
    /// </summary>
    public bool IsBuyIAPNewPlayerPanel()
    {
        return isBuyIAPNewPlayerPanel;
    }

    /// <summary>
    /// 购买界面：设置是否是新手礼包
    /// </summary>
    public void SetBuyIAPNewPlayerPanel(bool isBuyPanel)
    {
        this.isBuyIAPNewPlayerPanel = isBuyPanel;
    }

    /// <summary>
    /// 获取IAPDataNewPlayer
    /// </summary>
    public UIIAPDataNewPlayer GetIAPDataNewPlayerByPriceIndex(int index)
    {
        // Returns a new object that copies only priceIndex, price, iapId and description from the
        // first match; icon, coin, tools and percent keep their defaults. With no match the result
        // is not null: it is an object with iapId null and priceIndex 0.
        UIIAPDataNewPlayer temp = new UIIAPDataNewPlayer();
        foreach (UIIAPDataNewPlayer data in GetAllNewPlayerIapDatas())
        {
            if (data.priceIndex == index)
            {
                temp.priceIndex = data.priceIndex;
                temp.price = data.price;
                temp.iapId = data.iapId;
                temp.description = data.description;
                break;
            }
        }
        return temp;
    }

    private void LoadCachedPurchasingDatas()
    {
        // Runs once per instance. A missing file, or a stream whose root deserialises to another
        // allowed type such as a lone UIIAPData, makes the as-cast yield null, and an empty list
        // is used instead.
        if (purchasingIAPs == null)
        {
            if (File.Exists(Application.persistentDataPath + "/iap.dat"))
            {
                BinaryFormatter cBF = new BinaryFormatter();
                // The binder must be set before Deserialize so that every type in the file is
                // checked.
                cBF.Binder = new PurchasingDataBinder();

                FileStream cFileStream = File.Open(Application.persistentDataPath + "/iap.dat", FileMode.Open);
                purchasingIAPs = cBF.Deserialize(cFileStream) as UIAllIAPDatas;
                cFileStream.Close();
            }

            if (purchasingIAPs == null)
            {
                purchasingIAPs = new UIAllIAPDatas();
            }
        }
    }

    /// <summary>
    /// New entries go to the front, so the list stays newest first. The whole list is then written
    /// out again, and File.Create truncates the previous iap.dat.
    /// </summary>
    public void AddPurchasingIAP(UIIAPData data)
    {
        if (purchasingIAPs.datas.Count == 0)
        {
            purchasingIAPs.datas.Add(data);
        }
        else
        {
            purchasingIAPs.datas.Insert(0, data);
        }

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/iap.dat");
        bf.Serialize(file, purchasingIAPs);
        file.Close();
    }

    /// <summary>
    /// UIIAPData defines no Equals, so Remove matches by reference: the caller must pass the
    /// instance held in the list, as OnIapPurchased does. The file is rewritten even when nothing
    /// was removed.
    /// </summary>
    public void RemovingPurchasingIAP(UIIAPData iapData)
    {
        purchasingIAPs.datas.Remove(iapData);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/iap.dat");
        bf.Serialize(file, purchasingIAPs);
        file.Close();
    }

    /// <summary>
    /// Order is normal, new-player, gold reserve, then month card. An entry without googleIapId
    /// adds null, and an id used by two entries is listed twice. Calling this also loads all four
    /// catalogues.
    /// </summary>
    public List<string> GetAllProductIDs()
    {
        List<string> pids = new List<string>();

        foreach (UIIAPDataNormal data in GetAllNormalIapDatas())
        {
            pids.Add(data.iapId);
        }

        foreach (UIIAPDataNewPlayer data in GetAllNewPlayerIapDatas())
        {
            pids.Add(data.iapId);
        }

        foreach (UIIAPDataGoldReserve data in GetAllGoldReserveIapDatas())
        {
            pids.Add(data.iapId);
        }

        foreach (UIMonthCardData data in GetAllMonthCardDatas())
        {
            pids.Add(data.iapId);
        }
        return pids;
    }

    public void OnIapPurchased(string iapId)
    {
        // UITasksMgr is notified before the id is matched, so it is notified even when no pending
        // record matches.
        UITasksMgr.GetInstance().OnPurchaseSuccessed();

        bool hasRemovedPurchasingIAP = false;
        // Only the first pending entry with an equal iapId is settled, and the loop breaks after
        // it; with no match nothing is granted or removed.
        for (int i = 0; i != purchasingIAPs.datas.Count; i++)
        {
            UIIAPData data = purchasingIAPs.datas[i];

            if (data.iapId == iapId)
            {
                if (hasRemovedPurchasingIAP)
                {
                    RemovingPurchasingIAP(data);
                    continue;
                }

                hasRemovedPurchasingIAP = true;

                // The type checks are separate ifs, but the classes are siblings, so at most one
                // branch grants. SupremeBundleData and a plain UIIAPData match none and are only
                // announced and removed.
                if (data is UIIAPDataNewPlayer)
                {
                    UIIAPDataNewPlayer newPlayerIAPData = (data as UIIAPDataNewPlayer);

                    BrProp[] props = new BrProp[newPlayerIAPData.toolsTypes.Count];
                    for (int j = 0; j != newPlayerIAPData.toolsTypes.Count; j++)
                    {
                        // Coin rewards go straight to the balance and other props go to
                        // SaUiRewardMgr. Every slot, coins included, is copied into props for the
                        // OnBuyGift report.
                        if (newPlayerIAPData.toolsTypes[j] == BrPropId.Coins)
                        {
                            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + newPlayerIAPData.toolsNums[j], true);
                        }
                        else
                        {
                            BrProp brProp = new BrProp
                            {
                                propId = newPlayerIAPData.toolsTypes[j],
                                propNum = newPlayerIAPData.toolsNums[j]
                            };
                            SaUiRewardMgr.Current.SaveLocalRewardProp(brProp);
                        }

                        props[j].propId = newPlayerIAPData.toolsTypes[j];
                        props[j].propNum = newPlayerIAPData.toolsNums[j];
                    }

                    // A FirstPayMaxLevel of 1 is replaced with the max stage level minus one, so a
                    // max level of 12 stores 11. Every branch repeats this check before its stats
                    // call.
                    if (SaStaRecord.FirstPayMaxLevel == 1)
                    {
                        SaStaRecord.FirstPayMaxLevel = UIUserDatasMgr.getMaxStageLevel() - 1;
                    }
                    SaStaRecord.OnBuyGift(
                        newPlayerIAPData.price,
                        newPlayerIAPData.percent,
                        props,
                        newPlayerIAPData.pageId,
                        UIUserDatasMgr.GetCurrentStageLevel());
                }

                if (data is UIIAPDataGoldReserve)
                {
                    UIIAPDataGoldReserve goldReserveIAPData = (data as UIIAPDataGoldReserve);
                    int coinNum = goldReserveIAPData.coinNum;
                    // Adds coinNum to the balance; the gold-reserve bought flag is not set in this
                    // method.
                    UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + coinNum, true);

                    if (SaStaRecord.FirstPayMaxLevel == 1)
                    {
                        SaStaRecord.FirstPayMaxLevel = UIUserDatasMgr.getMaxStageLevel() - 1;
                    }
                    SaStaRecord.OnPay(data.price, 21, DGSta.IapType.Dollars,
                        goldReserveIAPData.pageId, UIUserDatasMgr.GetCurrentStageLevel());
                }

                if (data is UIIAPDataNormal)
                {
                    UIIAPDataNormal normalIAPData = (data as UIIAPDataNormal);
                    int coinNum = normalIAPData.coinNum;
                    UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + coinNum, true);

                    if (SaStaRecord.FirstPayMaxLevel == 1)
                    {
                        SaStaRecord.FirstPayMaxLevel = UIUserDatasMgr.getMaxStageLevel() - 1;
                    }
                    SaStaRecord.OnPay(data.price, 20, DGSta.IapType.Dollars,
                        normalIAPData.pageId, UIUserDatasMgr.GetCurrentStageLevel());
                }

                // Month cards grant no coins in this method; only the stats call runs.
                if (data is UIMonthCardData)
                {
                    if (SaStaRecord.FirstPayMaxLevel == 1)
                    {
                        SaStaRecord.FirstPayMaxLevel = UIUserDatasMgr.getMaxStageLevel() - 1;
                    }
                    SaStaRecord.OnPay(data.price, 33, DGSta.IapType.Dollars,
                        data.pageId, UIUserDatasMgr.GetCurrentStageLevel());
                }

                if (eventPurchaseSuccessed != null)
                {
                    // Listeners see the record while it is still in purchasingIAPs; it is removed
                    // and the file rewritten immediately after.
                    eventPurchaseSuccessed.Invoke(data);
                }
                RemovingPurchasingIAP(data);
                break;
            }
        }
    }

    /// <summary>
    /// Parses the JSON object stored under IAPPrices into a map from product id to price string. A
    /// stored value of two characters or fewer, such as {}, is skipped and null is returned. Null
    /// also results when the JSON is not an object, and in those cases the parse is tried again on
    /// every call.
    /// </summary>
    private Dictionary<string, string> GetAllIapPrices()
    {
        if (allIapPrices == null)
        {
            string jsonPrices = PlayerPrefs.GetString("IAPPrices", null);
            if (jsonPrices != null && jsonPrices.Length > 2)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonPrices);
                if (jsonData != null && jsonData.IsObject)
                {
                    allIapPrices = new Dictionary<string, string>();
                    foreach (string pid in jsonData.Keys)
                    {
                        allIapPrices[pid] = JsonHelper.GetString(jsonData, pid, null);
                    }
                }
            }
        }
        return allIapPrices;
    }

    /// <summary>
    /// Falls back to defaultPrice when no price list has been stored yet or the id is absent; once
    /// prices exist, a null pid makes ContainsKey throw.
    /// </summary>
    public string GetIAPPriceOfProductId(string pid, string defaultPrice)
    {
        Dictionary<string, string> allPrices = GetAllIapPrices();
        if (allPrices != null && allPrices.ContainsKey(pid))
        {
            return allPrices[pid];
        }

        return defaultPrice;
    }

    /// <summary>
    /// Requests prices from the native side only when none are cached, no request is pending, and
    /// the max stage level is 3 or more.
    /// </summary>
    public void ValidateIAPIds()
    {
        if (GetAllIapPrices() != null)
        {
            return;
        }

        if (iapIsValidating)
        {
            return;
        }

        if (UIUserDatasMgr.getMaxStageLevel() > 2)
        {
            DDJni.ValidateIAPIds(GetInstance().GetAllProductIDs());
            // The flag is set after the request, so repeated calls before OnIabValidateFinished
            // are ignored.
            iapIsValidating = true;
        }
    }

    public void OnIabValidateFinished(string iapPrices)
    {
        // The flag is cleared first, so an empty or failed result still lets ValidateIAPIds send a
        // new request.
        iapIsValidating = false;
        if (iapPrices == null || iapPrices.Length <= 2)
        {
            return;
        }

        // Dropping the parsed dictionary makes the next GetAllIapPrices read PlayerPrefs again and
        // pick up the new string.
        allIapPrices = null;

        PlayerPrefs.SetString("IAPPrices", iapPrices);
        SaAppMgr.SavePrefs();
    }
}
