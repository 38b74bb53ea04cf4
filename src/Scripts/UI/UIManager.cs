/*
 * Persistent MonoBehaviour singleton that opens, stacks and closes UI views. Each view's prefab is
 * loaded through Addressables by its UIViewConfig path, instantiated once and cached in static
 * m_cacheViews by view id for reuse, with the load handle kept per path. m_showViews is the stack
 * of open views: a push unfocuses the previous top and focuses the new view, and closing the top
 * refocuses the one beneath. After each change a flag makes the next Update recompute visibility,
 * hiding everything under the top-most full-screen view except the loading view. Canvas layers are
 * the children of "CanvasLayers" indexed by child order.
 */
using System;
using System.Collections.Generic;
using G.Model;
using G.Model.Config;
using UnityEngine;
using F;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;


namespace G.UI
{
    /// <summary>
    /// One cached view: its config, the instantiated object, and the arguments of its latest show,
    /// overwritten on each reuse.
    /// </summary>
    public class UIViewInfo
    {
        public UIViewConfig viewConfig;
        public GameObject goUI;
        public object[] parms;
    }

    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// The caches and the open-view stack are static, so they are shared by all instances;
        /// Instance is reassigned in Awake.
        /// </summary>
        private static readonly Dictionary<int, UIViewInfo> m_cacheViews = new Dictionary<int, UIViewInfo>();
        private static readonly Dictionary<string, AsyncOperationHandle> m_uiViewLoadHandleCache = new Dictionary<string, AsyncOperationHandle>();
        private static readonly Stack<UIViewInfo> m_showViews = new Stack<UIViewInfo>();
        /// <summary>
        /// Scratch stack used only by CloseViewById while it digs down to a view.
        /// </summary>
        private readonly Stack<UIViewInfo> tempUIViews = new Stack<UIViewInfo>();

        public static UIManager Instance = null;
        private static Canvas m_rootCanvas = null;

        private readonly Dictionary<int, Canvas> canvasLayers = new Dictionary<int, Canvas>();
        /// <summary>
        /// Dirty flag so several pushes or closes in one frame cause a single visibility pass in
        /// Update.
        /// </summary>
        private bool needRefreshUI = false;
        public Canvas RootCanvas
        {
            get
            {
                if (m_rootCanvas == null)
                {
                    // Found lazily by child name and cached in a static field.
                    m_rootCanvas = transform.Find("CanvasLayers").GetComponent<Canvas>();
                }
                return m_rootCanvas;
            }
        }

        public bool Isloading { get; private set; }

        private void Awake()
        {
            Instance = this;
            this.Isloading = false;
            this.needRefreshUI = false;
            this.Init();
            DontDestroyOnLoad(gameObject);
        }

        private void Update() {
            if (needRefreshUI) {
                needRefreshUI = false;
                this.UpdateUIViews();
            }
        }

        private void UpdateUIViews() {
            if (m_showViews.Count < 1) {
                return;
            }
            // Stack.ToArray yields the top first. With bottom-to-top [Main full-screen, Shop
            // full-screen, Popup], the array is [Popup, Shop, Main]: Popup and Shop stay active,
            // Shop's BgMusic plays, and Main is hidden.
            UIViewInfo[] vue = m_showViews.ToArray();
            var length = vue.Length;
            bool nextMaxLayer = false;
            for (int i = 0; i < length; ++i) {
                if (vue[i].viewConfig.id == LoadingViewId) {
                    // The loading view stays visible even under a full-screen view.
                    vue[i].goUI.SetActive(true);
                } else {
                    vue[i].goUI.SetActive(!nextMaxLayer);
                }
                if (!nextMaxLayer && vue[i].viewConfig.FullScreen) {
                    nextMaxLayer = true;
                    F.MonoSingleton<AudioManager>.Instance.playMusic(vue[i].viewConfig.BgMusic, null);
                }
            }
        }

