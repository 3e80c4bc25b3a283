/*
 * Loads three JSON data files the first time each is requested and keeps each parsed JsonData in a
 * field of one shared instance. Two files come through DG.ABMgr and one through
 * UIDatasMgr.LoadTextAsset; loadJsonData requests all three in advance.
 */
using UnityEngine;
using zenmeraDataModel;
using LitJson;

/// <summary>
/// 单例 Json 文件数据管理，包括读取、使用
/// </summary>
public class UIJsonDatasMgr
{
    private static UIJsonDatasMgr instance;

    /// <summary>
    /// 第1次访问时创建实例
    /// </summary>
    public static UIJsonDatasMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new UIJsonDatasMgr();
        }

        return instance;
    }

    /// <summary>
    /// LevelBaseDataJson数据
    /// </summary>
    private JsonData LevelBaseDataJsonData;
    /// <summary>
    /// Parses once and caches the result. If the text is empty, the field stays null, null is
    /// returned, and the next call tries again. The as-cast yields null when the loaded object is
    /// not a TextAsset.
    /// </summary>
    public JsonData GetLeveBaseDataJson()
    {
        if (LevelBaseDataJsonData == null)
        {
            TextAsset textAsset = DG.ABMgr.Load("Datas/LevelBaseData") as TextAsset;
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                LevelBaseDataJsonData = JsonMapper.ToObject(strData);
            }
        }
        return LevelBaseDataJsonData;
    }

    /// <summary>
    /// RobotLevelRank数据
    /// </summary>		
    private JsonData RobotLevelRankJsonData;
    public JsonData GetRobotLevelRankJson()
    {
        if (RobotLevelRankJsonData == null)
        {
            TextAsset textAsset = DG.ABMgr.Load("Datas/LevelRank") as TextAsset;
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                RobotLevelRankJsonData = JsonMapper.ToObject(strData);
            }
        }
        return RobotLevelRankJsonData;
    }	

    /// <summary>
    /// RobotInfoJsonData数据
    /// </summary>	
    private JsonData RobotInfoJsonData;	
    public JsonData GetRobotInfoJson()
    {
        if (RobotInfoJsonData == null)
        {
            // Uses UIDatasMgr rather than DG.ABMgr, but has the same caching and empty-text
            // behaviour as the two getters above.
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("jiqiren");
            string strData = textAsset.text;
            if (strData != null && strData.Length > 0)
            {
                RobotInfoJsonData = JsonMapper.ToObject(strData);
            }
        }
        return RobotInfoJsonData;
    }
    /// <summary>
    /// Calls the three getters only to fill their caches; the returned values are discarded.
    /// </summary>
    public void loadJsonData()
    {
        GetInstance().GetLeveBaseDataJson();
        GetInstance().GetRobotLevelRankJson();	
        GetInstance().GetRobotInfoJson();			
    }
}
