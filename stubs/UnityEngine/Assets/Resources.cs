// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle: Resources.Load reads assets/ at once (null when the file is missing); the one built-in resource is the font; bundles never load.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => AssetStore.Load(path, null, false);
        public static Object Load(string path, Type systemTypeInstance) => AssetStore.Load(path, systemTypeInstance, false);
        public static T Load<T>(string path) where T : Object => AssetStore.Load(path, typeof(T), false) as T;
        static Font builtinFont;
        public static T GetBuiltinResource<T>(string path) where T : Object =>
            typeof(T) == typeof(Font) && (path == "Arial.ttf" || path == "LegacyRuntime.ttf") ? (builtinFont ??= new Font { name = "Arial" }) as T : null;
        /// <summary>
        /// Unloads nothing and returns an operation already marked done, whereas Unity frees unused
        /// assets in the background before the operation completes.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.SetDone(); return op; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogError("AssetBundle.LoadFromMemory: asset bundles are not supported here");
            return null;
        }
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object LoadAsset(string name) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
