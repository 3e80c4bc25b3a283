/*
 * A lazily created singleton that caches AssetBundles loaded from streamingAssetsPath, keyed by
 * file name. Synchronous calls load and cache a bundle on first use. Asynchronous loads are
 * tracked as request groups; when Unity reports completion, the bundle is cached and the caller's
 * callback runs. PreloadMutipleAssetBundlesAsync chains these async loads one at a time through a
 * shared index and then invokes a single final callback, and only one such chain is held at a
 * time.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class SaResourcesLoader {

    public delegate void LoadABAsyncCompleted();

    /// <summary>
    /// Holds an entry only for bundles that loaded successfully.
    /// </summary>
    Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
    Dictionary<string, string> abNameToResName = new Dictionary<string, string>();

    class ABCreateRequestGroup
    {
        public AssetBundleCreateRequest request;
        public string abName = null;

        public LoadABAsyncCompleted completed;
    }
    
    List<ABCreateRequestGroup> allABCreateRequests = new List<ABCreateRequestGroup>();
    List<string> allAssetBundlesWaitingForLoad = null;

    int assetBundleLoadIndex = 0;

    LoadABAsyncCompleted allAssetBundleLoaded = null;

    static SaResourcesLoader instance = null;

    public static SaResourcesLoader GetInstance()
    {
        if(instance == null)
        {
            instance = new SaResourcesLoader();
        }
        return instance;
    }

    public AssetBundle GetAssetBundle(string name)
    {
        AssetBundle ab = null;
        // A missing entry triggers a synchronous load; the second lookup returns null if that load
        // failed.
        if(!assetBundles.TryGetValue(name, out ab))
        {
            PreloadAssetBundle(name);
        }

        if (!assetBundles.TryGetValue(name, out ab)) //重新取一次
        {
            return null;
        }
        return ab;
    }

    public void UnloadAssetBundle(string name)
    {
        AssetBundle ab = null;
        if(assetBundles.TryGetValue(name, out ab))
        {
            ab.Unload(true); //同时unload该ab加载出的所有对象
            assetBundles.Remove(name);
        }
    }

    public T LoadAsset<T>(string abName, string assetName) where T : Object
    {
        AssetBundle ab = null;
        if(!assetBundles.TryGetValue(abName, out ab))
        {
            ab = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, abName));
            if(ab)
            {
                assetBundles[abName] = ab;
            }
        }
        T obj = null;
        if (ab)
        {
            obj = ab.LoadAsset<T>(assetName);
        }
        else
        {
            string name = null;
            abNameToResName.TryGetValue(abName, out name);
            // When no bundle loads, Resources.Load is used only if a non-empty name is mapped for
            // this bundle; otherwise the result is null.
            if (!string.IsNullOrEmpty(name))
            {
                obj = Resources.Load<T>(assetName);
            }
        }
        return obj;
    }

    public void PreloadAssetBundle(string abName)
    {
        AssetBundle ab = null;
        if (!assetBundles.TryGetValue(abName, out ab))
        {
            ab = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, abName));
            if (ab)
            {
                assetBundles[abName] = ab;
            }
        }
    }

    public void PreloadMutipleAssetBundles(List<string> abNames)
    {
        foreach(var name in abNames)
        {
            PreloadAssetBundle(name);
        }
    }

    #region Load AssetBundle Async

    public void PreloadAssetBundleAsync(string abName, LoadABAsyncCompleted completed)
    {
        AssetBundle ab = null;
        if (!assetBundles.TryGetValue(abName, out ab))
        {
            AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, abName));
            // A priority of 100 raises these loads above default-priority async operations in
            // Unity's queue.
            req.priority = 100;

            req.completed += PreloadAssetBundleFinished;

            ABCreateRequestGroup group = new ABCreateRequestGroup();
            group.request = req;
            group.abName = abName;
            group.completed = completed;

            allABCreateRequests.Add(group);
        }
        else
        {
            // A bundle that is already cached runs the callback synchronously, before this method
            // returns.
            completed();
        }
    }

    public void PreloadMutipleAssetBundlesAsync(List<string> abNames, LoadABAsyncCompleted completed)
    {
        // Replacing these fields redirects any chain already in flight: its pending callback
        // continues with the new list and index.
        allAssetBundlesWaitingForLoad = abNames;
        assetBundleLoadIndex = 0;
        allAssetBundleLoaded = completed;
        DoPreloadAssetBundle();
    }

    public void CancelPreloadMutipleAssetBundlesAsync()
    {
        // With the list cleared, the next pending callback returns at once, so no further loads
        // and no final callback run; a load already started still completes and is cached.
        allAssetBundlesWaitingForLoad = null;
        assetBundleLoadIndex = 0;
        allAssetBundleLoaded = null;
    }

    void PreloadAssetBundleFinished<AsyncOperation>(AsyncOperation req)
    {
        AssetBundleCreateRequest abCreateReq = req as AssetBundleCreateRequest;
        for(int i = 0; i != allABCreateRequests.Count; ++i)
        {
            ABCreateRequestGroup group = allABCreateRequests[i];
            // Finds the group for the finished request and removes it before the callback, so a
            // callback that starts another load sees a current list.
            if(group.request.Equals(abCreateReq))
            {
                AssetBundle ab = abCreateReq.assetBundle;
                if (ab)
                {
                    assetBundles[group.abName] = ab;
                }
                LoadABAsyncCompleted targetAction = group.completed;

                allABCreateRequests.RemoveAt(i);
                targetAction();

                break;
            }
        }
    }

    void DoPreloadAssetBundle()
    {
        if (allAssetBundlesWaitingForLoad == null)
            return;

        if (assetBundleLoadIndex >= allAssetBundlesWaitingForLoad.Count)
        {
            if (allAssetBundleLoaded != null)
            {
                allAssetBundleLoaded();
            }
            return;
        }

        int index = assetBundleLoadIndex;
        // The index advances before the call because a cached bundle calls back synchronously and
        // re-enters this method; with a list [a, b] where both are cached, the calls recurse
        // straight through to the final callback.
        ++assetBundleLoadIndex;
        GetInstance().PreloadAssetBundleAsync(allAssetBundlesWaitingForLoad[index], () =>
        {
            DoPreloadAssetBundle();
        });
    }

    #endregion
}
