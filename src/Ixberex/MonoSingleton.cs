using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Base of TMonoSingleton: finds or makes the single component of a type. The object is found
    /// or made at the path named by [TMonoSingleton("A/B")] on the type (parents made as needed),
    /// or else is a new root object named after the type; either way it survives scene loads.
    /// </summary>
    public abstract class MonoSingleton : MonoBehaviour
    {
        protected static T CreateMonoSingleton<T>() where T : MonoBehaviour, ISingleton
        {
            T instance = Object.FindObjectOfType<T>();
            if (instance == null)
            {
                GameObject go = null;
                object[] attrs = typeof(T).GetCustomAttributes(typeof(TMonoSingletonAttribute), true);
                if (attrs.Length > 0)
                {
                    go = FindOrCreate(((TMonoSingletonAttribute)attrs[0]).AbsolutePath);
                }
                else
                {
                    go = new GameObject(typeof(T).Name);
                }
                Object.DontDestroyOnLoad(go.transform.root.gameObject);
                instance = go.GetComponent<T>();
                if (instance == null)
                {
                    instance = go.AddComponent<T>();
                }
            }
            instance.OnSingletonInit();
            return instance;
        }

        static GameObject FindOrCreate(string path)
        {
            GameObject current = null;
            foreach (string name in path.Split('/'))
            {
                if (name.Length == 0)
                {
                    continue;
                }
                GameObject next = null;
                if (current == null)
                {
                    next = GameObject.Find("/" + name);
                }
                else
                {
                    Transform child = current.transform.Find(name);
                    next = child == null ? null : child.gameObject;
                }
                if (next == null)
                {
                    next = new GameObject(name);
                    if (current != null)
                    {
                        next.transform.SetParent(current.transform, false);
                    }
                }
                current = next;
            }
            return current;
        }
    }
}
