/*
 * Reads and writes a reward as the pair [rewardId, props]. SetJsonData clears the fields and then
 * fills them from the array. ToJson rebuilds the same shape, and Equals compares that rebuilt JSON
 * with another value through JsonHelper.
 */
using LitJson;

/// <summary>
/// A server reward, kept as JSON [rewardId, [{id, num}, ...]]. A struct: SaRewardMgr fills a fresh
/// array in place.
/// </summary>
public struct SaReward
{
    public int rewardId;
    public BrProp[] props;

    public bool IsValid()
    {
        return rewardId > 0 && null != props && props.Length > 0;
    }

    public void SetJsonData(JsonData data)
    {
        rewardId = 0;
        props = null;
        // Null, a non-array or fewer than two entries leaves the reward empty, so IsValid is
        // false.
        if (null == data || !data.IsArray || data.Count < 2)
        {
            return;
        }
        rewardId = (int)data[0];
        JsonData jprops = data[1];
        // A non-array second entry keeps the id but leaves props null, which IsValid rejects.
        if (null != jprops && jprops.IsArray)
        {
            props = new BrProp[jprops.Count];
            for (int i = 0; i < jprops.Count; i++)
            {
                props[i].SetJsonData(jprops[i]);
            }
        }
    }

    public bool Equals(JsonData data)
    {
        return JsonHelper.Equals(ToJson(), data);
    }

    public JsonData ToJson()
    {
        JsonData jprops = new JsonData();
        jprops.SetJsonType(JsonType.Array);
        if (null != props)
        {
            for (int i = 0; i < props.Length; i++)
            {
                JsonData prop = new JsonData();
                prop["id"] = (int)props[i].propId;
                prop["num"] = props[i].propNum;
                jprops.Add(prop);
            }
        }
        JsonData data = new JsonData();
        data.Add(rewardId);
        data.Add(jprops);
        return data;
    }
}
