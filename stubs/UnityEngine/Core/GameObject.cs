// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable cascades), Find, layer, tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool dontDestroyOnLoad;
        internal bool activeState; // activeInHierarchy as last propagated to the components
        public bool isTemplate;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            SetName(name);
            isTemplate = EngineLoop.inAssetScope > 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.AttachTo(this);
            EngineLoop.Register(this);
            activeState = !isTemplate;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer here; Unity only accepts 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, with no check; Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => activeSelfRaw && !destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        internal bool Live => !destroyed && !isTemplate;

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            if (!isTemplate) Propagate();
        }

        // Bring the message state of this subtree in line with activeInHierarchy.
        internal void Propagate()
        {
            bool now = activeInHierarchy && !isTemplate;
            if (now == activeState) return;
            activeState = now;
            if (now)
            {
                foreach (var c in components.ToArray()) if (c && c.gameObject == this && activeState) c.OnBecameActive();
                foreach (var c in m_Transform.children.ToArray()) if (activeState) c.gameObject.Propagate();
            }
            else
            {
                foreach (var c in components.ToArray()) if (c) c.OnBecameInactive();
                foreach (var c in m_Transform.children.ToArray()) c.gameObject.Propagate();
            }
        }

        // Called after Instantiate / template state change: run Awake/OnEnable for the subtree if active.
        internal void Activate() { activeState = false; MarkInactive(); Propagate(); }
        void MarkInactive() { activeState = false; foreach (var c in m_Transform.children) c.gameObject.MarkInactive(); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) { var rt = new RectTransform(); ReplaceTransform(rt); return rt; }
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(this);
            // Only the first required type is honoured, since this stub's RequireComponent holds a
            // single type; Unity's attribute can name up to three.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (activeState) c.OnBecameActive();
            return c;
        }

        void ReplaceTransform(Transform nt)
        {
            var old = m_Transform;
            nt.CopyLocal(old);
            var p = old.parent; int idx = p != null ? p.children.FindIndex(x => ReferenceEquals(x, old)) : -1;
            foreach (var ch in old.children) { ch.parentRaw = nt; nt.children.Add(ch); }
            old.children.Clear();
            if (p != null) p.children[idx] = nt;
            nt.parentRaw = p;
            components[components.FindIndex(x => ReferenceEquals(x, old))] = nt; nt.gameObjectRaw = this;
            m_Transform = nt; old.destroyed = true;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && c) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && c) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t && c) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var t = GetComponent<T>(); if (t != null) return t;
            foreach (var ch in m_Transform.children) { t = ch.gameObject.GetComponentInChildren<T>(includeInactive); if (t != null) return t; }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); if (includeInactive || activeInHierarchy) CollectInChildren(l, includeInactive); return l.ToArray(); }
        internal void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeSelfRaw) return;
            foreach (var c in components) if (c is T t && c) l.Add(t);
            foreach (var ch in m_Transform.children) ch.gameObject.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // Live, active objects only; "a/b" paths match the tail of the hierarchy ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineLoop.AllGameObjects())
            {
                if (!go.Live || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform.parent; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--, t = t?.parent) ok = t != null && t.name == parts[i];
                if (ok && rooted && t != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeState) { activeState = false; foreach (var c in components.ToArray()) if (c) c.OnBecameInactive(); }
            foreach (var ch in m_Transform.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) if (!c.destroyed) c.DestroyComponent();
            destroyed = true;
            m_Transform.SetParentRaw(null);
        }
    }
}
