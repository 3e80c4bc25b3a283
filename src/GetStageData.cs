using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-goal and prop art lookups for the UI. Prop icons are the sprites "ui_prop_&lt;BrPropId name&gt;"
/// (HD: "ui_prop_hd_&lt;name&gt;") of the public UI bundle; goal icons come from the UI bridge.
/// </summary>
public static class GetStageData
{
    const string kItemPackagePrefab = "ItemPackage";

    public static Sprite GetToolSpriteByPropId(BrPropId propId)
    {
        return SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_prop_" + propId);
    }

    public static Sprite GetHDToolSpriteByPropId(BrPropId propId)
    {
        return SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_prop_hd_" + propId);
    }

    /// <summary>
    /// A new instance of the prop icon package (an Image showing the prop); the caller parents it.
    /// </summary>
    public static GameObject ItemPackageByPropId(BrPropId propId)
    {
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>(SaConst.kAssetBundlePublicUI, kItemPackagePrefab);
        GameObject go = Object.Instantiate(prefab);
        go.GetComponent<Image>().sprite = GetToolSpriteByPropId(propId);
        return go;
    }

    /// <summary>
    /// Goal icons of the level in goal order, only for goals with an id.
    /// </summary>
    public static List<Sprite> GetTaskPics(int level, bool fromBridge)
    {
        List<Sprite> pics = new List<Sprite>();
        foreach (int taskId in GetTaskIds(GetLevel(level, fromBridge)))
        {
            if (taskId > 0)
            {
                pics.Add(BridgeMgr.Instance.UIBridgeImp.GetCollectSpr(taskId));
            }
        }
        return pics;
    }

    /// <summary>
    /// Goal counts of the level, lined up with GetTaskPics.
    /// </summary>
    public static List<int> GetTaskNeedNums(int level, bool fromBridge)
    {
        BrLevelData data = GetLevel(level, fromBridge);
        int[] taskIds = GetTaskIds(data);
        int[] needNums = { data.taskNeedNum1, data.taskNeedNum2, data.taskNeedNum3, data.taskNeedNum4 };
        List<int> nums = new List<int>();
        for (int i = 0; i < taskIds.Length; i++)
        {
            if (taskIds[i] > 0)
            {
                nums.Add(needNums[i]);
            }
        }
        return nums;
    }

    /// <summary>
    /// fromBridge reads the level as the game bridge serves it; otherwise the map's level table.
    /// </summary>
    static BrLevelData GetLevel(int level, bool fromBridge)
    {
        if (fromBridge)
        {
            return BridgeMgr.Instance.UIBridgeImp.GetLevelData(level);
        }
        return UIDatasMgr.GetInstance().GetLeveBaseDataByLevelId(level);
    }

    static int[] GetTaskIds(BrLevelData data)
    {
        return new int[] { data.taskId1, data.taskId2, data.taskId3, data.taskId4 };
    }
}
