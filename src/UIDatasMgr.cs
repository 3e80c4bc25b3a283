/*
 * Loads the game's static UI tables from JSON text assets and serves them through one lazily
 * created shared instance. Each table getter parses its asset with LitJson on first call, maps the
 * columns into model objects and caches the result in a field, so later calls return the same
 * list; derived indexes, such as map resource names to ids or stages to levels, are built from
 * those caches. Most lookups walk a cached list linearly, and a few read a cache field directly,
 * so the matching getter or PreloadAllDatas must run first. The class also holds player state,
 * PlayerPrefs selections and unlock flags, an in-memory potion list and reborn step, and builds
 * leaderboard arrays by merging per-level robot scores with the player's own score.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plain class, not a MonoBehaviour, so its caches live as long as the shared instance and are
/// never cleared by scene changes.
/// </summary>
public class UIDatasMgr
{
    /// <summary>
    /// Created on the first GetInstance call; the table getters call GetInstance().LoadTextAsset,
    /// so every table is read through this instance's asset bundle even when the getter runs on
    /// another instance.
    /// </summary>
    private static UIDatasMgr instance;
    public const string kWaitingComment = "";

    /// <summary>
    /// Category rows, filled by GetAllGameCategory; GetAllGameItem resolves each item's categoryObj
    /// from this list, so items hold references to these entries.
    /// </summary>
    private List<GameCategoryModel> allGameCategories;

    /// <summary>
    /// Star cost rows; only GetAllCostStar fills the field, and GetCostStarByPetAndId reads it
    /// directly.
    /// </summary>
    private List<CostStar> allCostStarData;

    /// <summary>
    /// Guiding rows cached per requested type; each key holds only rows whose Type equals it, and a
    /// type with no rows still gets an empty list.
    /// </summary>
    private Dictionary<string, List<GuidingData>> allGuidingData = null;

    private List<RebornData> allRebornData;

    private List<MapInfo> allMapInfo;

    private List<GameItemModel> allGameItem;

    /// <summary>
    /// Maps a thumbnail name to every map id that uses it; built in the same pass as allMapInfo and
    /// read by GetMapBgIdOfSDResouceName.
    /// </summary>
    private Dictionary<string, List<int>> mapBgSDNameDic ;

    /// <summary>
    /// Maps a ResourceName to every map id that uses it; built in the same pass as allMapInfo and
    /// read by GetMapBgIdOfHDResouceName.
    /// </summary>
    private Dictionary<string, List<int>> mapBgHDNameDic ;

    private List<PetAniInfo> allAniSound;

    private List<PetModel> allPetDatas;

    private List<MapButton> allMapButton;

    /// <summary>
    /// Per-category item lists keyed by the category object itself, each filled on the first
    /// request for that category.
    /// </summary>
    private Dictionary<GameCategoryModel, List<GameItemModel>> allGameItems;

    private List<MapSpine> allMapSpine;

    private List<BrLevelData> allBrLevel;

    private List<UITool> allUITools;

    private List<UIStage> allUIStage;

    private List<NewGainInfo> allNewGainInfo;

    /// <summary>
    /// Potions chosen for use, in the order added; stays null until the first AddPotionById call.
    /// </summary>
    private List<BrPropId> usePotionModel;

    /// <summary>
    /// Robot profiles (id, name, picture index) used to fill in names and avatars on leaderboard
    /// entries.
    /// </summary>
    private List<RobotModel> RobotInfo;

    private List<PetChoiceData> allPetChoiceData;

    /// <summary>
    /// Levels grouped by stage number, built once from the full level list by GetUILevelByStage.
    /// </summary>
    private Dictionary<int, List<BrLevelData>> allItems;

    private Dictionary<int, List<int>> allItemsInfo;

    /// <summary>
    /// Push texts keyed by the JSON object's member names; only non-empty values are kept.
    /// </summary>
    private Dictionary<string, string> pushInfo;

    /// <summary>
    /// Held in memory only, so unlike the PlayerPrefs values it is lost when the process ends.
    /// </summary>
    private int rebornStep;

    /// <summary>
    /// Does no loading; every table is read on its first request.
    /// </summary>
    public UIDatasMgr()
    {
    }

    public static UIDatasMgr GetInstance()
    {
        // Lazy creation with no locking, so the instance is expected to be first requested from
        // one thread, such as Unity's main thread.
        if (instance == null)
        {
            instance = new UIDatasMgr();
        }
        return instance;
    }

    public List<PetAniInfo> GetAllAniSound()
    {
        // The list is assigned before parsing, so a blank or non-array asset leaves an empty
        // cached list and the asset is not read again; this holds for every table getter below.
        if (allAniSound == null)
        {
            allAniSound = new List<PetAniInfo>();
            // Goes through the bundle of the shared instance; the asset name must match a
            // TextAsset in that bundle.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("Sound");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                // Only a top-level JSON array is read; any other shape yields no rows. Entries
                // keep file order and nothing checks for duplicate ids.
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentPetAniInfo = jsonData[i];
                        PetAniInfo tempPetAniInfo = new PetAniInfo();

                        tempPetAniInfo.id = JsonHelper.GetInt(currentPetAniInfo, "id");

                        tempPetAniInfo.animationName = JsonHelper.GetString(currentPetAniInfo, "animation");

                        tempPetAniInfo.frameEvent = JsonHelper.GetString(currentPetAniInfo, "FrameEvent");

                        tempPetAniInfo.music = JsonHelper.GetString(currentPetAniInfo, "music");

                        // Rows are appended in file order, so searches over this list return the
                        // earliest row for an id.
                        allAniSound.Add(tempPetAniInfo);
                    }
                }
            }
        }
        return allAniSound;
    }

    public List<NewGainInfo> GetAllNewGainInfo()
    {
        if (allNewGainInfo == null)
        {
            allNewGainInfo = new List<NewGainInfo>();

            // Same parse-once pattern as the sound table; the rows are later searched by type and
            // id together.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("NewGainData");
            string jsonStr = uIJosnDataID.text;

            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentInfo = jsonData[i];

                        NewGainInfo tempInfo = new NewGainInfo();

                        tempInfo.id = JsonHelper.GetInt(currentInfo, "id");
                        tempInfo.type = JsonHelper.GetString(currentInfo, "type");
                        tempInfo.title = JsonHelper.GetString(currentInfo, "title");
                        tempInfo.instruction = JsonHelper.GetString(currentInfo, "instruction");
                        tempInfo.button = JsonHelper.GetString(currentInfo, "button");
                        // The share, update and light flags are kept as ints, not bools.
                        tempInfo.isShare = JsonHelper.GetInt(currentInfo, "IsShare");
                        tempInfo.isUpdate = JsonHelper.GetInt(currentInfo, "isUpdate");

                        tempInfo.hasLight = JsonHelper.GetInt(currentInfo, "hasLight");

                        allNewGainInfo.Add(tempInfo);

                    }
                }
            }
        }
        return allNewGainInfo;
    }

    public NewGainInfo GetNewGainInfoByTypeAniId(string type, int id)
    {
        // Triggers the table load if needed, then searches linearly; both type and id must match,
        // the first match wins, and null is returned when none does.
        foreach (NewGainInfo info in GetAllNewGainInfo())
        {
            if (info.type == type && info.id == id)
            {
                return info;
            }
        }
        return null;
    }

    public List<MapInfo> GetAllMapInfo()
    {
        if (allMapInfo == null)
        {
            allMapInfo = new List<MapInfo>();
            // The two name indexes are created here and nowhere else, so GetMapBgIdOfHDResouceName
            // and GetMapBgIdOfSDResouceName need this method to have run first.
            mapBgHDNameDic = new Dictionary<string, List<int>>();
            mapBgSDNameDic = new Dictionary<string, List<int>>();
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("MapBgInfo");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentInfo = jsonData[i];

                        MapInfo tempInfo = new MapInfo();

                        tempInfo.stage = JsonHelper.GetInt(currentInfo, "Stage");

                        tempInfo.id = JsonHelper.GetInt(currentInfo, "Id");

                        tempInfo.MapBgResName = JsonHelper.GetString(currentInfo, "ResourceName");

                        tempInfo.thumbnailName = JsonHelper.GetString(currentInfo, "ThumbnailName");

                        tempInfo.height = JsonHelper.GetInt(currentInfo, "height");

                        tempInfo.upLimit = JsonHelper.GetInt(currentInfo, "UpLimit");

                        tempInfo.picHeight = JsonHelper.GetInt(currentInfo, "picHeight");

                        tempInfo.IsMask = JsonHelper.GetInt(currentInfo, "IsMask");

                        // Each row is added to the list and to both indexes in the same iteration,
                        // so the indexes always describe the same rows as the list.
                        allMapInfo.Add(tempInfo);

                        // Several rows may share one resource: two rows with ResourceName "X" and
                        // ids 3 and 4 end as mapBgHDNameDic["X"] = [3, 4], in file order.
                        if (!mapBgHDNameDic.ContainsKey(tempInfo.MapBgResName))
                        {
                            mapBgHDNameDic[tempInfo.MapBgResName] = new List<int>();
                        }
                        mapBgHDNameDic[tempInfo.MapBgResName].Add(tempInfo.id);

                        // Thumbnail names are grouped independently of resource names, so a
                        // thumbnail can collect ids whose full-size resources differ.
                        if (!mapBgSDNameDic.ContainsKey(tempInfo.thumbnailName))
                        {
                            mapBgSDNameDic[tempInfo.thumbnailName] = new List<int>();
                        }
                        mapBgSDNameDic[tempInfo.thumbnailName].Add(tempInfo.id);
                    }
                }
            }
        }
        return allMapInfo;
    }

    public List<int> GetMapBgIdOfHDResouceName(string name)
    {
        // Returns null both when the table had no rows and when the name is absent; the list
        // returned otherwise is the index's own list, so changing it changes the index.
        if (mapBgHDNameDic.Count == 0)
        {
            return null;
        }

        if (mapBgHDNameDic.ContainsKey(name))
        {
            return mapBgHDNameDic[name];
        }
        return null;
    }

    public List<int> GetMapBgIdOfSDResouceName(string name)
    {
        // Same rules as the resource-name lookup, applied to thumbnail names.
        if (mapBgSDNameDic.Count == 0)
        {
            return null;
        }

        if (mapBgSDNameDic.ContainsKey(name))
        {
            return mapBgSDNameDic[name];
        }
        return null;
    }

    public MapInfo GetMapInfoById(List<MapInfo> map, int id)
    {
        // Searches the list passed in rather than the cache, so it works on any filtered subset;
        // returns the first map with the id, or null.
        for (int i = 0; i != map.Count; i++)
        {
            if (map[i].id == id)
            {
                return map[i];
            }
        }
        return null;
    }

    public List<BrLevelData> GetAllUILevels()
    {
        if (allBrLevel == null)
        {
            allBrLevel = new List<BrLevelData>();
            // Unlike most tables, the raw JSON comes from UIJsonDatasMgr and each row is mapped by
            // BrLevelData's own constructor.
            JsonData jsonData = UIJsonDatasMgr.GetInstance().GetLeveBaseDataJson();
            if (jsonData.IsArray == true)
            {
                for (int i = 0; i != jsonData.Count; i++)
                {
                    JsonData currentBrLevelData = jsonData[i];
                    BrLevelData tempBrLevelData = new BrLevelData(currentBrLevelData);
                    allBrLevel.Add(tempBrLevelData);
                }
            }
        }
        return allBrLevel;
    }

    public BrLevelData GetUILevelById(int id)
    {
        // Triggers the level load on first use and scans linearly by levelId.
        foreach (BrLevelData each in GetAllUILevels())
        {
            if (each.levelId == id)
            {
                return each;
            }
        }
        // Returns a fresh default BrLevelData instead of null when no level has the id, so callers
        // can read fields without a null check; that object is not added to the cache.
        return new BrLevelData();
    }

    public string GetPetSkinByStage(int stage)
    {
        // Needs at least one pet row, because the fallback below reads the first pet.
        List<PetModel> allPet = GetAllPetsDatas();
        // An unknown stage gives pet id 0 from GetPetIdByStage, which then normally falls through
        // to the first pet.
        int PetId = GetPetIdByStage(stage);

        foreach (PetModel pet in allPet)
        {
            if (pet.id.Equals(PetId))
            {
                return pet.headSkin;
            }
        }

        // No pet matched, so the first pet in file order supplies the skin.
        return allPet[0].headSkin;
    }

    public string GetPetNameByStage(int stage)
    {
        List<PetModel> allPet = GetAllPetsDatas();
        // Same resolution as GetPetSkinByStage, returning petKind; an unmatched stage falls back
        // to the first pet's kind.
        int PetId = GetPetIdByStage(stage);

        foreach (PetModel pet in allPet)
        {
            if (pet.id.Equals(PetId))
            {
                return pet.petKind;
            }
        }

        return allPet[0].petKind;
    }

    public List<BrLevelData> GetAllLevelWithToolByStage(int stage)
    {
        // Throws for a stage with no levels, via the dictionary indexer in GetUILevelByStage.
        List<BrLevelData> levels = GetUILevelByStage(stage);

        // A new list on every call, filtered to levels whose tool value is non-zero and kept in
        // stage order.
        List<BrLevelData> levelItems = new List<BrLevelData>();
        foreach (BrLevelData each in levels)
        {
            if (each.tool != 0)
            {
                levelItems.Add(each);
            }
        }
        return levelItems;
    }

    public List<BrLevelData> GetUILevelByStage(int stage)
    {
        // The grouping is built once from the full level list and reused; the lists inside are
        // shared with the cache.
        if (allItems == null)
        {
            allItems = new Dictionary<int, List<BrLevelData>>();
            foreach (BrLevelData each in GetAllUILevels())
            {
                if (allItems.ContainsKey(each.stage) == false)
                {
                    allItems[each.stage] = new List<BrLevelData>();
                }
                allItems[each.stage].Add(each);
            }
        }
        // The indexer throws KeyNotFoundException for a stage that no level belongs to, so callers
        // must pass a stage present in the level data.
        return allItems[stage];
    }

    public void GetUIStageRange(int stage, out int startLevelId, out int endLevelId)
    {
        // Both outputs start at -1, which also marks them as unset while scanning; a stage with
        // levels 12, 10 and 15 ends with start 10 and end 15, so ids need not be sorted.
        startLevelId = -1;
        endLevelId = -1;
        List<BrLevelData> datas = GetUILevelByStage(stage);
        for (int i = 0; i < datas.Count; i++)
        {
            // The first level always seeds both bounds through the less-than-zero test; later
            // levels only widen the range.
            if (startLevelId < 0 || startLevelId > datas[i].levelId)
            {
                startLevelId = datas[i].levelId;
            }
            if (endLevelId < 0 || endLevelId < datas[i].levelId)
            {
                endLevelId = datas[i].levelId;
            }
        }
    }

    public List<UITool> GetAllUITools()
    {
        if (allUITools == null)
        {
            allUITools = new List<UITool>();

            // Same parse-once pattern; the ani and endAni columns become the start and end
            // animations.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("UITools");
            string jsonStr = uIJosnDataID.text;

            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentUITools = jsonData[i];
                        UITool tempUITool = new UITool();

                        tempUITool.id = JsonHelper.GetInt(currentUITools, "id");

                        tempUITool.icon = JsonHelper.GetString(currentUITools, "icon");

                        tempUITool.startAnimation = JsonHelper.GetString(currentUITools, "ani");
                        tempUITool.endAnimation = JsonHelper.GetString(currentUITools, "endAni");

                        tempUITool.frameEvent = JsonHelper.GetString(currentUITools, "frameEvent");

                        tempUITool.sound = JsonHelper.GetString(currentUITools, "music");
                        allUITools.Add(tempUITool);
                    }
                }
            }
        }
        return allUITools;
    }

    public GameItemModel GetGameItemById(int id)
    {
        // Loads items, and through them categories, on first use; returns the first item with the
        // id or null.
        foreach (GameItemModel gameItem in GetAllGameItem())
        {
            if (gameItem.id == id)
            {
                return gameItem;
            }
        }
        return null;
    }

    public List<UIStage> GetAllUIStages()
    {
        if (allUIStage == null)
        {
            allUIStage = new List<UIStage>();
            // Each stage row carries its level count and the pet id used by the pet lookups by
            // stage.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("UIStage");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {

                        JsonData currentUIStage = jsonData[i];
                        UIStage tempUIStage = new UIStage();
                        tempUIStage.id = JsonHelper.GetInt(currentUIStage, "id");
                        tempUIStage.levels = JsonHelper.GetInt(currentUIStage, "levels");
                        tempUIStage.petId = JsonHelper.GetInt(currentUIStage, "petId");

                        allUIStage.Add(tempUIStage);
                    }
                }
            }
        }
        return allUIStage;
    }

    public Dictionary<string, string> GetPushInfo()
    {
        if (pushInfo == null)
        {
            pushInfo = new Dictionary<string, string>();
            // Unlike the other tables, this asset is fetched through DG.ABMgr under a name looked
            // up in I2 localization with the key PushInfoFile, so the file read depends on the
            // active language.
            TextAsset uIJosnDataID = DG.ABMgr.Load(I2.Loc.ScriptLocalization.Get("PushInfoFile")) as TextAsset;
            // The text goes through DG.Utils.trimEmoji before parsing, and only a top-level JSON
            // object is read.
            string jsonStr = DG.Utils.trimEmoji(uIJosnDataID.text);
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData != null && jsonData.IsObject == true)
                {
                    // Iterating the object as a non-generic enumerable yields its members as
                    // key/value pairs; each value is read as a string and empty ones are skipped.
                    foreach (KeyValuePair<string, JsonData> each in (System.Collections.IEnumerable)jsonData)
                    {
                        string value = JsonHelper.GetString(each.Value);
                        if (!string.IsNullOrEmpty(value))
                        {
                            pushInfo.Add(each.Key, value);
                        }
                    }
                }
            }
        }
        return pushInfo;
    }

    public UIStage GetUIStageById(int id)
    {
        // First stage with the id, or null.
        foreach (UIStage each in GetAllUIStages())
        {
            if (each.id == id)
            {
                return each;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns -1 for an unknown stage, so callers can tell it from a real count.
    /// </summary>
    public int GetLevelsOfStage(int id)
    {
        foreach (UIStage each in GetAllUIStages())
        {
            if (each.id == id)
            {
                return each.levels;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns 0 for an unknown stage; the pet lookups by stage then use the first pet when no pet
    /// has id 0.
    /// </summary>
    public int GetPetIdByStage(int id)
    {
        foreach (UIStage each in GetAllUIStages())
        {
            if (each.id == id)
            {

                return each.petId;
            }
        }
        return 0;
    }


    public List<CostStar> GetAllCostStar()
    {
        if (allCostStarData == null)
        {
            allCostStarData = new List<CostStar>();
            // The Type column holds a pet kind that GetCostStarByPetAndId compares with petKind.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("StarCost");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentStarCost = jsonData[i];
                        CostStar tempStarCost = new CostStar();
                        tempStarCost.type = JsonHelper.GetString(currentStarCost, "Type");
                        tempStarCost.tool_NO = JsonHelper.GetInt(currentStarCost, "Tool_No");
                        tempStarCost.cost = JsonHelper.GetInt(currentStarCost, "Cost");
                        allCostStarData.Add(tempStarCost);
                    }
                }
            }
        }
        return allCostStarData;
    }

    public CostStar GetCostStarByPetAndId(PetModel pet, int id)
    {
        // Reads allCostStarData directly, so GetAllCostStar must have run first; a row matches
        // only when its Tool_No equals id and its Type equals the pet's petKind.
        for (int i = 0; i != allCostStarData.Count; i++)
        {
            if (allCostStarData[i].tool_NO == id && allCostStarData[i].type == pet.petKind)
            {
                return allCostStarData[i];
            }
        }
        return null;
    }

    public List<GuidingData> GetAllGuidingByType(string type)
    {
        // The dictionary outlives individual types; each new type adds one key.
        if (allGuidingData == null)
        {
            allGuidingData = new Dictionary<string, List<GuidingData>>();
        }
        // Each first request for a new type reparses the whole Guiding asset and keeps only that
        // type's rows; later requests for the same type return the cached list.
        if (!allGuidingData.ContainsKey(type))
        {
            // The key is added before parsing, so a type with no rows caches an empty list and the
            // asset is not reread for it.
            allGuidingData[type] = new List<GuidingData>();

            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("Guiding");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentStarCost = jsonData[i];
                        GuidingData tempStarCost = new GuidingData();
                        tempStarCost.type = JsonHelper.GetString(currentStarCost, "Type");
                        tempStarCost.title = JsonHelper.GetString(currentStarCost, "Title");
                        if (tempStarCost.type == type)
                        {
                            allGuidingData[type].Add(tempStarCost);
                        }
                    }
                }
            }
        }
        return allGuidingData[type];
    }

    public List<MapButton> GetAllMapButton()
    {
        if (allMapButton == null)
        {
            allMapButton = new List<MapButton>();
            // The Level column becomes taskId; positions and scales are read as floats.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("MapButtonInfo");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentMapButton = jsonData[i];
                        MapButton tempMapButton = new MapButton();

                        tempMapButton.buttonId = JsonHelper.GetInt(currentMapButton, "Id");
                        tempMapButton.taskId = JsonHelper.GetInt(currentMapButton, "Level");
                        tempMapButton.x = JsonHelper.GetFloat(currentMapButton, "PosX");
                        tempMapButton.y = JsonHelper.GetFloat(currentMapButton, "PosY");
                        tempMapButton.scaleX = JsonHelper.GetFloat(currentMapButton, "ScaleX");
                        tempMapButton.scaleY = JsonHelper.GetFloat(currentMapButton, "ScaleY");
                        tempMapButton.scaleZ = JsonHelper.GetFloat(currentMapButton, "ScaleZ");

                        allMapButton.Add(tempMapButton);
                    }
                }

            }
        }
        return allMapButton;
    }

    public List<MapSpine> GetAllMapSpine()
    {
        if (allMapSpine == null)
        {
            allMapSpine = new List<MapSpine>();
            // The stage column becomes chapterId and skeletonId becomes spineId; positions,
            // visible sizes and rotations are read as ints.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("MapSpineInfo");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentMapSpine = jsonData[i];
                        MapSpine tempMapSpine = new MapSpine();

                        tempMapSpine.id = JsonHelper.GetInt(currentMapSpine, "Id");

                        tempMapSpine.chapterId = JsonHelper.GetInt(currentMapSpine, "stage");

                        tempMapSpine.spineState = JsonHelper.GetInt(currentMapSpine,"spineState");

                        tempMapSpine.spineId = JsonHelper.GetInt(currentMapSpine, "skeletonId");
                        tempMapSpine.posX = JsonHelper.GetInt(currentMapSpine, "PosX");
                        tempMapSpine.posY = JsonHelper.GetInt(currentMapSpine, "PosY");
                        tempMapSpine.posZ = JsonHelper.GetInt(currentMapSpine, "PosZ");
                        tempMapSpine.visibleSizeUp = JsonHelper.GetInt(currentMapSpine, "VisibleSizeUp");
                        tempMapSpine.visibleSizeDown = JsonHelper.GetInt(currentMapSpine, "VisibleSizeDown");
                        tempMapSpine.rotationX = JsonHelper.GetInt(currentMapSpine, "RotationX");
                        tempMapSpine.rotationY = JsonHelper.GetInt(currentMapSpine, "RotationY");
                        tempMapSpine.rotationZ = JsonHelper.GetInt(currentMapSpine, "RotationZ");

                        tempMapSpine.skinName = JsonHelper.GetString(currentMapSpine, "skinName");

                        // Order is stored with each entry; the list keeps file order and is not
                        // sorted by it here.
                        tempMapSpine.order = JsonHelper.GetInt(currentMapSpine, "Order");

                        allMapSpine.Add(tempMapSpine);
                    }
                }
            }
        }
        return allMapSpine;
    }

    //    GameCategoryModel
    public List<GameCategoryModel> GetAllGameCategory()
    {
        // Loaded by PreloadAllDatas and also on demand by GetGameCategoryById while items are
        // parsed.
        if (allGameCategories == null)
        {
            allGameCategories = new List<GameCategoryModel>();
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("GameCategoryModel");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentStarCost = jsonData[i];
                        GameCategoryModel tempStarCost = new GameCategoryModel();
                        tempStarCost.id = JsonHelper.GetInt(currentStarCost, "id");

                        tempStarCost.name = JsonHelper.GetString(currentStarCost, "name");

                        tempStarCost.icon = JsonHelper.GetString(currentStarCost, "icon");

                        tempStarCost.disabledIcon = JsonHelper.GetString(currentStarCost, "disabledIcon");

                        tempStarCost.aniName = JsonHelper.GetString(currentStarCost, "ani");

                        tempStarCost.bg = JsonHelper.GetString(currentStarCost, "background");

                        allGameCategories.Add(tempStarCost);
                    }
                }
            }
        }
        return allGameCategories;
    }

    public GameCategoryModel GetGameCategoryById(int id)
    {
        // Calls GetAllGameCategory for the count and for each access; after the first call that is
        // only a cached-field check, and the first call loads the table.
        for (int i = 0; i != GetAllGameCategory().Count; i++)
        {
            if (GetAllGameCategory()[i].id == id)
            {
                return GetAllGameCategory()[i];
            }
        }
        return null;
    }

    // GameItemModel
    public List<GameItemModel> GetAllGameItem()
    {
        // Loading items also loads categories, because each row looks up its category below.
        if (allGameItem == null)
        {
            allGameItem = new List<GameItemModel>();
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("GameItemModel");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                for (int i = 0; i != jsonData.Count; i++)
                {
                    JsonData currentStarCost = jsonData[i];
                    GameItemModel tempStarCost = new GameItemModel();

                    tempStarCost.id = JsonHelper.GetInt(currentStarCost, "id");

                    tempStarCost.categoryId = JsonHelper.GetInt(currentStarCost, "categoryId");

                    tempStarCost.subIndexInCategory = JsonHelper.GetInt(currentStarCost, "subIndexInCategory");

                    tempStarCost.name = JsonHelper.GetString(currentStarCost, "name");

                    tempStarCost.icon = JsonHelper.GetString(currentStarCost, "icon");

                    tempStarCost.aniName = JsonHelper.GetString(currentStarCost, "ani");
                    tempStarCost.endAniName = JsonHelper.GetString(currentStarCost, "endAni");


                    // Resolves the category through the cached table; an unknown categoryId leaves
                    // categoryObj null.
                    tempStarCost.categoryObj = GetGameCategoryById(tempStarCost.categoryId);
                    allGameItem.Add(tempStarCost);
                }
            }
        }
        return allGameItem;
    }

    public List<GameItemModel> GetAllGameItemsByCategory(GameCategoryModel category, PetModel pet = null)
    {
        // Created on first use; entries are added only when a category is first requested.
        if (allGameItems == null)
        {
            allGameItems = new Dictionary<GameCategoryModel, List<GameItemModel>>();
        }
        // Each category is filtered once and cached, so later calls return the same list.
        if (!allGameItems.ContainsKey(category))
        {
            allGameItems[category] = new List<GameItemModel>();
            List<GameItemModel> allItems = GetAllGameItem();
            foreach (GameItemModel eachItem in allItems)
            {
                // Items match on category id but are filed under their own categoryObj, the entry
                // from the cached category table; the returned list is the one under the caller's
                // key.
                if (eachItem.categoryObj.id == category.id)
                {
                    allGameItems[eachItem.categoryObj].Add(eachItem);
                }
            }
        }
        return allGameItems[category];
    }


    public List<PetModel> GetAllPetsDatas()
    {
        if (allPetDatas == null)
        {
            allPetDatas = new List<PetModel>();
            // The Age column fills petBirth and Hobby fills petAddress; the other columns map to
            // fields of matching names.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("PetModel");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentPetData = jsonData[i];

                        PetModel tempPet = new PetModel();
                        tempPet.id = JsonHelper.GetInt(currentPetData, "petId");

                        tempPet.petName = JsonHelper.GetString(currentPetData, "petName");

                        tempPet.petSex = JsonHelper.GetString(currentPetData, "petSex");

                        tempPet.petBirth = JsonHelper.GetInt(currentPetData, "Age");

                        tempPet.petAddress = JsonHelper.GetString(currentPetData, "Hobby");

                        tempPet.petIcon = JsonHelper.GetString(currentPetData, "icon");

                        tempPet.disabledIcon = JsonHelper.GetString(currentPetData, "disabledIcon");
                        tempPet.pressedIcon = JsonHelper.GetString(currentPetData, "pressedIcon");
                        tempPet.petKind = JsonHelper.GetString(currentPetData, "petKind");

                        tempPet.table = JsonHelper.GetString(currentPetData, "table");

                        tempPet.bg = JsonHelper.GetString(currentPetData, "Bg");

                        tempPet.door = JsonHelper.GetString(currentPetData, "Door");


                        tempPet.headSkin = JsonHelper.GetString(currentPetData, "headSkin");


                        allPetDatas.Add(tempPet);
                    }
                }
            }
        }
        return allPetDatas;
    }

    public PetModel GetPetDataById(int id)
    {
        // Loads the pet table if needed; first pet with the id, or null.
        foreach (PetModel pet in GetAllPetsDatas())
        {
            if (pet.id == id)
            {
                return pet;
            }
        }
        return null;
    }

    public PetModel GetPetDataByName(string name)
    {
        // Matches on petKind, not petName, and reads allPetDatas directly, so GetAllPetsDatas or
        // PreloadAllDatas must have run first.
        for (int i = 0; i != allPetDatas.Count; i++)
        {
            if (allPetDatas[i].petKind == name)
            {
                return allPetDatas[i];
            }
        }
        return null;
    }

    public int GetCurUnlockPet()
    {
        // When nothing is stored, the default is the first pet's id, which needs the pet table
        // loaded with at least one row.
        return PlayerPrefs.GetInt("UnlockPet", allPetDatas[0].id);
    }

    public void SetCurUnlockModel(PetModel pet, bool isEnd = false)
    {
        // With isEnd the fixed value 5 is stored and pet is not read, so pet may be null in that
        // case.
        if (isEnd)
        {
            PlayerPrefs.SetInt("UnlockPet", 5);
        }
        else
        {
            PlayerPrefs.SetInt("UnlockPet", pet.id);
        }
    }

    public int GetCurSelectPet()
    {
        // Same default rule as the unlock value: the first loaded pet's id when nothing is stored.
        return PlayerPrefs.GetInt("SelectPet", allPetDatas[0].id);
    }

    public void SetCurSelectModel(PetModel pet)
    {
        PlayerPrefs.SetInt("SelectPet", pet.id);
    }

    public int GetPreSelectPet()
    {
        // Defaults to 1 when nothing is stored, independent of the pet table.
        return PlayerPrefs.GetInt("PrePet", 1);
    }

    public void SetPreSelectModel(int id)
    {
        PlayerPrefs.SetInt("PrePet", id);
    }

    public List<BrPropId> GetUsePotion()
    {
        // Null until the first AddPotionById; afterwards the live list is returned, so changes
        // made by callers affect it.
        if (usePotionModel == null)
        {
            return null;
        }
        return usePotionModel;
    }

    /// <summary>
    /// With limit true the id is added only while the reward manager reports a positive count, and
    /// repeats are allowed; with limit false the count is ignored and the id is added unless
    /// already present, or always when canRepeateAdd is true. Example: limit true with count 0 adds
    /// nothing.
    /// </summary>
    public void AddPotionById(BrPropId id, bool limit = true, bool canRepeateAdd = false)
    {
        if (usePotionModel == null)
        {
            usePotionModel = new List<BrPropId>();
        }

        int tempMum = SaUiRewardMgr.Current.getCountByPropId(id);
        if (tempMum > 0 && limit)
        {
            usePotionModel.Add(id);
        }
        else if (!limit)
        {
            // Duplicate scan for the unlimited path; with canRepeateAdd true it never returns
            // early.
            for (int i = 0; i < usePotionModel.Count; i++)
            {
                if (usePotionModel[i] == id && !canRepeateAdd)
                {
                    return;
                }
            }
            usePotionModel.Add(id);
        }
    }

    public void DeletePotionById(BrPropId id)
    {
        if (usePotionModel == null)
        {
            return;
        }
        // Removes only the first matching entry, so an id added twice needs two calls.
        for (int i = 0; i < usePotionModel.Count; i++)
        {
            if (usePotionModel[i] == id)
            {
                usePotionModel.Remove(usePotionModel[i]);
                return;
            }
        }
    }

    public void ClearUsePotion()
    {
        // Empties the list but keeps the instance, so GetUsePotion afterwards returns an empty
        // list rather than null.
        if (usePotionModel != null)
        {
            usePotionModel.Clear();
        }
    }

    public int GetGameItemIsUnlock(PetModel pet, GameItemModel item)
    {
        // The key is the pet name followed directly by the item name; 1 marks unlocked and 0 is
        // the default when nothing is stored.
        return PlayerPrefs.GetInt(pet.petName + item.name, 0);
    }

    public void SetGameItemIsUnlock(PetModel pet, GameItemModel item)
    {
        // Writes the flag read by GetGameItemIsUnlock under the same concatenated key.
        PlayerPrefs.SetInt(pet.petName + item.name, 1);
    }

    public static int GetGameCategoryUnlock(PetModel pet, GameCategoryModel gameCategory)
    {
        // Same scheme as the item flags, using the category name; static, so it needs no instance.
        return PlayerPrefs.GetInt(pet.petName + gameCategory.name, 0);
    }

    public static void SetGameCategoryUnlock(PetModel pet, GameCategoryModel gameCategory)
    {
        PlayerPrefs.SetInt(pet.petName + gameCategory.name, 1);
    }

    public BrLevelData GetLeveBaseDataByLevelId(int levelId) //推图地图需要里的数据
    {
        // Delegates to the bridge and does not consult the cached level table.
        BrLevelData levelData = BridgeMgr.Instance.UIBridgeImp.GetLevelData(levelId);
        return levelData;
    }


    public static string getGameCommentStatus()
    {
        // Stored and read as a raw string under the kCommentStatus key; the meaning of its values
        // is decided by callers.
        return PlayerPrefs.GetString("kCommentStatus");
    }

    public static void setGameCommentStatus(string _commentStatus)
    {
        PlayerPrefs.SetString("kCommentStatus", _commentStatus);
    }

    public static void setGameOverButtonSound(string _buttonSoundStatus)
    {
        // Stored as a raw string under kGameOverButtonSound and read back unchanged by the getter
        // below.
        PlayerPrefs.SetString("kGameOverButtonSound", _buttonSoundStatus);
    }

    public static string getGameOverButtonSound()
    {
        return PlayerPrefs.GetString("kGameOverButtonSound");
    }


    public SaRank[] GetLevelRankByLevelId(int levelId) //排行榜数据
    {
        // Builds a board for a 1-based levelId: 10 entries when the player lands in the top ten,
        // otherwise the top ten robots plus the player in an 11th slot; null when the rank string
        // is not an array.
        SaRank[] RobotInfoFinal = null;


        JsonData jsonDataRobot = UIJsonDatasMgr.GetInstance().GetRobotLevelRankJson();
        // levelId is 1-based: row levelId - 1 is read, so levelId must be between 1 and the row
        // count.
        if (jsonDataRobot != null && jsonDataRobot.IsArray == true && levelId <= jsonDataRobot.Count)
        {

            JsonData currentPetData = jsonDataRobot[levelId - 1];
            string rankarray = JsonHelper.GetString(currentPetData, "rankArray");
            // The row's rankArray is itself a JSON string holding an array of [robotId, score]
            // pairs, so it is parsed a second time here.
            JsonData jsonDataRank = JsonMapper.ToObject(rankarray);
            if (jsonDataRank.IsArray == true)
            {
                List<SaRank> RobotInfo = new List<SaRank>();
                bool hasAdd = false;
                // The player's stored best score for this level decides where the player is
                // inserted.
                long selfScore = UIUserDatasMgr.getLevelMaxScore(levelId);
                int rankIndex = -1;
                // tempRobotIndex is the 1-based position among array-shaped entries and becomes
                // each robot's rank, so file order is taken as the ranking.
                int tempRobotIndex = 1;
                for (int i = 0; i != jsonDataRank.Count; i++)
                {
                    JsonData jsondatachild = jsonDataRank[i];

                    if (jsondatachild.IsArray == true)
                    {
                        {

                            JsonData idid = jsondatachild[0];
                            int id = (int)idid;
                            JsonData score = jsondatachild[1];

                            {
                                long scoreid = (long)score;
                                // The player's rank is the position of the first robot scoring at
                                // most the player, so ties go to the player: scores 900, 700, 500
                                // with selfScore 700 give rankIndex 2.
                                if (scoreid <= selfScore && !hasAdd)
                                {
                                    hasAdd = true;
                                    rankIndex = tempRobotIndex;
                                }

                                SaRank tempit;
                                tempit = new SaRank();
                                tempit.rank = tempRobotIndex;
                                tempit.score = scoreid;
                                tempit.uid = id.ToString();
                                tempit.name = GetRobotNameById(id);
                                tempit.picture = AvatarRes.Current.GetAvatarByIndex(GetRobotPictureById(id));
                                RobotInfo.Add(tempit);
                            }
                            tempRobotIndex++;
                        }
                    }
                }

                // When every robot outscores the player the rank is set to the fixed value 20,
                // which sends the player to the 11th-slot branch.
                if (rankIndex == -1)
                {
                    rankIndex = 20;
                }

                // Top-ten case: earlier robots are copied, the player takes slot rankIndex - 1,
                // and later robots shift down one slot with rank plus one, so the tenth robot
                // drops off. Example: rankIndex 3 gives robots 1-2 in slots 0-1, the player at
                // rank 3 in slot 2, and robots 3-9 renumbered 4-10 in slots 3-9.
                if (rankIndex >= 1 && rankIndex <= 10)
                {

                    RobotInfoFinal = new SaRank[10];
                    for (int i = 0; i <= 9; i++)
                    {
                        if (i < rankIndex - 1)
                        {
                            // This branch reads robot entries up to index 8, so the level needs at
                            // least nine robot pairs here.
                            RobotInfoFinal[i] = RobotInfo[i];
                            continue;
                        }

                        if (i == rankIndex - 1)
                        {
                            // The player's own entry fills this slot. An empty account name is
                            // shown as "Me".
                            RobotInfoFinal[i] = new SaRank();
                            RobotInfoFinal[i].score = selfScore;
                            RobotInfoFinal[i].uid = SaFBData.Current.Account.UserId;
                            RobotInfoFinal[i].name = string.IsNullOrEmpty(SaFBData.Current.Account.name) ? "Me" : SaFBData.Current.Account.name;
                            RobotInfoFinal[i].picture = SaFBData.Current.Account.picture;
                            RobotInfoFinal[i].rank = rankIndex;
                            // Guards the last slot: when the player takes slot 9, no robot is
                            // placed after it.
                            if (i + 1 <= 9)
                            {
                                RobotInfoFinal[i + 1] = RobotInfo[i];
                                RobotInfoFinal[i + 1].rank = RobotInfo[i].rank + 1;
                            }
                            continue;
                        }

                        // Each robot after the player goes one slot further down; the i + 1 <= 9
                        // test stops at the array end.
                        if (i > rankIndex - 1 && i + 1 <= 9)
                        {
                            RobotInfoFinal[i + 1] = RobotInfo[i];
                            RobotInfoFinal[i + 1].rank = RobotInfo[i].rank + 1;
                            continue;
                        }
                    }

                }
                else
                {
                    // Outside the top ten, slots 0-9 get the first ten robots unchanged and slot
                    // 10 the player with rankIndex as rank; rankIndex is at least 11 here, so the
                    // i < rankIndex - 1 test always holds.
                    RobotInfoFinal = new SaRank[11];
                    for (int i = 0; i < 10; i++)
                    {
                        if (i < rankIndex - 1)
                        {
                            RobotInfoFinal[i] = RobotInfo[i];
                        }
                    }
                    RobotInfoFinal[10] = new SaRank();
                    RobotInfoFinal[10].score = selfScore;
                    RobotInfoFinal[10].uid = SaFBData.Current.Account.UserId;
                    RobotInfoFinal[10].name = string.IsNullOrEmpty(SaFBData.Current.Account.name) ? "Me" : SaFBData.Current.Account.name;
                    RobotInfoFinal[10].picture = SaFBData.Current.Account.picture;
                    RobotInfoFinal[10].rank = rankIndex;
                }
            }
            return RobotInfoFinal;
        }
        else
        {
            // Reached only when the outer check fails; just an out-of-range levelId is logged
            // before null is returned.
            if (levelId > jsonDataRobot.Count)
            {
                UnityEngine.Debug.LogError("The subscript crossing the line");
            }
        }
        return null;
    }

    // 1. 根据自己的分数,从机器人列表中获取(0-n)个比自己分数低的
    public List<SaRank> GetComplementaryRobot(int levelId, SaRank lastPer)
    {

        // Tops up a board ending with lastPer: up to 10 - lastPer.rank robots scoring strictly
        // below lastPer.score are taken in file order and ranked after it. Example: lastPer.rank 7
        // allows three robots, ranked 8, 9 and 10.
        JsonData jsonDataRobot = UIJsonDatasMgr.GetInstance().GetRobotLevelRankJson();
        if (jsonDataRobot != null && jsonDataRobot.IsArray == true && levelId <= jsonDataRobot.Count)
        {

            JsonData currentPetData = jsonDataRobot[levelId - 1];
            string rankarray = JsonHelper.GetString(currentPetData, "rankArray");
            JsonData jsonDataRank = JsonMapper.ToObject(rankarray);
            if (jsonDataRank.IsArray == true)
            {
                int num = 0;
                long selfScore = lastPer.score;
                int supplyNum = 10 - lastPer.rank;
                // A last entry already at rank 10 or beyond needs nothing, so null is returned
                // instead of an empty list.
                if (supplyNum < 1)
                {
                    return null;
                }
                List<SaRank> RankList = new List<SaRank>();
                for (int i = 0; i != jsonDataRank.Count; i++)
                {
                    JsonData jsondatachild = jsonDataRank[i];

                    if (jsondatachild.IsArray == true)
                    {
                        {

                            JsonData idid = jsondatachild[0];
                            int id = (int)idid;
                            JsonData score = jsondatachild[1];

                            {
                                long scoreid = (long)score;
                                // Strict comparison, so a robot tying lastPer's score is never
                                // added.
                                if (scoreid < selfScore)
                                {
                                    SaRank tempit;
                                    tempit = new SaRank();
                                    // Ranks count only robots added here, not their position in
                                    // the file, so they run on without gaps from lastPer.rank.
                                    tempit.rank = lastPer.rank + (num + 1);
                                    tempit.score = scoreid;
                                    tempit.uid = id.ToString();
                                    tempit.name = GetRobotNameById(id);
                                    tempit.picture = AvatarRes.Current.GetAvatarByIndex(GetRobotPictureById(id));
                                    RankList.Add(tempit);
                                    num++;

                                    if (num >= supplyNum)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
                // May hold fewer than supplyNum entries when the level has too few lower-scoring
                // robots.
                return RankList;
            }
        }
        else
        {
            if (levelId > jsonDataRobot.Count)
            {
                UnityEngine.Debug.LogError("The subscript crossing the line");
            }
        }
        return null;
    }

    #region 机器人需求调整20161021
    /// <summary>
    /// Gets the robot log in no fb friend.
    /// </summary>
    /// <returns>The robot log in no fb friend.</returns>
    public SaRank[] GetRobotLogInNoFbFriend(int levelId)
    {
        // Returns the level's first ten robot pairs as ranks 1 to 10, with no player entry and no
        // score comparison; with fewer than ten pairs the trailing slots keep their default value.
        int RankNum = 10;

        JsonData jsonDataRobot = UIJsonDatasMgr.GetInstance().GetRobotLevelRankJson();
        if (jsonDataRobot != null && jsonDataRobot.IsArray == true && levelId <= jsonDataRobot.Count)
        {
            JsonData currentPetData = jsonDataRobot[levelId - 1];
            string rankarray = JsonHelper.GetString(currentPetData, "rankArray");
            JsonData jsonDataRank = JsonMapper.ToObject(rankarray);
            if (jsonDataRank.IsArray == true)
            {
                int tempRobotIndex = 0;
                SaRank[] RobotInfo = new SaRank[RankNum];

                for (int i = 0; i != jsonDataRank.Count; i++)
                {
                    JsonData jsondatachild = jsonDataRank[i];

                    if (jsondatachild.IsArray == true)
                    {
                        JsonData idid = jsondatachild[0];
                        int id = (int)idid;
                        JsonData score = jsondatachild[1];

                        long scoreid = (long)score;

                        SaRank tempit;
                        tempit = new SaRank();
                        // The rank follows the position among array-shaped entries, so non-array
                        // entries are skipped without leaving gaps.
                        tempit.rank = tempRobotIndex + 1;
                        tempit.score = scoreid;
                        tempit.uid = id.ToString();
                        tempit.name = GetRobotNameById(id);
                        tempit.picture = AvatarRes.Current.GetAvatarByIndex(GetRobotPictureById(id));
                        RobotInfo[tempRobotIndex] = tempit;
                        tempRobotIndex++;

                        // Stops after ten robots even if the level lists more.
                        if (tempRobotIndex >= RankNum)
                        {
                            break;
                        }
                    }
                }
                return RobotInfo;
            }
        }
        else
        {
            if (levelId > jsonDataRobot.Count)
            {
                UnityEngine.Debug.LogError("The subscript crossing the line");
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the robot no other fb friend.
    /// 3,本地有FB,但没有好友
    /// 1,如果本地玩家等级 > 机器人高,机器人从第1名排到第10名
    /// 2,本地玩家等级 < 机器人,将本地玩家等级插入列表,排到对应名次,时间低的挤出列表，具体参考需求.
    /// </summary>
    /// <returns>The robot no other fb friend.</returns>
    public SaRank[] GetRobotNoOtherFbFriend(int levelId, SaRank selfRank)
    {
        // Builds a ten-slot board with the player placed before the first robot scoring below
        // them. Robots at or above the player fill slots in file order, at most nine so one slot
        // stays free; further higher robots are skipped.
        int RankNum = 10;

        JsonData jsonDataRobot = UIJsonDatasMgr.GetInstance().GetRobotLevelRankJson();
        if (jsonDataRobot != null && jsonDataRobot.IsArray == true && levelId <= jsonDataRobot.Count)
        {

            JsonData currentPetData = jsonDataRobot[levelId - 1];
            string rankarray = JsonHelper.GetString(currentPetData, "rankArray");
            JsonData jsonDataRank = JsonMapper.ToObject(rankarray);
            if (jsonDataRank.IsArray == true)
            {
                int tempRobotIndex = 0;
                SaRank[] RobotInfo = new SaRank[RankNum];
                // All ten slots are created up front so fields can be set in place; slots never
                // reached stay as blank SaRank objects.
                for (int k = 0; k < RankNum; k++) RobotInfo[k] = new SaRank();
                bool hasAdd = false;

                for (int i = 0; i != jsonDataRank.Count; i++)
                {
                    JsonData jsondatachild = jsonDataRank[i];

                    if (jsondatachild.IsArray == true)
                    {

                        JsonData idid = jsondatachild[0];
                        int id = (int)idid;
                        JsonData score = jsondatachild[1];


                        {
                            long scoreid = (long)score;
                            if (scoreid >= selfRank.score)
                            {
                                // Leaves slot 9 free for the player; higher robots beyond nine are
                                // passed over by the continue.
                                if (tempRobotIndex < RankNum - 1)
                                {
                                    RobotInfo[tempRobotIndex].rank = tempRobotIndex + 1;
                                    RobotInfo[tempRobotIndex].score = scoreid;
                                    RobotInfo[tempRobotIndex].uid = id.ToString();
                                    RobotInfo[tempRobotIndex].name = GetRobotNameById(id);
                                    RobotInfo[tempRobotIndex].picture = AvatarRes.Current.GetAvatarByIndex(GetRobotPictureById(id));
                                    tempRobotIndex++;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (scoreid < selfRank.score && tempRobotIndex <= RankNum - 1)
                            {
                                if (!hasAdd)
                                {
                                    hasAdd = true;

                                    RobotInfo[tempRobotIndex].score = selfRank.score;
                                    RobotInfo[tempRobotIndex].uid = selfRank.uid;
                                    RobotInfo[tempRobotIndex].name = string.IsNullOrEmpty(SaFBData.Current.Account.name) ? "Me" : SaFBData.Current.Account.name;
                                    RobotInfo[tempRobotIndex].picture = SaFBData.Current.Account.picture;
                                    // The player's rank is i + 1, the 1-based position of the
                                    // first lower robot in the whole array, so it can exceed 10.
                                    // Example: with 12 robots above the player, slots 0-8 hold
                                    // nine of them and at i = 12 the player takes slot 9 with rank
                                    // 13, then the loop stops.
                                    RobotInfo[tempRobotIndex].rank = i + 1;

                                    tempRobotIndex++;
                                    if (tempRobotIndex >= RankNum)
                                    {
                                        break;
                                    }
                                }
                                // After the player, each lower robot is ranked by its slot.
                                // Example: scores 900, 800, 600, 400 with player 500 give robots
                                // ranked 1-3, the player at rank 4 in slot 3, and the 400 robot at
                                // rank 5 in slot 4.
                                RobotInfo[tempRobotIndex].rank = tempRobotIndex + 1;
                                RobotInfo[tempRobotIndex].score = scoreid;
                                RobotInfo[tempRobotIndex].uid = id.ToString();
                                RobotInfo[tempRobotIndex].name = GetRobotNameById(id);
                                RobotInfo[tempRobotIndex].picture = AvatarRes.Current.GetAvatarByIndex(GetRobotPictureById(id));
                                tempRobotIndex++;

                                if (tempRobotIndex >= RankNum)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // When no robot scored below the player and a slot is still free, the player goes
                // in the next slot with the fixed rank 21.
                if (!hasAdd && tempRobotIndex <= RankNum - 1)
                {
                    hasAdd = true;

                    RobotInfo[tempRobotIndex].score = selfRank.score;
                    RobotInfo[tempRobotIndex].uid = selfRank.uid;
                    RobotInfo[tempRobotIndex].name = string.IsNullOrEmpty(SaFBData.Current.Account.name) ? "Me" : SaFBData.Current.Account.name;
                    RobotInfo[tempRobotIndex].picture = SaFBData.Current.Account.picture;
                    RobotInfo[tempRobotIndex].rank = 21;
                }
                return RobotInfo;
            }
        }
        else
        {
            if (levelId > jsonDataRobot.Count)
            {
                UnityEngine.Debug.LogError("The subscript crossing the line");
            }
        }
        return null;

    }
    #endregion

    #region 机器人的数据
    public List<RobotModel> GetAllRobotData()
    {
        if (RobotInfo == null)
        {
            RobotInfo = new List<RobotModel>();
            // Read from UIJsonDatasMgr rather than the asset bundle; the jqrId, jqrName and jqrTou
            // columns fill id, name and pictureId.
            JsonData jsonDataRobot = UIJsonDatasMgr.GetInstance().GetRobotInfoJson();
            if (jsonDataRobot.IsArray == true)
            {
                for (int i = 0; i != jsonDataRobot.Count; i++)
                {
                    JsonData currentRobotData = jsonDataRobot[i];

                    RobotModel RobotData = new RobotModel();

                    RobotData.id = JsonHelper.GetInt(currentRobotData, "jqrId");

                    RobotData.name = JsonHelper.GetString(currentRobotData, "jqrName");

                    RobotData.pictureId = JsonHelper.GetInt(currentRobotData, "jqrTou");

                    RobotInfo.Add(RobotData);
                }
            }
        }
        return RobotInfo;
    }

    public string GetRobotNameById(int RobotId)
    {
        // Loads the robot table on demand so the board builders can call this without preloading.
        if (RobotInfo == null)
        {
            GetAllRobotData();
        }

        for (int i = 0; i != RobotInfo.Count; i++)
        {
            if (RobotInfo[i].id == RobotId)
            {
                return RobotInfo[i].name;
            }
        }
        // Null for an unknown id, and that null becomes the entry's display name.
        return null;
    }

    public int GetRobotPictureById(int RobotId)
    {
        if (RobotInfo == null)
        {
            GetAllRobotData();
        }

        for (int i = 0; i != RobotInfo.Count; i++)
        {
            if (RobotInfo[i].id == RobotId)
            {
                return RobotInfo[i].pictureId;
            }
        }
        // Falls back to picture index 1 for an unknown id, so an avatar is always requested.
        return 1;
    }
    #endregion


    #region 能够去到的地区的人物列表
    public List<PetChoiceData> GetallPetChoiceData()
    {
        if (allPetChoiceData == null)
        {
            allPetChoiceData = new List<PetChoiceData>();
            // ID, Pet, Name and Level are read per row; Level is kept as a string.
            TextAsset uIJosnDataID = GetInstance().LoadTextAsset("PetChoice");
            string jsonStr = uIJosnDataID.text;
            if (jsonStr != null && jsonStr.Length > 0)
            {
                JsonData jsonData = JsonMapper.ToObject(jsonStr);
                if (jsonData.IsArray == true)
                {
                    for (int i = 0; i != jsonData.Count; i++)
                    {
                        JsonData currentPetchoice = jsonData[i];

                        PetChoiceData tempPetChoice = new PetChoiceData();
                        tempPetChoice.id = JsonHelper.GetInt(currentPetchoice, "ID");

                        tempPetChoice.pet = JsonHelper.GetString(currentPetchoice, "Pet");

                        tempPetChoice.name = JsonHelper.GetString(currentPetchoice, "Name");

                        tempPetChoice.level = JsonHelper.GetString(currentPetchoice, "Level");


                        allPetChoiceData.Add(tempPetChoice);
                    }
                }
            }
        }
        return allPetChoiceData;
    }
    #endregion
    /// <summary>
    /// Public field behind the property; assigning it directly or through the setter replaces the
    /// bundle every table is read from.
    /// </summary>
    public AssetBundle _assetBundle;
    public AssetBundle assetBundle
    {
        get
        {
            if (null == _assetBundle)
            {
                // Loaded on first access from the file "datas" under StreamingAssets; if
                // LoadFromFile returns null, the null check retries on the next access.
                _assetBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "datas"));
            }
            return _assetBundle;
        }
        set
        {
            _assetBundle = value;
        }
    }

    public TextAsset LoadTextAsset(string name)
    {
        // LoadAsset returns null when the bundle has no asset of that name; every table getter
        // reads .text from the result.
        return assetBundle.LoadAsset<TextAsset>(name);
    }

    public void PreloadAllDatas()
    {
        // Warms nine caches: map info, which creates the background-name indexes, map buttons,
        // spines, levels, stages, push texts, sounds, categories and pets. Star costs, items,
        // guiding, robots and pet choices still load lazily.
        GetInstance().GetAllMapInfo();
        GetInstance().GetAllMapButton();
        GetInstance().GetAllMapSpine();
        GetInstance().GetAllUILevels();
        GetInstance().GetAllUIStages();
        GetInstance().GetPushInfo();
        this.GetAllAniSound();
        this.GetAllGameCategory();
        // Loading pets here lets GetPetDataByName, GetCurUnlockPet and GetCurSelectPet read
        // allPetDatas without calling the getter.
        this.GetAllPetsDatas();
    }


    public int GetMaxLevel()
    {
        // Returns a fixed value; GetLevelHasNewVersion compares it with the config.
        int i = 996;
        return i;
    }

    public bool GetLevelHasNewVersion()
    {
        // True when the config reports a last-updated level beyond GetMaxLevel's fixed value.
        return GetMaxLevel() < SaGameConfig.GetLevelLastUpdate();
    }

    public int GetRebornStep()
    {
        // Returns the value last given to SetRebornStep, or 0 before any call.
        return rebornStep;
    }

    public void SetRebornStep(int moveStep)
    {
        rebornStep = moveStep;
    }
}
