// Stand-in for the phone: UnityEngine's Android bridge (AndroidJavaClass/AndroidJavaObject, the UnityPlayer activity behind DataStatistics) and Handheld.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public static string Describe(string methodName, object[] args) =>
            methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";

        /// <summary>
        /// Nothing reaches Java: the call is only printed, and startRewardAd is answered one frame
        /// later with AdResultFailed_A2U on DataStatistics, carrying the first argument.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("[android] " + Describe(methodName, args));
            if (methodName == "startRewardAd")
            {
                var tu = args != null && args.Length > 0 ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : "";
                EngineLoop.NextFrame(() => SendToGame("DataStatistics", "AdResultFailed_A2U", tu));
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Console.WriteLine("[android] " + Describe(methodName, args));
            object result = default(T);
            // Only these names give a value: getEzValue echoes its third argument, getToken an
            // empty string, and rollTreasure an int from 1001 to 1008, because the int
            // Random.Range excludes its upper bound. Any other name gives default(T).
            switch (methodName)
            {
                case "getEzValue": result = args != null && args.Length > 2 ? args[2] : null; break;
                case "getToken": result = ""; break;
                case "rollTreasure": result = UnityEngine.Random.Range(1001, 1009); break;
            }
            if (result == null) return default(T);
            return result is T t ? t : (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public T Get<T>(string fieldName) => GetStatic<T>(fieldName);
        public void Dispose() { }

        // Like UnitySendMessage from Java: call a method by name, with one string or none, on the live component of that type.
        public static void SendToGame(string typeName, string method, string arg)
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (mb == null || mb.GetType().Name != typeName) continue;
                var m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == method &&
                    (x.GetParameters().Length == 0 || x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(string)));
                if (m == null) continue;
                try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                return;
            }
            Console.WriteLine("[android] no " + typeName + " to answer " + method + "(" + arg + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Handheld
    {
        public static int vibrations;
        public static void Vibrate() { vibrations++; }
    }
}
