// Plain stand-in for the device's Java bridge (AndroidJavaClass, AndroidJavaObject): calls are logged; a
// call answering a string answers with the setting (environment variable) GAME_DEVICE_<method name> when it
// is set, else "", and other answers are empty values; the device itself is not rebuilt.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + m_className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args, a => "" + a)) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            string answer = Environment.GetEnvironmentVariable("GAME_DEVICE_" + methodName);
            return typeof(T) == typeof(string) && answer != null ? (T)(object)answer : Empty<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_className + "." + fieldName);
            return Empty<T>();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        private static T Empty<T>()
        {
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
