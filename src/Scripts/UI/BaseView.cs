/*
 * Base MonoBehaviour for views that UIManager shows, focuses and closes. UIManager calls
 * ShowInBasePanel on every show: the first call stores the view id and runs OnInit and onFirst
 * once, and every call runs onShow, whose base version calls RegistEvent. When the view's
 * UIViewConfig entry has its stayTime flag set, a one-second repeating invoke counts how long the
 * view stays enabled. Sprites loaded through LoadImage keep their handles in listHandle, and
 * onClose releases them together with listInstanceObject.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using G.UI;
using F;
using G.Model.Config;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace G.UI
{
    /// <summary>
    /// ui 基类
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasGroup))]
    public class BaseView : MonoBehaviour {
        /// <summary>
        /// Stays true until the first show, so the init hooks run once per instance even though
        /// UIManager reuses cached views.
        /// </summary>
        private bool m_first = true;
        /// <summary>
        /// Remains -1 until the first show, and both the timer start and stop skip while it is
        /// negative; UIManager activates the object before calling ShowInBasePanel, so the first
        /// OnEnable starts nothing and the first show starts the timer instead.
        /// </summary>
        protected int viewId = -1;
        //资源加载句柄
        protected List<AsyncOperationHandle> listHandle = new List<AsyncOperationHandle>();
        //实例的界面
        protected List<GameObject> listInstanceObject = new List<GameObject>();

        private Animation uiAnim;

        public void ShowInBasePanel(int _viewId, params object[] args) {
            uiAnim = null;
            if (m_first) {
                viewId = _viewId;
                OnInit();
                onFirst();
                m_first = false;
                // On that first show stayTime is still 0, so the timer starts here; later shows
                // rely on OnEnable.
                if (stayTime <= 0) {
                    BeginStayTime();
                }
            }

            onShow(args);
        }

        private void OnEnable() {
            BeginStayTime();
        }

        public void close() {
            onClose();
        }

        public void focus() {
            onFocus();
        }

        public void lostFocus() {
            onLostFocus();
        }

        //---------------生命周期回调的部分---------------------//
        /// <summary>
        /// 初始化
        /// </summary>
        protected virtual void OnInit() {
        }

        protected virtual void onFirst() {
            uiAnim = transform.GetComponent<Animation>();
        }

        protected virtual void onShow(params object[] args) {
            RegistEvent();
        }

        protected virtual void RegistEvent() {
        }

        /// <summary>
        /// Seconds the view has stayed enabled since the timer last started; reset to 0 on every
        /// start.
        /// </summary>
        protected int stayTime = 0;
        private void BeginStayTime() {
            // The config array is indexed directly by viewId, so each entry's position must equal
            // its view id.
            if (ConfigManager.Instance != null && viewId >= 0
                && ConfigManager.Instance.GetConfig<UIViewConfigs>("UIViewConfig").uiViewConfigs[viewId].stayTime) {
                stayTime = 0;
                // The invoke is looked up by method name, so it must match OnStayView; the first
                // tick is immediate, then one per second.
                InvokeRepeating("OnStayView", 0, 1);
            }
        }

        /// <summary>
        /// 删除子对象
        /// </summary>
        /// <param name="root">根结点</param>
        /// <param name="onIterateChild">迭代回调</param>
        protected void DestroyChild(Transform root, System.Action<GameObject> onIterateChild) {
            // Walks children from last to first so a callback that destroys or reparents a child
            // does not shift the indices still to visit; without a callback nothing happens.
            if (root && (root.childCount > 0)) {
                for (int j = root.childCount - 1; j >= 0; --j) {
                    if (onIterateChild != null) {
                        onIterateChild(root.GetChild(j).gameObject);
                    }
                }
            }
        }


        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="asstName">图片地址</param>
        /// <param name="image">image</param>
        /// <param name="onFinish">完成</param>
        protected void LoadImage(string asstName, Image image, System.Action onFinish = null) {
            AssetLoader.LoadAddressableAsync(asstName, delegate (AsyncOperationHandle<Sprite> loadHandle) {
                //保存handle资源引用计数
                listHandle.Add(loadHandle);
                if (image != null) {
                    image.sprite = loadHandle.Result;
                    onFinish?.Invoke();
                }
            });
        }

        protected void OnStayView() {
            this.stayTime++;

        }

        /// <summary>
        /// Uses the same condition as BeginStayTime so only views that started the timer cancel it.
        /// </summary>
        protected virtual void OnDisable() {
            if (ConfigManager.Instance != null && viewId >= 0
                && ConfigManager.Instance.GetConfig<UIViewConfigs>("UIViewConfig").uiViewConfigs[viewId].stayTime) {
                CancelInvoke("OnStayView");
            }
        }

        /// <summary>
        /// Unregisters events, runs the registered close callback, then releases loaded handles and
        /// instances; overrides should call the base to keep these releases.
        /// </summary>
        protected virtual void onClose() {
            RemoveEvent();
            onCloseCache?.Invoke();

            //释放单个资源(会降低正常引用计数)
            AssetLoader.ReleaseLoadedHandle(listHandle);
            //释放对象实例
            AssetLoader.ReleaseInstance(listInstanceObject);
        }

        protected virtual void RemoveEvent() {

        }

        protected virtual void onFocus() { }

        /// <summary>
        /// A single slot: each RegOnCloseEvent call replaces the previous callback.
        /// </summary>
        private System.Action onCloseCache;
        public void RegOnCloseEvent(System.Action onClose) {
            onCloseCache = onClose;
        }

        protected virtual void onLostFocus() { }
    }
}
