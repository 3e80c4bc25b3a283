// Stand-in for the Unity engine (UnityEngine.Object, ScriptableObject): base of all engine objects, fake-null, Instantiate/Destroy/DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal string m_Name = "";
        internal bool m_Destroyed;
        int m_InstanceID = ++s_NextId;

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return m_InstanceID; }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) { return CloneObject(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return CloneObject(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, false, new PosRot(position, rotation)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, false, new PosRot(position, rotation)); }
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, false, new PosRot(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, new PosRot(position, rotation)); }

        class PosRot
        {
            public Vector3 pos; public Quaternion rot;
            public PosRot(Vector3 p, Quaternion r) { pos = p; rot = r; }
        }

        static Object CloneObject(Object original, Transform parent, bool worldStays, PosRot at)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                // An asset (Sprite, TextAsset ...): a shallow copy named like Unity does.
                Object copy = (Object)original.MemberwiseClone();
                // Lists, arrays and other reference fields stay shared with the original in this
                // copy, while Unity's clone of an asset gets its own copies of its serialized
                // fields.
                copy.m_InstanceID = ++s_NextId;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            if (srcGo == null) srcGo = srcComp.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, null, map);
            clone.m_Name = srcGo.m_Name + "(Clone)";
            CopyAllFields(map);

            Transform src = srcGo.transform, t = clone.transform;
            if (at != null || (parent != null && !worldStays))
            {
                t.m_LocalPosition = src.m_LocalPosition; t.m_LocalRotation = src.m_LocalRotation;
            }
            else
            {
                t.LocalPos = src.position; t.m_LocalRotation = src.rotation;
            }
            t.m_LocalScale = src.m_LocalScale;

            if (parent != null)
            {
                t.SetParentInternal(parent, worldStays);
            }
            else
            {
                Engine.ActiveSceneData.AddRoot(clone);
            }
            if (at != null) { t.position = at.pos; t.rotation = at.rot; }
            Engine.Reconcile(clone);
            return srcComp != null ? map[srcComp] : clone;
        }

        // Creates the GameObjects and (blank) components of the tree; no lifecycle (the root is in no scene yet).
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_Name, src.transform is RectTransform, null);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            if (parent != null) go.transform.AttachTo(parent);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component n = go.AddComponentInternal(c.GetType());
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyAllFields(Dictionary<Object, Object> map)
        {
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                Component s = kv.Key as Component;
                if (s == null || s is Transform) continue;
                Component d = (Component)kv.Value;
                Behaviour sb = s as Behaviour;
                if (sb != null) ((Behaviour)d).m_Enabled = sb.m_Enabled;
                CopyFields(s, d, s.GetType(), map, 0);
            }
        }

        // Unity copies serialized state: public and [SerializeField] fields of game scripts; for engine-side
        // stand-ins (UnityEngine.*, Spine.*) every field, as their state is native-serialized in Unity.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
            {
                bool engineSide = k.Namespace != null && (k.Namespace.StartsWith("UnityEngine") || k.Namespace.StartsWith("Spine"));
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineSide && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object v;
                    if (TryCopyValue(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
                }
            }
        }

        static bool TryCopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = v as Object, m;
                if (o != null && map.TryGetValue(o, out m)) result = m;
                return true;
            }
            if (v == null) return !typeof(Delegate).IsAssignableFrom(type) && IsCopyable(type);
            if (type.IsValueType || type == typeof(string)) return true;
            // Values nested deeper than eight levels are left at the clone's default, while
            // Unity's serializer goes to a depth of ten.
            if (depth > 7) return false;
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                if (!IsCopyable(et)) return false;
                Array a = (Array)v, na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (TryCopyValue(a.GetValue(i), et, map, depth + 1, out e)) na.SetValue(e, i);
                }
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                if (!IsCopyable(et)) return false;
                IList l = (IList)v, nl = (IList)Activator.CreateInstance(type);
                foreach (object x in l)
                {
                    object e;
                    TryCopyValue(x, et, map, depth + 1, out e);
                    nl.Add(e);
                }
                result = nl;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && v.GetType() == type && !type.IsGenericType)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) n = ctor.Invoke(null);
                CopyFields(v, n, type, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }

        static bool IsCopyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return IsCopyable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsCopyable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed either way,
        /// while Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (IsNull(go) || go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneData scene = go.m_Scene;
            if (scene == null || scene == Engine.DontDestroySceneData) return;
            scene.roots.Remove(go);
            Engine.DontDestroySceneData.AddRoot(go);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.LiveObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.LiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Engine.LiveObjects(type)).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// The instance is only constructed in this stub, so its Awake and OnEnable never run,
        /// while Unity calls both on creation.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    // ---- Attributes ----

    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
        public string componentMenu { get; private set; }
        public int componentOrder { get; private set; }
    }
}
