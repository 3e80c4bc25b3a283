using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG
{
    /// <summary>
    /// Loads game assets by asset-style path ("Datas/LevelBaseData", "GuanKa/pack1/guanka1",
    /// "Prefabs/gui/maskBlock"); sits on the persistent "Global" prefab.
    /// Path scheme: the folder of the path, lower-cased with '/' turned into '_', names the bundle
    /// ("datas", "guanka_pack1", "prefabs_gui") and the last part names the asset in it
    /// ("LevelBaseData", "guanka1", "maskBlock"). A bundle is Application.streamingAssetsPath/bundle
    /// (DownloadPath(bundle) once ABUpdater has recorded a downloaded version), opened with
    /// AssetBundle.LoadFromFile on first use. When that bundle is not shipped (not in the
    /// version list ABVers, read from ABLauncher.Config) or does not hold the asset, it is read with
    /// Resources.Load(path), i.e. from Assets/Resources/path.
    /// infos (inspector) gives bundles their scope and the preload/reserved flags; a bundle not
    /// listed there is Global and is never unloaded by scope.
    /// </summary>
    public class ABMgr : MonoBehaviour
    {
        public delegate bool ShouldReserved(string bundle);

        public ABInfo[] infos;

        /// <summary>
        /// Asked for each bundle while UnLoadBundles runs; true keeps the bundle loaded.
        /// </summary>
        public ShouldReserved delegateReserved;

        /// <summary>
        /// Raised when PreLoadBundles(scope) has opened the scope's bundles.
        /// </summary>
        public event VoidCallBack eventPreload;

        static ABMgr sCurrent = null;

        public static ABMgr Current
        {
            get { return sCurrent; }
        }

        // Opened bundles by name; null for a bundle that is not shipped.
        Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        void Awake()
        {
            sCurrent = this;
        }

        void OnDestroy()
        {
            if (sCurrent == this)
            {
                sCurrent = null;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            return Current.LoadAsset(path, type);
        }

        /// <summary>
        /// Opens the bundles holding the given asset paths.
        /// </summary>
        public static void PreLoadBundles(string[] resources)
        {
            for (int i = 0; i < resources.Length; i++)
            {
                Current.OpenBundle(Current.GetBundleName(resources[i]));
            }
        }

        public static void PreLoadBundles(Scope scope)
        {
            ABMgr mgr = Current;
            if (mgr.infos != null)
            {
                for (int i = 0; i < mgr.infos.Length; i++)
                {
                    if (mgr.infos[i].scope == scope && mgr.infos[i].preload)
                    {
                        mgr.OpenBundle(mgr.infos[i].bundle);
                    }
                }
            }
            if (mgr.eventPreload != null)
            {
                mgr.eventPreload();
            }
        }

        /// <summary>
        /// Closes the opened bundles of scope, except reserved ones (flag in infos or
        /// delegateReserved).
        /// </summary>
        public static void UnLoadBundles(Scope scope, bool unloadAllLoadedObjects)
        {
            ABMgr mgr = Current;
            List<string> names = new List<string>(mgr.bundles.Keys);
            foreach (string name in names)
            {
                AssetBundle bundle = mgr.bundles[name];
                if (bundle == null)
                {
                    continue;
                }
                ABInfo info = mgr.GetInfo(name);
                if (info.scope != scope || info.reserved)
                {
                    continue;
                }
                if (mgr.delegateReserved != null && mgr.delegateReserved(name))
                {
                    continue;
                }
                bundle.Unload(unloadAllLoadedObjects);
                mgr.bundles.Remove(name);
            }
        }

        public string GetBundleName(string path)
        {
            int slash = path.LastIndexOf('/');
            string folder = slash < 0 ? path : path.Substring(0, slash);
            return folder.ToLowerInvariant().Replace('/', '_');
        }

        Object LoadAsset(string path, Type type)
        {
            AssetBundle bundle = OpenBundle(GetBundleName(path));
            if (bundle != null)
            {
                int slash = path.LastIndexOf('/');
                Object asset = bundle.LoadAsset(path.Substring(slash + 1), type);
                if (asset != null)
                {
                    return asset;
                }
            }
            return Resources.Load(path, type);
        }

        AssetBundle OpenBundle(string name)
        {
            AssetBundle bundle;
            if (!bundles.TryGetValue(name, out bundle))
            {
                // "datas" is opened by UIDatasMgr (its text tables), which is handed a downloaded build in place of the
                // shipped one; a bundle can be loaded only once.
                bool downloaded = ABVers.Instance.Index(name) >= 0 && !string.IsNullOrEmpty(ABVers.Instance.GetVersion(name).url);
                if (name == "datas" && downloaded)
                {
                    UIDatasMgr.GetInstance().assetBundle = AssetBundle.LoadFromFile(DownloadPath(name));
                }
                bundle = name == "datas" ? UIDatasMgr.GetInstance().assetBundle
                    : ABVers.Instance.Index(name) < 0 ? null
                    : AssetBundle.LoadFromFile(downloaded ? DownloadPath(name) : System.IO.Path.Combine(Application.streamingAssetsPath, name));
                bundles[name] = bundle;
            }
            return bundle;
        }

        /// <summary>
        /// Where ABDownloader puts a newer build of a bundle; a bundle whose version has a url is read from there.
        /// </summary>
        public static string DownloadPath(string bundle)
        {
            return System.IO.Path.Combine(Application.persistentDataPath, "AssetBundles", bundle);
        }

        ABInfo GetInfo(string name)
        {
            if (infos != null)
            {
                for (int i = 0; i < infos.Length; i++)
                {
                    if (infos[i].bundle == name)
                    {
                        return infos[i];
                    }
                }
            }
            ABInfo info = new ABInfo();
            info.bundle = name;
            info.scope = Scope.Global;
            return info;
        }
    }
}
