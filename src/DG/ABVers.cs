/*
 * Keeps the per-bundle version table for the app, stored as a JSON array in PlayerPrefs under
 * kABVers with the launcher config text as fallback. The lazily built singleton runs CheckCache,
 * then Read, then maps each bundle name to its array index, so GetVersion and Index depend on Init
 * having finished. CheckCache reconciles stored versions with the shipped config, wiping or
 * replacing entries and clearing Unity's bundle cache for replaced bundles before Read loads the
 * table.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace DG
{
    public class ABVers : IABMgrVers
    {
        /// <summary>
        /// PlayerPrefs key holding the saved version table as a JSON array.
        /// </summary>
        public const string kABVers = "DG_ABVers";

        static ABVers instance = null;
        public static ABVers Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ABVers();
                    instance.Init();
                }
                return instance;
            }
        }

        ABVer[] versions;
        Dictionary<string, int> bundle2Ver = new Dictionary<string, int>();

        public static void CleanCache()
        {
            // Storing an empty string makes Read fall back to the launcher config.
            PlayerPrefs.SetString(kABVers, string.Empty);
            PlayerPrefs.Save();

            Caching.ClearCache();
        }

        #region IABMgrVers
        public ABVer GetVersion(string bundle)
        {
            if (bundle2Ver.ContainsKey(bundle))
            {
                var idx = bundle2Ver[bundle];
                return versions[idx];
            }

            // Unknown bundles get a new ABVer that is not added to the table or the map.
            return new ABVer(bundle);
        }

        public ABVer[] GetVersions()
        {
            // Returns the live array, so changes by callers alter the table GetVersion reads.
            return versions;
        }

        public void SaveVersions(ABVer[] vers)
        {
            // A null or empty array leaves the stored value unchanged.
            if (vers != null && vers.Length > 0)
            {
                var jdata = new JsonData();
                for (int i = 0; i < vers.Length; i++)
                {
                    jdata.Add(vers[i].toJson());
                }

                PlayerPrefs.SetString(kABVers, jdata.ToJson());
                PlayerPrefs.Save();
            }
        }
        #endregion


        public ABVer[] CopyVersions()
        {
            if (versions == null)
            {
                return null;
            }
            ABVer[] vers = new ABVer[versions.Length];
            for (int i = 0; i < vers.Length; i++)
            {
                vers[i] = versions[i];
            }
            return vers;
        }

        public int Index(string bundle)
        {
            if (bundle2Ver.ContainsKey(bundle))
            {
                return bundle2Ver[bundle];
            }

            return -1;
        }

        #region Private
        void Init()
        {
            //clean Cached if package upgrade.

            CheckCache();
            Read();

            for (int i = 0; i < versions.Length; i++)
            {
                // Duplicate bundle names keep the last index.
                bundle2Ver[versions[i].bundle] = i;
            }
        }

        void CheckCache()
        {
            string szVers = PlayerPrefs.GetString(kABVers);

            // Nothing stored, or a two-character value such as "[]", means there is nothing to
            // reconcile and nothing is wiped.
            if (szVers == null || szVers.Length <= 2)
            {
                return;
            }

            var jdata = JsonMapper.ToObject(szVers);
            if (jdata == null || jdata.IsArray == false || jdata.Count == 0)
            {
                CleanCache();
                return;
            }

            var jconfig = JsonMapper.ToObject(ABLauncher.Current.Config.text);
            // A different entry count, e.g. 5 stored against 6 in the config, discards the whole
            // stored table.
            if (jconfig.Count != jdata.Count)
            {
                CleanCache();
                return;
            }

            bool change_ = false;

            ABVer[] cached = Parse(jdata);
            ABVer[] config = Parse(jconfig);

            Dictionary<string, int> question_ = ToQueryDict(config);
            for (int i = 0; i < cached.Length; i++)
            {
                var ver = cached[i];
                if (question_.ContainsKey(ver.bundle))
                {
                    //SERVER URL CHANGED!
                    var idx = question_[ver.bundle];
                    // The && binds first: the config entry replaces the stored one when the stored
                    // version is lower, or when versions match and the stored entry has a url.
                    // E.g. stored 3 with a url against config 3 is replaced; stored 3 with an
                    // empty url is kept.
                    if (ver.version < config[idx].version
                        || ver.version == config[idx].version && !string.IsNullOrEmpty(ver.url))
                    {
                        change_ = true;
                        cached[i] = config[idx];

                        // Drops Unity's cached copies of this bundle so the replaced entry is not
                        // served from the old download.
                        Caching.ClearAllCachedVersions(ver.bundle);
                    }
                }
            }

            if (change_)
            {
                // Saved before Read runs, so Read loads the reconciled table.
                SaveVersions(cached);
            }

        }

        ABVer[] Parse(JsonData data)
        {
            ABVer[] vers = new ABVer[data.Count];
            for (int i = 0; i < vers.Length; i++)
            {
                vers[i].SetJson(data[i]);
            }
            return vers;
        }

        Dictionary<string, int> ToQueryDict(ABVer[] data)
        {
            Dictionary<string, int> hash = new Dictionary<string, int>();
            for (int i = 0; i < data.Length; i++)
            {
                // As in Init, a repeated bundle name maps to its last index.
                hash[data[i].bundle] = i;
            }
            return hash;
        }

        void Read()
        {
            JsonData jdata = null;
            string szVers = PlayerPrefs.GetString(kABVers);

            if (szVers != null && szVers.Length > 2)
            {
                jdata = JsonMapper.ToObject(szVers);
            }

            // A malformed, non-array or empty stored value falls back to the config, which is
            // parsed as the table.
            if (jdata == null || jdata.IsArray == false || jdata.Count == 0)
            {
                jdata = JsonMapper.ToObject(ABLauncher.Current.Config.text);
            }

            versions = Parse(jdata);
        }
        #endregion
    }
}
