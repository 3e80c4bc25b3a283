using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cache of map background sprites from the map UI bundle, by resource name. CacheImageAsync loads
/// one on the next frame; when an HD picture arrives every map id using that name counts as HD
/// loaded and hdLoadCompleted fires.
/// </summary>
public class MapBgCacheManager : MonoBehaviour
{
    public delegate void ImageLoadedDelegate(int id, Sprite sprite);
    public event ImageLoadedDelegate hdLoadCompleted;

    private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    private HashSet<string> loading = new HashSet<string>();
    private HashSet<int> hdLoaded = new HashSet<int>();

    public void CacheImageAsync(string name, bool isHD, int id)
    {
        if (sprites.ContainsKey(name))
        {
            if (isHD)
            {
                MarkHDLoaded(name, id);
            }
            return;
        }
        if (loading.Contains(name))
        {
            return;
        }
        loading.Add(name);
        StartCoroutine(LoadImage(name, isHD, id));
    }

    IEnumerator LoadImage(string name, bool isHD, int id)
    {
        yield return null;
        Sprite sprite = GetImage(name);
        loading.Remove(name);
        if (isHD)
        {
            MarkHDLoaded(name, id);
            if (hdLoadCompleted != null)
            {
                hdLoadCompleted(id, sprite);
            }
        }
    }

    void MarkHDLoaded(string name, int id)
    {
        hdLoaded.Add(id);
        List<int> ids = UIDatasMgr.GetInstance().GetMapBgIdOfHDResouceName(name);
        if (ids != null)
        {
            hdLoaded.UnionWith(ids);
        }
    }

    public bool GetHDBgLoaded(int id)
    {
        return hdLoaded.Contains(id);
    }

    /// <summary>
    /// The cached sprite, loaded at once on a miss.
    /// </summary>
    public Sprite GetImage(string name)
    {
        Sprite sprite;
        if (!sprites.TryGetValue(name, out sprite))
        {
            sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundleMapUI, name);
            sprites[name] = sprite;
        }
        return sprite;
    }
}
