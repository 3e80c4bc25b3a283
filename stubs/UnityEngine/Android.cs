// Stand-in for the Unity engine's native Android bridge (AndroidJavaObject, AndroidJavaClass): there is no device or Java VM,
// so calls reach nothing and return the empty value of their type (false, 0, null; "" for strings).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        internal string ClassName { get; private set; }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Empty<ReturnType>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Empty<ReturnType>(); }
        public FieldType Get<FieldType>(string fieldName) { return Empty<FieldType>(); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return Empty<FieldType>(); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }

        public void Dispose() { }

        static T Empty<T>()
        {
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
