using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Cache of server answers keyed by request path. JSON answers are kept in memory and in
/// PlayerPrefs, so they survive a restart. Parsed rank arrays stay in memory only, and callers
/// may change the returned array in place.
/// </summary>
public class SaCache
{
    private const string kPrefix = "SaCache_";

    private static SaCache instance = null;

    public static SaCache Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaCache();
            }
            return instance;
        }
    }

    private Dictionary<string, JsonData> caches = new Dictionary<string, JsonData>();
    private Dictionary<string, SaRank[]> rankCaches = new Dictionary<string, SaRank[]>();

    public JsonData GetCache(string path)
    {
        JsonData data;
        if (caches.TryGetValue(path, out data))
        {
            return data;
        }
        string json = PlayerPrefs.GetString(kPrefix + path);
        if (!string.IsNullOrEmpty(json))
        {
            data = JsonMapper.ToObject(json);
            caches[path] = data;
        }
        return data;
    }

    /// <summary>
    /// A null value removes the entry.
    /// </summary>
    public void SetCache(string path, JsonData data)
    {
        if (null == data)
        {
            caches.Remove(path);
            PlayerPrefs.DeleteKey(kPrefix + path);
        }
        else
        {
            caches[path] = data;
            PlayerPrefs.SetString(kPrefix + path, data.ToJson());
        }
        SaAppMgr.SavePrefs();
    }

    public SaRank[] GetCacheRanks(string path)
    {
        SaRank[] ranks;
        rankCaches.TryGetValue(path, out ranks);
        return ranks;
    }

    public void SetCacheRanks(string path, SaRank[] ranks)
    {
        if (null == ranks)
        {
            rankCaches.Remove(path);
        }
        else
        {
            rankCaches[path] = ranks;
        }
    }
}