        public void Init()
        {
            this.canvasLayers.Clear();
            // Child i becomes layer i, so CanvasLayerOption values must match the child order
            // under "CanvasLayers".
            int count = this.RootCanvas.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                this.canvasLayers.Add(i, this.RootCanvas.transform.GetChild(i).GetComponent<Canvas>());
            }
        }

        public Canvas GetCanvasLayer(CanvasLayerOption layerOption)
        {
            Canvas canvas;
            // TryGetValue leaves canvas null when the layer index is missing.
            Instance.canvasLayers.TryGetValue((int)layerOption, out canvas);
            return canvas;
        }


        #region 显示功能
        public void ShowUIViewByDef(PanelDef panelDef, CanvasLayerOption layerOption = CanvasLayerOption.Game, System.Action<object[]> callBack = null, params object[] parms)
        {
            ShowUIViewById((int)panelDef, layerOption, callBack, parms);
        }

        public void ShowUIViewById(int viewId, CanvasLayerOption layerOption = CanvasLayerOption.Game,
System.Action<object[]> callBack = null, params object[] parms)
        {
            // Only one instance of a view id may be on the stack; a second request logs an error
            // and shows nothing.
            if (!this.ContainsShowViewIds(viewId))
            {
                Canvas parentroot = GetCanvasLayer(layerOption);
                this.PreShowUIView(viewId, parentroot.transform, callBack, parms);
            }
            else
            {
                Debug.LogError("显示重复界面!");
            }
        }

        bool ContainsShowViewIds(int viewId)
        {
            foreach (var item in m_showViews)
            {
                if (item.viewConfig.id == viewId)
                {
                    return true;
                }
            }
            return false;
        }

        void PreShowUIView(int viewId, Transform parent, System.Action<object[]> callBack = null, params object[] parms)
        {
            // While a load is in progress any new show request is dropped, not queued, and its
            // callback never runs; ShowUIView clears the flag.
            if (this.Isloading)
                return;

            this.Isloading = true;


            // A cached view is shown with the new arguments and its callback runs synchronously.
            if (m_cacheViews.ContainsKey(viewId))
            {
                m_cacheViews[viewId].parms = parms;
                this.ShowUIView(m_cacheViews[viewId], parent);
                callBack?.Invoke(parms);
            }
            else
            {
                this.AddCacheViews(viewId, parent, callBack, parms);
            }
        }

        private void AddCacheViews(int viewId, Transform parent, System.Action<object[]> callBack = null, params object[] parms)
        {
            var uiViewConfig = ConfigManager.Instance.GetConfig<UIViewConfigs>("UIViewConfig");
            // The config array is indexed directly by viewId.
            var viewConfig = uiViewConfig.uiViewConfigs[viewId];
            Action<GameObject> onPrefabReady = (go) =>
            {
                GameObject goUI = InstantiateView(go);
                UIViewInfo newViewInfo = new UIViewInfo
                {
                    viewConfig = viewConfig,
                    goUI = goUI,
                    parms = parms
                };
                m_cacheViews.Add(viewId, newViewInfo);
                ShowUIView(newViewInfo, parent);
                callBack?.Invoke(parms);
            };
            AsyncOperationHandle loaded;

            // Reuses the prefab handle for this path while it is still valid; otherwise loads it
            // and stores the new handle, replacing any old entry.
            if (m_uiViewLoadHandleCache.TryGetValue(viewConfig.Path, out loaded) && loaded.IsValid())
            {
                onPrefabReady(loaded.Result as GameObject);
                return;
            }

            MonoSingleton<AssetLoader>.Instance.LoadAssetASyncByAddressable<GameObject>(viewConfig.Path, (go, handleBack) =>
            {
                m_uiViewLoadHandleCache[viewConfig.Path] = handleBack;
                onPrefabReady(go);
            });
        }

        private void ShowUIView(UIViewInfo info, Transform parent)
        {
            this.Isloading = false;
            this.LostFocusView();
            this.PushShowUIView(info, parent);
        }


        private void PushShowUIView(UIViewInfo showInfo, Transform parent)
        {
            m_showViews.Push(showInfo);
            BaseView baseView = showInfo.goUI.GetComponent<BaseView>();
            // SetParent with worldPositionStays false keeps the prefab's local values, so scale
            // and rotation are reset explicitly; activation happens before ShowInBasePanel, so the
            // view's OnEnable runs first.
            showInfo.goUI.transform.SetParent(parent, false);
            showInfo.goUI.transform.localScale = Vector3.one;
            showInfo.goUI.transform.localEulerAngles = Vector3.zero;
            showInfo.goUI.SetActive(true);

            if (null != baseView)
            {
                baseView.ShowInBasePanel(showInfo.viewConfig.id, showInfo.parms);
                baseView.focus();
            }

            // Visibility and music are recomputed in the next Update.
            needRefreshUI = true;
        }

        /// <summary>
        /// 目前只用于关闭触发事件
        /// </summary>
        /// <returns></returns>
        public T GetUiView<T>() where T : BaseView
        {
            //指定界面开启时有CG则无法触发方法。因为CG结束时才加载界面
            foreach (UIViewInfo info in m_showViews)
            {
                // Enumerates from the top, so the top-most match is returned; the type must match
                // exactly, so subclasses of T are skipped.
                BaseView baseView = info.goUI.GetComponent<BaseView>();
                if (!baseView)
                    continue;

                if (baseView.GetType() == typeof(T)) {
                    return baseView as T;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        private void LostFocusView()
        {
            if (m_showViews.Count > 0)
            {
                // Runs before the push, so the view being covered loses focus.
                BaseView lastBaseView = m_showViews.Peek().goUI.GetComponent<BaseView>();
                if (null != lastBaseView)
                {
                    lastBaseView.lostFocus();
                }
            }
        }


        private GameObject InstantiateView(GameObject go)
        {
            GameObject goUI = Instantiate(go);
            // Strips the suffix Unity's Instantiate adds to the name.
            goUI.name = goUI.name.Replace("(Clone)", "");
            // Stays inactive until PushShowUIView reparents and activates it.
            goUI.SetActive(false);

            return goUI;
        }

        #endregion

        #region 导航功能
        public void ShowLoadingView(System.Action<object[]> callBack = null)
        {
            if (this.ContainsShowViewIds(LoadingViewId))
                return;
            Canvas parentroot = GetCanvasLayer(CanvasLayerOption.Loading);
            // Goes through the same Isloading guard as other views, so it is dropped while another
            // load is in progress.
            this.PreShowUIView(LoadingViewId, parentroot.transform, callBack);
        }

        public void CloseLoadingView()
        {
            // Destroys the loading view, so it is reloaded the next time it is shown.
            this.CloseViewById(LoadingViewId, true);
        }


        const int LoadingViewId = (int)PanelDef.LoadingView;
        public void NavToViewByDef(PanelDef panelDef, bool isDestroy = false)
        {
            NavToViewById((int)panelDef, isDestroy);
        }

        /// <summary>
        /// 无Dynamic跳转
        /// </summary>
        /// <param name="viewId"></param>
        /// <param name="isDestroy"></param>
        public void NavToViewById(int viewId, bool isDestroy = false)
        {
            // Needs at least two open views; the bottom view is never navigated away from.
            if (m_showViews.Count < 2)
                return;
            if (m_showViews.Peek().viewConfig.id != viewId)
            {
                this.PreNavToView(viewId, isDestroy);
            }
            else
            {
                // When the target is already on top, navigating to it closes it.
                this.CloseTopView(isDestroy);
            }
        }

        //跳转设计方式 通过改变Stack 多次关闭正常关闭
        //未来不推荐
        void PreNavToView(int viewId, bool isDestroy)
        {
            // Closes top views one by one until the target is on top: with [A, B, C, D] and target
            // B, D and then C close and the loop stops; CloseTopView refuses to close the last
            // view.
            int count = m_showViews.Count;
            for (int i = 0; i < count; i++)
            {
                this.CloseTopView(isDestroy);
                if (m_showViews.Peek().viewConfig.id == viewId)
                {
                    return;
                }
            }
        }
        #endregion


        #region 关闭

        public void CloseViewByDef(PanelDef panelDef, bool isDestroy = false)
        {
            CloseViewById((int)panelDef, isDestroy);
        }

        public void CloseViewById(int viewId, bool isDestroy = false)
        {
            UIViewInfo info = null;
            // Pops the views above the target into tempUIViews, removes the target, then pushes
            // the others back in their original order: closing B in [A, B, C] leaves [A, C]. If
            // the id is absent everything is restored and nothing closes; unlike CloseTopView, the
            // new top is not refocused.
            while (m_showViews.Count > 0)
            {
                UIViewInfo top = m_showViews.Peek();

                if (top.viewConfig.id != viewId)
                {
                    this.tempUIViews.Push(m_showViews.Pop());
                }
                else
                {
                    info = m_showViews.Pop();
                    break;
                }
            }
            while (tempUIViews.Count > 0)
            {
                m_showViews.Push(tempUIViews.Pop());
            }

            if (info != null)
            {
                CloseView(info, isDestroy);
            }
        }

        public void CloseTopView(bool isDestroy = false)
        {
            // The bottom view is never closed this way.
            if (m_showViews.Count < 2)
                return;

            UIViewInfo info = m_showViews.Pop();
            // Focuses the view that is now on top before the popped view is closed.
            this.PreCloseTopView();
            this.CloseView(info, isDestroy);
        }

        private void PreCloseTopView()
        {
            BaseView baseView = m_showViews.Peek().goUI.GetComponent<BaseView>();
            if (null != baseView)
            {
                baseView.focus();
            }
        }


        private void CloseView(UIViewInfo viewInfo, bool isDestroy)
        {
            BaseView baseView = viewInfo.goUI.GetComponent<BaseView>();

            if (null != baseView)
            {
                baseView.lostFocus();
                baseView.close();
                // A closed view moves to the CachePool layer inactive and stays in m_cacheViews
                // for reuse unless isDestroy is set.
                baseView.transform.SetParent(GetCanvasLayer(CanvasLayerOption.CachePool).transform);
                baseView.gameObject.SetActive(false);
                this.needRefreshUI = true;
            }

            if (isDestroy)
            {
                // Destroying also drops the cache entry and releases the prefab handle for its
                // path; the path entry stays, and AddCacheViews reuses it only while IsValid.
                DestroyImmediate(viewInfo.goUI);
                m_cacheViews.Remove(viewInfo.viewConfig.id);

                AsyncOperationHandle handle;
                m_uiViewLoadHandleCache.TryGetValue(viewInfo.viewConfig.Path, out handle);
                MonoSingleton<AssetLoader>.Instance.ReleaseLoadedHandle(handle);
            }
        }

        private void OnDestroy()
        {
        }

        #endregion

        private void UnLoadAllUI()
        {

            Debug.Log("UnLoadAllUI");
            this.UnLoadAllCacheView();
        }

        /// <summary>
        /// Closes and destroys every cached instance and empties the cache; the open-view stack and
        /// load handles are left unchanged.
        /// </summary>
        private void UnLoadAllCacheView()
        {
            foreach (UIViewInfo info in m_cacheViews.Values)
            {
                BaseView baseView = info.goUI.GetComponent<BaseView>();
                if (null != baseView)
                {
                    baseView.lostFocus();
                    baseView.close();
                }
                DestroyImmediate(info.goUI);
            }
            m_cacheViews.Clear();
        }
    }
}
