// Stand-in for the Unity engine (Resources, AssetBundle, TextAsset): assets read from folders under Assets/ (see AssetLoader.cs and Assets/FORMAT.md).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string m_Text = "";
        byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text)
        {
            m_Text = text;
            m_Bytes = System.Text.Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(string text, byte[] bytes)
        {
            m_Text = text;
            m_Bytes = bytes;
        }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return m_Text; }
    }

    // Resources.Load(path) reads Assets/Resources/<path>.<any extension>.
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return AssetLoader.LoadFrom(Path.Combine(Engine.AssetsRoot, "Resources"), path, systemTypeInstance, false, AssetLoader.s_AssetCache);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    }

    // A bundle is a folder (e.g. StreamingAssets/datas/), or a zip file of one; its assets are the files in it, found by relative
    // path or by file name, with any extension.
    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        string m_Dir;
        readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            string name = Path.GetFileName(path.TrimEnd('/', '\\'));
            // Unity reads its own bundle format from a file, but this stub unzips the file into a
            // folder named path + ".unpacked" unless a loaded bundle already uses that folder. It
            // ignores an InvalidDataException from a file that is not a zip, then goes on with
            // that folder.
            if (File.Exists(path))
            {
                // A downloaded bundle is one file, the bundle's folder zipped; it is read from a copy unpacked beside it.
                string unpacked = path + ".unpacked";
                if (!s_Loaded.Exists(b => b.m_Dir == Path.GetFullPath(unpacked)))
                {
                    if (Directory.Exists(unpacked)) Directory.Delete(unpacked, true);
                    try { System.IO.Compression.ZipFile.ExtractToDirectory(path, unpacked); }
                    catch (InvalidDataException) { }
                }
                path = unpacked;
            }
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string dir = Path.GetFullPath(path);
            foreach (AssetBundle b in s_Loaded)
            {
                if (b.m_Dir == dir)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            AssetBundle ab = new AssetBundle();
            ab.m_Dir = dir;
            ab.m_Name = name;
            s_Loaded.Add(ab);
            return ab;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest();
            Engine.Schedule(req, () => req.m_AssetBundle = LoadFromFile(path));
            return req;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public Object LoadAsset(string name, Type type)
        {
            return AssetLoader.LoadFrom(m_Dir, name, type, true, m_Cache);
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest req = new AssetBundleRequest();
            Engine.Schedule(req, () => req.m_Asset = LoadAsset(name, type));
            return req;
        }

        public bool Contains(string name) { return AssetLoader.FindFile(m_Dir, name, typeof(Object), true) != null; }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Cache.Values)
                {
                    if (o != null) o.m_Destroyed = true;
                }
            }
            m_Cache.Clear();
            m_Destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;
        public AssetBundle assetBundle { get { return m_AssetBundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
