// Stand-in for the Unity engine (player loop): the frame loop that drives scripts, coroutines, Invoke, destroys and scene loads.
//
// Host/test API (not part of Unity):
//   Engine.Start(assetsRoot, persistentDataPath)  resets ALL engine state (objects, scenes, time, prefs, input, asset caches)
//                                                 and loads PlayerPrefs; null arguments pick the nearest "Assets" folder
//                                                 above the current directory and a temp folder. Starts in an empty scene "".
//   Engine.Step(dt)        one frame: time advances by dt (scaled by Time.timeScale), queued input becomes current, then
//                          Start (new behaviours), Update, coroutines (null/WaitForSeconds/...), Invoke, LateUpdate,
//                          async operations (scene/bundle loads; they finish on the first frame after they were made),
//                          SceneManager.LoadScene requests, WaitForEndOfFrame coroutines, destroys.
//   Engine.Run(seconds, dt = 1/30)  frames until the unscaled clock advanced by seconds.
//   Engine.RootObjects()   roots of loaded scenes (in load order) then of DontDestroyOnLoad.
//   Engine.FindByPath("Root/Child/Button")  object by its path from a root, inactive ones included.
//   Engine.Pause(bool)     OnApplicationPause on every enabled behaviour.
//   Engine.Quit()          OnApplicationQuit on every enabled behaviour, then destroys everything and saves PlayerPrefs.
//   Engine.Errors          LogError/LogException messages (exceptions thrown by scripts are caught and logged, as in Unity).
//   Engine.OpenedUrls      URLs passed to Application.OpenURL.   Engine.QuitRequested  Application.Quit() was called.
//   Engine.Reachability    what Application.internetReachability answers.
// SceneManager.LoadScene called outside a frame (from the host) loads at once; inside a frame it loads at its end.
// Input for the next frames is queued with Input.SimulateTouch/SimulateTap/SimulateKeyUp/SimulateKeyPress.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Only these callbacks are ever called by the loop. Unity's other player-loop messages,
        /// such as FixedUpdate and OnGUI, are never called here.
        /// </summary>
        enum Magic { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, Count }

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public float due, rate;
            public bool cancelled;
        }

        class PendingDestroy
        {
            public Object obj;
            public float due;
        }

        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> s_SceneRequests = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly Dictionary<Type, MethodInfo[]> s_MagicCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;
        static bool s_InStep;

        public static readonly List<string> Errors = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string AssetsRoot { get; private set; }
        public static string PersistentDataPath { get; private set; }

        static Engine()
        {
            ResetState();
        }

        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData("", -1);
                    s_Scenes.Add(s_Active);
                }
                return s_Active;
            }
            set { s_Active = value; }
        }
        internal static SceneData DontDestroySceneData { get { return s_DontDestroy; } }

        public static void Start(string assetsRoot, string persistentDataPath)
        {
            AssetsRoot = assetsRoot != null ? Path.GetFullPath(assetsRoot) : FindAssetsFolder();
            PersistentDataPath = persistentDataPath != null ? Path.GetFullPath(persistentDataPath) : Path.Combine(Path.GetTempPath(), "unity-persistent");
            Directory.CreateDirectory(PersistentDataPath);
            ResetState();
        }

        static void ResetState()
        {
            if (AssetsRoot == null) AssetsRoot = FindAssetsFolder();
            if (PersistentDataPath == null) PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
            s_Scenes.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Operations.Clear();
            s_SceneRequests.Clear();
            Errors.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            s_InStep = false;
            s_DontDestroy = new SceneData("DontDestroyOnLoad", -1);
            s_Active = new SceneData("", -1);
            s_Scenes.Add(s_Active);
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.targetFrameRate = -1;
            Debug.unityLogger.logEnabled = true;
            PlayerPrefs.Load();
            AssetLoader.Reset();
        }

        static string FindAssetsFolder()
        {
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                if (d.Name == "Assets") return d.FullName;
                string sub = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(sub)) return sub;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        // ---- Frame loop ----

        public static void Step(float dt)
        {
            s_InStep = true;
            try
            {
                Time.Advance(dt);
                Input.NextFrame();
                List<MonoBehaviour> list = CollectBehaviours();
                foreach (MonoBehaviour b in list)
                {
                    if (!b.m_Started && Runnable(b))
                    {
                        b.m_Started = true;
                        CallMagic(b, Magic.Start);
                    }
                }
                foreach (MonoBehaviour b in list)
                {
                    if (b.m_Started && Runnable(b)) CallMagic(b, Magic.Update);
                }
                Animator.FireEvents();
                RunCoroutines(false);
                RunInvokes();
                foreach (MonoBehaviour b in list)
                {
                    if (b.m_Started && Runnable(b)) CallMagic(b, Magic.LateUpdate);
                }
                RunOperations();
                while (s_SceneRequests.Count > 0)
                {
                    KeyValuePair<string, LoadSceneMode> r = s_SceneRequests[0];
                    s_SceneRequests.RemoveAt(0);
                    LoadSceneNow(r.Key, r.Value);
                }
                RunCoroutines(true);
                RunDestroys();
            }
            finally
            {
                s_InStep = false;
            }
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            float end = Time.unscaledTime + seconds - dt * 0.001f;
            while (Time.unscaledTime < end) Step(dt);
        }

        static bool Runnable(MonoBehaviour b) { return !b.m_Destroyed && b.m_EnabledState; }

        static List<MonoBehaviour> CollectBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in RootObjects()) CollectBehaviours(root, list);
            return list;
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (Component c in go.m_Components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_EnabledState) list.Add(mb);
            }
            foreach (Transform t in go.transform.m_Children) CollectBehaviours(t.m_GameObject, list);
        }

        public static IEnumerable<GameObject> RootObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (SceneData s in s_Scenes) roots.AddRange(s.roots);
            roots.AddRange(s_DontDestroy.roots);
            roots.RemoveAll(g => g.m_Destroyed);
            return roots;
        }

        public static GameObject FindByPath(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in RootObjects())
            {
                if (root.m_Name != parts[0]) continue;
                if (parts.Length == 1) return root;
                Transform t = root.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        // Every object of loaded scenes and DontDestroyOnLoad, depth first, inactive ones included.
        internal static List<GameObject> AllLiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in RootObjects()) AddTree(root, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.m_Children)
            {
                if (!t.m_GameObject.m_Destroyed) AddTree(t.m_GameObject, list);
            }
        }

        // Active objects (or their components) of the given type, for FindObjectOfType and Camera.main.
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in AllLiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                else found.AddRange(go.GetComponents(type));
            }
            return found;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in CollectBehaviours()) CallMagic(b, Magic.OnApplicationPause, paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in CollectBehaviours()) CallMagic(b, Magic.OnApplicationQuit);
            foreach (GameObject root in RootObjects()) DestroyNow(root);
            PlayerPrefs.Save();
        }

        // ---- Lifecycle ----

        internal static bool IsLive(GameObject go)
        {
            return !go.m_Destroyed && go.transform.root.m_GameObject.m_Scene != null;
        }

        // Brings every script of the subtree in line with its object's state: Awake on first activation,
        // OnEnable/OnDisable on changes, coroutines stopped on deactivation.
        internal static void Reconcile(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) ReconcileComponent(c);
            foreach (Transform t in go.transform.m_Children.ToArray()) Reconcile(t.m_GameObject);
        }

        internal static void ReconcileComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || mb.m_DestroyCalled || mb.m_GameObject == null) return;
            bool active = IsLive(mb.m_GameObject) && mb.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMagic(mb, Magic.Awake);
                if (mb.m_Destroyed) return;
                active = IsLive(mb.m_GameObject) && mb.m_GameObject.activeInHierarchy;
            }
            bool want = active && mb.m_Enabled;
            if (want && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                CallMagic(mb, Magic.OnEnable);
            }
            else if (!want && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                CallMagic(mb, Magic.OnDisable);
            }
            if (!active) StopCoroutinesOf(mb);
        }

        static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == mb) co.m_Done = true;
            }
        }

        static MethodInfo[] MagicMethods(Type type)
        {
            MethodInfo[] ms;
            if (s_MagicCache.TryGetValue(type, out ms)) return ms;
            ms = new MethodInfo[(int)Magic.Count];
            for (int i = 0; i < ms.Length; i++)
            {
                Magic m = (Magic)i;
                ms[i] = FindMethod(type, m.ToString(), m == Magic.OnApplicationPause ? 1 : 0);
            }
            s_MagicCache[type] = ms;
            return ms;
        }

        static void CallMagic(MonoBehaviour mb, Magic magic, params object[] args)
        {
            MethodInfo m = MagicMethods(mb.GetType())[(int)magic];
            if (m == null) return;
            object r = Call(m, mb, args.Length == 0 ? null : args);
            if (magic == Magic.Start && r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
        }

        // Instance method by name (any visibility, most derived first) with the given parameter count.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (s_MethodCache.TryGetValue(key, out found)) return found;
            for (Type k = type; k != null && found == null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_MethodCache[key] = found;
            return found;
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // ---- Coroutines and Invoke ----

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (co.Ready(endOfFrame)) co.MoveNext();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.owner == owner && (name == null || e.name == name)) e.cancelled = true;
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Exists(e => !e.cancelled && e.owner == owner && (name == null || e.name == name));
        }

        static void RunInvokes()
        {
            List<InvokeEntry> due = s_Invokes.FindAll(e => e.due <= Time.time);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (InvokeEntry e in due)
            {
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                MethodInfo m = FindMethod(e.owner.GetType(), e.name, 0);
                if (e.rate > 0f && m != null) e.due += e.rate;
                else e.cancelled = true;
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Call(m, e.owner, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- Async operations and scenes ----

        // The operation finishes (finish runs, then completed fires) on the first frame after the current one.
        internal static void Schedule(AsyncOperation op, Action finish)
        {
            op.m_StartFrame = Time.frameCount;
            op.m_Finish = finish;
            s_Operations.Add(op);
        }

        static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                // Here an operation completes on the first frame after it was scheduled, however
                // much it loads. In Unity, the number of frames an operation takes depends on the
                // load.
                if (Time.frameCount <= op.m_StartFrame) continue;
                if (!op.allowSceneActivation)
                {
                    op.m_Progress = 0.9f;
                    continue;
                }
                s_Operations.Remove(op);
                if (op.m_Finish != null)
                {
                    try { op.m_Finish(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                op.Complete();
            }
        }

        internal static void RequestScene(string name, LoadSceneMode mode)
        {
            if (s_InStep) s_SceneRequests.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
            else LoadSceneNow(name, mode);
        }

        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in s_Scenes.ToArray()) UnloadSceneNow(s);
            }
            SceneData scene = AssetLoader.BuildScene(name);
            s_Scenes.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;
            foreach (GameObject root in scene.roots.ToArray()) Reconcile(root);
        }

        internal static void UnloadSceneNow(SceneData s)
        {
            foreach (GameObject root in s.roots.ToArray()) DestroyNow(root);
            s.isLoaded = false;
            s_Scenes.Remove(s);
            if (s_Active == s) s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new PendingDestroy { obj = obj, due = Time.time + t });
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<PendingDestroy> due = s_Destroys.FindAll(d => d.due <= Time.time);
                if (due.Count == 0) return;
                s_Destroys.RemoveAll(d => d.due <= Time.time);
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                AddTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray()) DisableForDestroy(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray()) CallOnDestroy(c);
                }
                if (go.m_Destroyed) return;
                go.transform.Detach();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                DisableForDestroy(comp);
                CallOnDestroy(comp);
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DisableForDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !mb.m_EnabledState) return;
            mb.m_EnabledState = false;
            CallMagic(mb, Magic.OnDisable);
        }

        static void CallOnDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutinesOf(mb);
            CancelInvoke(mb, null);
            if (!mb.m_Awoken || mb.m_DestroyCalled) return;
            mb.m_DestroyCalled = true;
            CallMagic(mb, Magic.OnDestroy);
        }
    }
}
