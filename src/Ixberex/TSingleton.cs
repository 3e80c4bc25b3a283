/*
 * Gives each subclass T, which needs a public parameterless constructor, a shared instance through
 * S, created with new T() on first access under a double-checked lock and then passed through the
 * OnSingletonInit hook.
 */
namespace Ixberex
{
    public class TSingleton<T> : ISingleton where T : TSingleton<T>, new()
    {
        /// <summary>
        /// Static per constructed type, so every T keeps its own instance.
        /// </summary>
        protected static T m_Instance;

        // 在解析构造函数时线程是安全的
        // see: http://stackoverflow.com/questions/9907493/singleton-in-c-sharp-that-allows-inheritance
        protected static object s_lock = new object(); // 在 Mono 的单例模式中，lock 用来保持线程同步。

        public TSingleton()
        {
        }

        public static T S // 这里用了C#的设计模式，S 表示 Instance，所有调用接口需要 XXX.S.XX
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (s_lock) // lock 用来保持线程同步
                    {
                        // Checked again inside the lock so threads that passed the outer check
                        // together create only one instance.
                        if (m_Instance == null)
                        {
                            m_Instance = new T();
                            m_Instance.OnSingletonInit();
                        }
                    }
                }

                return m_Instance;
            }
        }

        public static T ResetInstance()
        {
            // Replaces the instance unconditionally; references taken earlier still point to the
            // old object.
            m_Instance = new T();
            m_Instance.OnSingletonInit();
            return m_Instance;
        }

        public virtual void OnSingletonInit()
        {
        }
    }
}
