// Stand-in for UnityEngine.AddressableAssets (Addressables, AssetReference): loads from assets/ (see AssetStore), completing on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<GameObject, AsyncOp> instances = new Dictionary<GameObject, AsyncOp>(ReferenceEqualityComparer.Instance);

        static AsyncOp Start(string what, Func<object> load)
        {
            var op = new AsyncOp();
            EngineLoop.NextFrame(() =>
            {
                object r = null; bool ok;
                try { r = load(); ok = r != null; if (!ok) Debug.LogError($"Addressables: {what} failed: nothing at that address"); }
                catch (Exception e) { ok = false; Debug.LogError($"Addressables: {what} failed: {e.Message}"); }
                op.Complete(r, ok);
            });
            return op;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            new AsyncOperationHandle<TObject>(Start($"LoadAssetAsync<{typeof(TObject).Name}>(\"{key}\")", () => AssetStore.Load(key?.ToString(), typeof(TObject), true)));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            new AsyncOperationHandle<IList<TObject>>(Start($"LoadAssetsAsync<{typeof(TObject).Name}>(\"{key}\")", () =>
            {
                var list = AssetStore.LoadLabel(key?.ToString(), typeof(TObject));
                if (list == null) return null;
                var result = new List<TObject>();
                foreach (var o in list) { result.Add((TObject)(object)o); callback?.Invoke((TObject)(object)o); }
                return (IList<TObject>)result;
            }));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            AsyncOp op = null;
            op = Start($"InstantiateAsync(\"{key}\")", () =>
            {
                var template = (GameObject)AssetStore.Load(key?.ToString(), typeof(GameObject), true);
                var go = parent != null ? Object.Instantiate(template, parent, instantiateInWorldSpace) : Object.Instantiate(template);
                op.Instance = go; instances[go] = op;
                return go;
            });
            return new AsyncOperationHandle<GameObject>(op);
        }

        public static void Release(AsyncOperationHandle handle) => ReleaseOp(handle.op);
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => ReleaseOp(handle.op);

        static void ReleaseOp(AsyncOp op)
        {
            // Releasing a loaded asset only marks the handle released and unloads nothing, unlike
            // Addressables, which drops a reference count and can unload the asset.
            if (op == null || op.Released) return;
            op.Released = true;
            if (op.Instance != null) { instances.Remove(op.Instance); if (op.Instance) Object.Destroy(op.Instance); }
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (ReferenceEquals(instance, null) || !instances.TryGetValue(instance, out var op)) return false;
            ReleaseOp(op);
            return true;
        }

        // Stand-in only: forget cached assets (tests may call it between boots).
        public static void ClearCache() { AssetStore.Clear(); instances.Clear(); }
    }

    [Serializable]
    public class AssetReference
    {
        public string m_AssetGUID = "";
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public string AssetGUID => m_AssetGUID;
        public object RuntimeKey => m_AssetGUID;
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);
        /// <summary>
        /// Each call starts a fresh load and the reference keeps no handle; Addressables'
        /// AssetReference stores the operation and reports an error on a second load before
        /// release.
        /// </summary>
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(m_AssetGUID);
        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
