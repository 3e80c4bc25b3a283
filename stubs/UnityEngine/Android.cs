// Stand-in for the Unity engine's native Android bridge (AndroidJavaObject, AndroidJavaClass): there is no device or Java VM.
// A static call reaches the stand-in class marked [JavaClass("<the Java class name>")] (stubs/Android) and its static
// method of that name; a class or method with no stand-in returns the empty value of its type (false, 0, null; "" for strings).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Marks a stand-in for a Java class of the native side, by the class's full name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        internal string ClassName { get; private set; }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result = Invoke(methodName, args);
            return result is ReturnType value ? value : Empty<ReturnType>();
        }

        public void Dispose() { }

        static System.Collections.Generic.Dictionary<string, Type> standIns;

        object Invoke(string methodName, object[] args)
        {
            if (standIns == null)
            {
                standIns = typeof(JavaClassAttribute).Assembly.GetTypes().Where(t => t.GetCustomAttribute<JavaClassAttribute>() != null)
                    .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().Name);
            }
            standIns.TryGetValue(ClassName, out Type stand);
            MethodInfo method = stand?.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            return method?.Invoke(null, args);
        }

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
