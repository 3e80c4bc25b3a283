/*
 * Provides TMonoSingleton<T>, whose static S property creates one instance of subclass T on first
 * access through the inherited CreateMonoSingleton<T> call, guarded by a double-checked lock. An
 * attribute that stores a path string for a class is defined alongside it.
 */
using System;
using UnityEngine;


namespace Ixberex
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TMonoSingletonAttribute : Attribute
    {
        private string m_AbsolutePath;

        public TMonoSingletonAttribute(string relativePath)
        {
            m_AbsolutePath = relativePath;
        }

        public string AbsolutePath
        {
            get { return m_AbsolutePath; }
        }
    }

    public abstract class TMonoSingleton<T> : MonoSingleton, ISingleton
        where T : TMonoSingleton<T>
    {
        /// <summary>
        /// Static fields of a generic class exist per constructed type, so each T has its own
        /// instance and lock.
        /// </summary>
        private static T m_Instance = null;
        private static object s_lock = new object(); // 在 Mono 的单例模式中，lock 用来保持线程同步。

        protected TMonoSingleton()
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
                        if (m_Instance == null)
                        {
                            m_Instance = CreateMonoSingleton<T>();
                        }
                    }
                }

                return m_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }
}
