// Stand-in for UnityEngine's platform services: Debug, PlayerPrefs (a file), Application, Screen, Input (host-driven mouse), Camera, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool fullStackTraces = Environment.GetEnvironmentVariable("ARCHER_STACKS") == "1";
        static readonly object gate = new object();
        static void Write(string prefix, object m)
        {
            string s = m is Exception e ? $"{e.GetType().Name}: {e.Message}" : m?.ToString() ?? "Null";
            lock (gate) Console.Out.WriteLine(prefix + s);
        }
        public static void Log(object message) => Write("[log] ", message);
        public static void Log(object message, Object context) => Write("[log] ", message);
        public static void LogFormat(string format, params object[] args) => Write("[log] ", string.Format(format, args));
        public static void LogWarning(object message) => Write("[warn] ", message);
        public static void LogWarning(object message, Object context) => Write("[warn] ", message);
        public static void LogError(object message) => Write("[error] ", message);
        public static void LogError(object message, Object context) => Write("[error] ", message);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogException(Exception exception)
        {
            var st = exception.StackTrace ?? "";
            if (fullStackTraces) { Write("[error] ", $"{exception.GetType().Name}: {exception.Message}\n{st}"); return; }
            // one line: the top frame, and the first frame in the game's code when the top one is in a stand-in
            var frames = st.Split('\n');
            string top = frames[0].Trim(), game = Array.Find(frames, f => !f.Contains("/stubs/") && !f.Contains(" System.") && f.Contains(" in "))?.Trim();
            Write("[error] ", $"{exception.GetType().Name}: {exception.Message} {top}{(game != null && game != top ? " ... " + game : "")}");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> data;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, string[]> Data
        {
            get
            {
                var f = FilePath;
                if (data == null || loadedFrom != f)
                {
                    loadedFrom = f;
                    try { data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(f)) : null; } catch (Exception) { data = null; }
                    data ??= new Dictionary<string, string[]>();
                }
                return data;
            }
        }
        internal static void Unload() { data = null; loadedFrom = null; }
        /// <summary>
        /// Each Set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, string type, string value) { Data[key] = new[] { type, value }; Save(); }
        static string Get(string key, string type) => Data.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i") is string s ? int.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "f") is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, "s") ?? defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() { var f = FilePath; File.WriteAllText(f, JsonSerializer.Serialize(Data)); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string m_PersistentDataPath;
        public static bool quitRequested;
        public static string persistentDataPath
        {
            get
            {
                var p = m_PersistentDataPath ?? Environment.GetEnvironmentVariable("ARCHER_SAVE_DIR") ?? Path.Combine(AppContext.BaseDirectory, "save");
                Directory.CreateDirectory(p);
                return p;
            }
            set => m_PersistentDataPath = value;
        }
        /// <summary>
        /// Always reports Android whatever the host is, unlike Unity, which gives the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(UnityEngine.Networking.UnityWebRequest.ServerAddress) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Quit only raises quitRequested and logs, unlike a Unity player, which shuts down.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1280 by 720 here, while Unity reports the real window or
        /// display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public struct Touch { public Vector2 position { get; set; } }

    public static class Input
    {
        static readonly List<(bool pressed, Vector3 pos)> pending = new List<(bool, Vector3)>();
        static bool held, down, up;
        static Vector3 pos;
        // Host hook: button 0 state and pointer position; edges are seen by the next frame(s), one transition per frame.
        public static void SetMouse(bool pressed, Vector3 screenPos) => pending.Add((pressed, screenPos));
        internal static void BeginFrame()
        {
            down = up = false;
            while (pending.Count > 0)
            {
                var e = pending[0];
                if (e.pressed != held)
                {
                    if (down || up) break;
                    held = e.pressed; down = e.pressed; up = !e.pressed;
                }
                pos = e.pos; pending.RemoveAt(0);
            }
        }
        internal static void ResetInput() { pending.Clear(); held = down = up = false; pos = Vector3.zero; }
        /// <summary>
        /// Only button 0 is tracked and any other button always reads false, unlike Unity; touches
        /// mirror that one button, so touchCount is at most 1.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => pos;
        public static int touchCount => held || up ? 1 : 0;
        public static Touch[] touches => touchCount > 0 ? new[] { new Touch { position = pos } } : new Touch[0];
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// A new Camera starts orthographic here, unlike Unity, where it starts as a perspective
        /// camera.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// With no enabled camera tagged MainCamera this falls back to the first enabled camera,
        /// unlike Unity, which then returns null.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var o in EngineLoop.LiveObjects(typeof(Camera), false))
                {
                    var c = (Camera)o; if (!c.enabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    first ??= c;
                }
                return first;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            float halfH = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var local = new Vector3(nx * halfH * aspect, ny * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int pendingIndex = -1;
        static AsyncOperation pendingOp;
        // Host hook: the builder that plays scene `index`.
        public static void RegisterScene(int index, Action build) => builders[index] = build;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pendingIndex = sceneBuildIndex; pendingOp = new AsyncOperation();
            return pendingOp;
        }
        internal static void RunPendingLoad()
        {
            if (pendingIndex < 0) return;
            int index = pendingIndex; var op = pendingOp; pendingIndex = -1; pendingOp = null;
            foreach (var go in new List<GameObject>(EngineLoop.AllGameObjects()))
                if (!go.destroyed && !go.isTemplate && !go.dontDestroyOnLoad && go.transform.parent == null) go.DestroyNow();
            if (builders.TryGetValue(index, out var b))
            {
                try { b(); } catch (Exception e) { Debug.LogException(e); }
            }
            else Debug.LogError($"Scene with build index {index} is not registered");
            op.SetDone();
        }
        internal static void ResetScenes() { pendingIndex = -1; pendingOp = null; }
    }
}
