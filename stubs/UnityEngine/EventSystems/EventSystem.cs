// Stand-in for UnityEngine.EventSystems: handler interfaces, event data, ExecuteEvents, and the EventSystem that delivers a tap (host hook Click).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public class BaseEventData
    {
        /// <summary>
        /// currentInputModule holds the EventSystem passed in, whereas in Unity this property is
        /// the EventSystem's BaseInputModule.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        public EventSystem currentInputModule { get; }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; } = 1;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        /// <summary>
        /// isValid here checks only gameObject, while Unity also requires the raycaster module that
        /// produced the hit to be set.
        /// </summary>
        public bool isValid => gameObject != null;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        static bool ShouldSend(Component c) => !(c is Behaviour b) || (b.enabled && b.gameObject.activeInHierarchy);

        public static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && ShouldSend(c)) list.Add(h);
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        static List<RaycastResult> s_LastHits = new List<RaycastResult>();

        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = Object.FindObjectOfType<EventSystem>();
                // When no EventSystem exists, the getter creates a GameObject carrying one, so it
                // never returns null, unlike Unity's EventSystem.current, which returns null when
                // none is active.
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        void OnEnable() { if (s_Current == null) s_Current = this; }
        void OnDisable() { if (s_Current == this) s_Current = null; }

        // No screen geometry here: the nodes "under the pointer" are those of the last tap delivered by Click.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in s_LastHits) if (r.gameObject != null) raycastResults.Add(r);
        }

        // Host hook: why a tap on go would be refused (null when it would be delivered).
        public static string CanClick(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return "hidden";
            bool groupsInteractable = true;
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return "hidden";
                    if (!g.interactable) groupsInteractable = false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            if (!groupsInteractable) return "not interactable";
            var target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (target == null) return "nothing to click";
            foreach (var h in ExecuteEvents.Handlers<IPointerClickHandler>(target))
                if (!(h is Selectable s) || s.IsInteractable()) return null;
            return "not interactable";
        }

        // Host hook: a tap on go, delivered like Unity's input module (OnPointerClick on the first node upward that has a handler).
        // Returns null when delivered, else the refusal ("hidden", "not interactable", "nothing to click").
        public static string Click(GameObject go)
        {
            var refusal = CanClick(go);
            if (refusal != null) return refusal;
            var target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var hit = new RaycastResult { gameObject = go };
            // Replacing the list is what RaycastAll later reports, so only the most recent tap is
            // ever "under the pointer".
            s_LastHits = new List<RaycastResult> { hit };
            var data = new PointerEventData(current) { pointerCurrentRaycast = hit, pointerPressRaycast = hit, pointerPress = target, pointerEnter = go };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            return null;
        }
    }
}
