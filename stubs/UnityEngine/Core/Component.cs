// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lookup helpers, enable state, messages, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRaw;
        public GameObject gameObject => gameObjectRaw;
        public Transform transform => gameObjectRaw?.transform;
        public string tag { get => gameObjectRaw.tag; set => gameObjectRaw.tag = value; }
        internal override bool IsAlive => !destroyed && gameObjectRaw != null && !gameObjectRaw.destroyed;
        internal override string GetName() => gameObjectRaw?.name ?? "";
        internal override void SetName(string n) => gameObjectRaw?.SetName(n);

        internal void AttachTo(GameObject go)
        {
            gameObjectRaw = go;
            go.components.Add(this);
            if (this is MonoBehaviour mb && !go.isTemplate) EngineLoop.RegisterBehaviour(mb);
        }
        internal virtual void OnBecameActive() { }
        internal virtual void OnBecameInactive() { }
        internal virtual void DestroyComponent() { destroyed = true; RemoveRef(gameObjectRaw.components, this); }
        internal override void DestroyNow()
        {
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform, logs an error and leaves the object in place.
            if (this is Transform) { gameObjectRaw.DestroyNow(); return; }
            if (destroyed) return;
            if (gameObjectRaw.activeState) OnBecameInactive();
            DestroyComponent();
        }

        public T GetComponent<T>() => gameObjectRaw.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRaw.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectRaw.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectRaw.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRaw.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectRaw.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRaw.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectRaw.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRaw.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        public bool enabled { get => enabledRaw; set { if (enabledRaw == value) return; enabledRaw = value; if (IsAlive) OnEnabledChanged(); } }
        public bool isActiveAndEnabled => enabledRaw && IsAlive && gameObjectRaw.activeInHierarchy;
        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, startQueued, enabledCalled;

        internal override void OnBecameActive()
        {
            if (!awoken) { awoken = true; EngineLoop.Send(this, "Awake"); if (!this || !gameObjectRaw.activeState) return; }
            if (enabledRaw && !enabledCalled) { enabledCalled = true; EngineLoop.Send(this, "OnEnable"); }
            if (enabledRaw && !started && !startQueued && this) { startQueued = true; EngineLoop.QueueStart(this); }
        }
        internal override void OnBecameInactive()
        {
            EngineLoop.StopCoroutines(this, null);
            if (enabledCalled) { enabledCalled = false; EngineLoop.Send(this, "OnDisable"); }
        }
        internal override void OnEnabledChanged()
        {
            if (!gameObjectRaw.activeState) return;
            if (enabledRaw) OnBecameActive();
            else if (enabledCalled) { enabledCalled = false; EngineLoop.Send(this, "OnDisable"); }
        }
        internal override void DestroyComponent()
        {
            EngineLoop.StopCoroutines(this, null);
            EngineLoop.CancelInvokes(this, null);
            if (awoken) EngineLoop.Send(this, "OnDestroy");
            base.DestroyComponent();
        }

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvokes(this, methodName ?? "");

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!(IsAlive && gameObjectRaw.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineLoop.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) EngineLoop.StopCoroutines(this, routine); }
    }
}
