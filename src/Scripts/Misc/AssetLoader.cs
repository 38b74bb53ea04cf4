/*
 * Wraps asset loading: synchronous loads from Resources, and asynchronous Addressables loads and
 * instantiation that report back through callbacks. Handles from async loads are passed to the
 * callback, and the caller must later give them back to the release methods. Instances are freed
 * with ReleaseInstance, either at once or after a delay through the Scheduler timer.
 */
using UnityEngine;
using G.UI;
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using G.Model.Config;
using Object = UnityEngine.Object;

namespace  F{
    /// <summary>
    /// 资源加载。
    /// 异步加载时记得释放Handle
    /// </summary>
    public class AssetLoader : MonoSingleton<AssetLoader>{
        public Object LoadAssetSync(string path){
            return Resources.Load(path);
        }

        public T LoadAssetSync<T>(string path) where T : Object{
            return Resources.Load<T>(path);
        }

        public void LoadAssetASyncByAddressable<T>(string address, Action<T, AsyncOperationHandle> callBack) where T : Object{
            // With a null callback no load is started, since the result and its handle would reach
            // no one.
            if (callBack != null){
                Addressables.LoadAssetAsync<T>(address).Completed += op => { callBack(op.Result, op); };
            }
        }

        public static void LoadAddressableAsync<T>(string address, Action<AsyncOperationHandle<T>> callBack) where T : Object{
            if (callBack != null){
                Addressables.LoadAssetAsync<T>(address).Completed += callBack;
            }
        }

        public static void InstantiateAsync(string address, Action<GameObject> callBack = null)
        {
            // Null or empty addresses are ignored. With a null callback the object is still
            // instantiated, but the result goes unreported.
            if (string.IsNullOrEmpty(address)) return;
            Addressables.InstantiateAsync(address).Completed += (op)=>callBack?.Invoke(op.Result);
        }

        internal void ReleaseLoadedHandle(AsyncOperationHandle loadedHandle){
            // Invalid handles, such as default handles, are skipped rather than released.
            if (loadedHandle.IsValid()){
                Addressables.Release(loadedHandle);
            }
        }

        internal static void ReleaseHandle(AsyncOperationHandle loadedHandle){
            if (loadedHandle.IsValid())
                Addressables.Release(loadedHandle);
        }

        internal static void ReleaseLoadedHandle(System.Collections.Generic.List<AsyncOperationHandle> loadedHandles){
            foreach (var loadedHandle in loadedHandles){
                AssetLoader.ReleaseHandle(loadedHandle);
            }
            // The list is cleared after release so that the same handles are not released again on
            // a later call.
            loadedHandles.Clear();
        }
        
        internal static void ReleaseInstance(GameObject go, float delay=-1){
            // A negative delay, the default, releases at once. Zero or more schedules the release
            // through a timer, and the destroyed-object check runs again when the timer fires.
            if(delay<0){
                if(go)
                Addressables.ReleaseInstance(go);
            }else{
                Scheduler.Instance.AddTimer(()=> {
                    if(go)
                    Addressables.ReleaseInstance(go);
                }, delay, false, 0);
            }
            
        }

        internal static void ReleaseInstance(System.Collections.Generic.List<GameObject> list){
            foreach (var item in list)
            {
                AssetLoader.ReleaseInstance(item,-1);
            }
            
        }
    }
}
