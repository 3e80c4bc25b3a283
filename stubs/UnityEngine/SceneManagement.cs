// Stand-in for the Unity engine (UnityEngine.SceneManagement, AsyncOperation): scenes built from Assets/Scenes/<name>.json, sync and async loads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int buildIndex;
        public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();

        public SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public void AddRoot(GameObject go)
        {
            go.m_Scene = this;
            roots.Add(go);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal int m_StartFrame;
        internal Action m_Finish;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        // A handler added after completion runs at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            m_IsDone = true;
            m_Progress = 1f;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c == null) return;
            try { c(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data != null ? m_Data.name : null; } }
        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
        public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
        public bool IsValid() { return m_Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            GetRootGameObjects(list);
            return list.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            // An invalid scene gives an empty list here, and an unloaded one is not checked,
            // whereas Unity throws an ArgumentException for an invalid or unloaded scene.
            if (m_Data == null) return;
            foreach (GameObject go in m_Data.roots)
            {
                if (!go.m_Destroyed) rootGameObjects.Add(go);
            }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneData); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Engine.s_Scenes)
            {
                if (s.name == name) return new Scene(s);
            }
            return new Scene(null);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!AssetLoader.SceneExists(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Engine.RequestScene(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!AssetLoader.SceneExists(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.Schedule(op, () => Engine.LoadSceneNow(sceneName, mode));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || Engine.s_Scenes.Count < 2) return null;
            AsyncOperation op = new AsyncOperation();
            Engine.Schedule(op, () => Engine.UnloadSceneNow(scene.m_Data));
            return op;
        }
    }
}
