// Stand-in for the Unity engine (asset import and scene/prefab deserialization): builds GameObject trees from plain JSON descriptions under Assets/.
//
// Asset description format (also in Assets/FORMAT.md). JSON; // comments and trailing commas are allowed.
//   Prefab  <path>.prefab.json : one object description (the root).
//   Scene   Scenes/<name>.json : { "buildIndex": 0, "roots": [ object, ... ] }
//   Object  { "name": "Panel",                 default "GameObject"
//             "active": true,                  default true
//             "tag": "MainCamera", "layer": 5, defaults "Untagged", 0
//             "transform": { "localPosition": [0,1,0], "localScale": [1,1,1], "localEulerAngles": [0,0,90] },
//             "rectTransform": { "anchoredPosition": [0,-40], "sizeDelta": [720,1280], "anchorMin": [0,0],
//                                "anchorMax": [1,1], "pivot": [0.5,0.5], "localScale": [1,1,1] },
//             "components": [ { "type": "UnityEngine.UI.Text", "enabled": true, "fields": { "text": "Hi", "fontSize": 30 } } ],
//             "children": [ object, ... ] }
//     An object gets a RectTransform when it has "rectTransform", or when it has no "transform" and its parent has one.
//     Component "type": full type name, or the simple class name when that is unique. "fields": instance fields (public or
//     private, inherited too) or settable properties, set by reflection.
//   Values by target type: numbers; strings; booleans; enums by name ("Left", "A, B") or number; Vector2/3/4, Color,
//     Color32, Rect, Quaternion as an array of the constructor's numbers ([r,g,b,a]) or as an object ({"x":1,"y":2});
//     arrays and List<T> as arrays; [Serializable] classes and structs as objects of their fields; null.
//     References inside the same file: {"ref": "Panel/Title"} (path from a top object, first segment = its name;
//     in a prefab a path relative to the root works too; "" is the root) gives the GameObject, or the component of the
//     field's type on it; add "type": "UnityEngine.UI.Text" to pick another component.
//     References to assets: {"asset": "Resources/Prefabs/cell"} or just "Resources/Prefabs/cell": a path under Assets/
//     without extension. A *.prefab.json gives the template GameObject (or the field type's component on it), a
//     .json/.txt/.bytes file gives a TextAsset; art types (Sprite, AudioClip, Font, ...) give a blank placeholder
//     named after the asset whether or not a file exists. Add "type" to load as another type.
// Prefab templates are in no scene and never run scripts; Object.Instantiate makes live copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        class Context
        {
            public readonly List<GameObject> tops = new List<GameObject>();
            public readonly List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
        }

        internal static readonly JsonDocumentOptions s_JsonOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        // Assets loaded through Resources and through {"asset":...} references: the same file gives the same object.
        internal static readonly Dictionary<string, Object> s_AssetCache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static void Reset()
        {
            s_AssetCache.Clear();
            AssetBundle.s_Loaded.Clear();
        }

        // ---- Files ----

        static string ScenePath(string name) { return Path.Combine(Engine.AssetsRoot, "Scenes", name + ".json"); }

        internal static bool SceneExists(string name) { return File.Exists(ScenePath(name)); }

        static string Stem(string fileName)
        {
            int dot = fileName.IndexOf('.');
            return dot < 0 ? fileName : fileName.Substring(0, dot);
        }

        static bool IsPrefabFile(string f) { return f.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase); }

        static bool IsTextFile(string f)
        {
            string ext = Path.GetExtension(f).ToLowerInvariant();
            return !IsPrefabFile(f) && (ext == ".json" || ext == ".txt" || ext == ".bytes");
        }

        static bool Fits(string file, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return IsPrefabFile(file);
            if (type == typeof(TextAsset)) return IsTextFile(file);
            if (type == typeof(Object)) return IsPrefabFile(file) || IsTextFile(file);
            if (type == typeof(Spine.Unity.SkeletonDataAsset)) return !IsPrefabFile(file);
            return !IsPrefabFile(file) && !IsTextFile(file);
        }

        // The file for an asset name or relative path with any extension; with byName, also searched by file name in the whole folder.
        internal static string FindFile(string dir, string name, Type type, bool byName)
        {
            name = name.Replace('\\', '/').Trim('/');
            string full = Path.Combine(dir, name);
            if (File.Exists(full) && Fits(full, type)) return full;
            string stem = Stem(Path.GetFileName(full));
            string folder = Path.GetDirectoryName(full);
            string found = Directory.Exists(folder) ? Pick(Directory.GetFiles(folder), stem, type) : null;
            if (found == null && byName && Directory.Exists(dir)) found = Pick(Directory.GetFiles(dir, "*", SearchOption.AllDirectories), stem, type);
            return found;
        }

        static string Pick(string[] files, string stem, Type type)
        {
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta")) continue;
                if (string.Equals(Stem(Path.GetFileName(f)), stem, StringComparison.OrdinalIgnoreCase) && Fits(f, type)) return f;
            }
            return null;
        }

        static bool IsArtType(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !t.IsAbstract
                && !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
                && t != typeof(TextAsset) && t != typeof(AssetBundle) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // Loads the asset 'name' of the folder dir as 'type', cached per folder.
        internal static Object LoadFrom(string dir, string name, Type type, bool byName, Dictionary<string, Object> cache)
        {
            string file = FindFile(dir, name, type, byName);
            Object o;
            if (file != null && IsPrefabFile(file))
            {
                if (!cache.TryGetValue(file, out o)) o = LoadPrefab(file, cache);
                GameObject template = (GameObject)o;
                if (template == null || typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object)) return template;
                return template.GetComponent(type);
            }
            if (file != null && IsTextFile(file) && type.IsAssignableFrom(typeof(TextAsset)))
            {
                if (!cache.TryGetValue(file, out o))
                {
                    o = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
                    o.m_Name = Stem(Path.GetFileName(file));
                    cache[file] = o;
                }
                return o;
            }
            if (!IsArtType(type)) return null;
            string assetName = Stem(Path.GetFileName(name.Replace('\\', '/').TrimEnd('/')));
            string key = type.FullName + ":" + assetName.ToLowerInvariant();
            if (!cache.TryGetValue(key, out o))
            {
                o = (Object)Activator.CreateInstance(type);
                o.name = assetName;
                if (file != null && o is RuntimeAnimatorController) Animator.Describe((RuntimeAnimatorController)o, File.ReadAllText(file));
                if (file != null && o is Spine.Unity.SkeletonDataAsset) ((Spine.Unity.SkeletonDataAsset)o).skeletonJSON = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
                cache[key] = o;
            }
            return o;
        }

        // ---- Prefabs and scenes ----

        static GameObject LoadPrefab(string file, Dictionary<string, Object> cache)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), s_JsonOptions))
            {
                Context ctx = new Context();
                GameObject root = Build(doc.RootElement, null, ctx);
                cache[file] = root;
                ApplyPending(ctx);
                return root;
            }
        }

        // Builds the scene's roots (no scripts run yet); Engine adds the scene and runs Awake/OnEnable.
        internal static SceneData BuildScene(string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(ScenePath(name)), s_JsonOptions))
            {
                JsonElement e;
                int buildIndex = doc.RootElement.TryGetProperty("buildIndex", out e) ? e.GetInt32() : -1;
                SceneData scene = new SceneData(name, buildIndex);
                Context ctx = new Context();
                if (doc.RootElement.TryGetProperty("roots", out e))
                {
                    foreach (JsonElement r in e.EnumerateArray()) Build(r, null, ctx);
                }
                ApplyPending(ctx);
                foreach (GameObject root in ctx.tops) scene.AddRoot(root);
                return scene;
            }
        }

        static GameObject Build(JsonElement desc, Transform parent, Context ctx)
        {
            JsonElement e, tr;
            string name = desc.TryGetProperty("name", out e) ? e.GetString() : "GameObject";
            bool hasRect = desc.TryGetProperty("rectTransform", out tr);
            bool rect = hasRect || (!desc.TryGetProperty("transform", out tr) && parent is RectTransform);
            GameObject go = new GameObject(name, rect, null);
            if (parent != null) go.transform.AttachTo(parent);
            else ctx.tops.Add(go);
            if (desc.TryGetProperty("active", out e)) go.m_ActiveSelf = e.GetBoolean();
            if (desc.TryGetProperty("tag", out e)) go.tag = e.GetString();
            if (desc.TryGetProperty("layer", out e)) go.layer = e.GetInt32();
            if (tr.ValueKind == JsonValueKind.Object) ApplyMembers(go.transform, tr, ctx);
            if (desc.TryGetProperty("components", out e))
            {
                foreach (JsonElement c in e.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Unknown component type '" + typeName + "' on '" + name + "'");
                        continue;
                    }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
                        comp = go.transform;
                    }
                    else comp = go.AddComponentInternal(type);
                    JsonElement f;
                    if (c.TryGetProperty("enabled", out f) && comp is Behaviour) ((Behaviour)comp).m_Enabled = f.GetBoolean();
                    if (c.TryGetProperty("fields", out f)) ctx.pending.Add(new KeyValuePair<object, JsonElement>(comp, f));
                }
            }
            if (desc.TryGetProperty("children", out e))
            {
                foreach (JsonElement c in e.EnumerateArray()) Build(c, go.transform, ctx);
            }
            return go;
        }

        static void ApplyPending(Context ctx)
        {
            foreach (KeyValuePair<object, JsonElement> p in ctx.pending) ApplyMembers(p.Key, p.Value, ctx);
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name);
                if (t != null) break;
            }
            if (t == null)
            {
                foreach (Type k in typeof(AssetLoader).Assembly.GetTypes())
                {
                    if (k.Name == name && !k.IsNested)
                    {
                        t = k;
                        break;
                    }
                }
            }
            s_Types[name] = t;
            return t;
        }

        // ---- Values ----

        static void ApplyMembers(object target, JsonElement obj, Context ctx)
        {
            foreach (JsonProperty p in obj.EnumerateObject()) SetMember(target, p.Name, p.Value, ctx);
        }

        static void SetMember(object target, string name, JsonElement value, Context ctx)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type k = target.GetType(); k != null; k = k.BaseType)
            {
                FieldInfo f = k.GetField(name, flags);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, ctx));
                    return;
                }
                PropertyInfo p = k.GetProperty(name, flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, ctx));
                    return;
                }
            }
            Debug.LogError("No field or property '" + name + "' on " + target.GetType().FullName);
        }

        static object Convert(JsonElement v, Type t, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
                return Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(long)) return v.GetInt64();
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return ResolveObject(v, t, ctx);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Convert(e, et, ctx), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(t);
                foreach (JsonElement e in v.EnumerateArray()) l.Add(Convert(e, et, ctx));
                return l;
            }
            if (t == typeof(object))
            {
                if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
                if (v.ValueKind == JsonValueKind.String) return v.GetString();
                return v.ValueKind == JsonValueKind.True;
            }
            if (t.IsValueType && v.ValueKind == JsonValueKind.Array)
            {
                int n = v.GetArrayLength();
                foreach (ConstructorInfo c in t.GetConstructors())
                {
                    ParameterInfo[] ps = c.GetParameters();
                    if (ps.Length != n || !Array.TrueForAll(ps, p => p.ParameterType.IsPrimitive)) continue;
                    object[] args = new object[n];
                    int i = 0;
                    foreach (JsonElement e in v.EnumerateArray())
                    {
                        args[i] = Convert(e, ps[i].ParameterType, ctx);
                        i++;
                    }
                    return c.Invoke(args);
                }
                throw new FormatException("No constructor of " + t.FullName + " takes " + n + " numbers");
            }
            object o = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            ApplyMembers(o, v, ctx);
            return o;
        }

        static Object ResolveObject(JsonElement v, Type t, Context ctx)
        {
            JsonElement e;
            Type type = t;
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("type", out e))
            {
                type = FindType(e.GetString());
                if (type == null) throw new FormatException("Unknown type '" + e.GetString() + "'");
            }
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out e))
            {
                GameObject go = FindInFile(e.GetString(), ctx);
                if (go == null)
                {
                    Debug.LogError("Reference '" + e.GetString() + "' not found");
                    return null;
                }
                if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return go;
            }
            string path = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetProperty("asset").GetString();
            return LoadFrom(Engine.AssetsRoot, path, type, false, s_AssetCache);
        }

        static GameObject FindInFile(string path, Context ctx)
        {
            if (path == "" || path == ".") return ctx.tops.Count > 0 ? ctx.tops[0] : null;
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject top in ctx.tops)
            {
                if (top.m_Name != parts[0]) continue;
                if (parts.Length == 1) return top;
                Transform t = top.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            if (ctx.tops.Count == 1)
            {
                Transform t = ctx.tops[0].transform.Find(path);
                if (t != null) return t.gameObject;
            }
            return null;
        }
    }
}
