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
                    go = GameObjectHelper.FindGameObject(null, ((TMonoSingletonAttribute)attrs[0]).AbsolutePath, true, false);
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
    }
}
