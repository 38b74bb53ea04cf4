// Stand-in for UnityEngine.Object (fake null, Instantiate deep copy, Destroy, Find*), ScriptableObject and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        string m_Name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string n) => m_Name = n ?? "";

        internal virtual bool IsAlive => !destroyed;
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.IsAlive;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : (o == null && !this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => IsAlive ? $"{name} ({GetType().FullName})" : "null";

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)CloneObject(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)CloneObject(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)CloneObject(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => CloneObject(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => CloneObject(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => CloneObject(original, parent, worldPositionStays, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => CloneObject(original, null, true, position, rotation);

        static Object CloneObject(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var map0 = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                copy.instanceId = ++nextId;
                CopyFields(original, copy, map0, typeof(Object), 0);
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var cloneRoot = CloneTree(srcGo, map);
            var srcT = srcGo.transform; var t = cloneRoot.transform;
            t.CopyLocal(srcT);
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, typeof(Component), 0);
                else if (kv.Key is Transform st) CopyFields(st, kv.Value, map, typeof(Transform), 0);
            cloneRoot.SetName(srcGo.name + "(Clone)");
            if (pos.HasValue)
            {
                if (parent != null) t.SetParentRaw(parent);
                t.position = pos.Value; t.rotation = rot.Value;
            }
            else if (parent != null)
            {
                if (worldStays) { var wp = srcT.position; var wr = srcT.rotation; t.SetParentRaw(parent); t.position = wp; t.rotation = wr; }
                else t.SetParentRaw(parent);
            }
            if (!cloneRoot.isTemplate) cloneRoot.Activate();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.activeSelfRaw = src.activeSelf; go.layer = src.layer; go.tag = src.tag;
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || !c) continue;
                var nc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                nc.instanceId = ++nextId;
                nc.AttachTo(go);
                if (c is Behaviour b) ((Behaviour)nc).enabledRaw = b.enabledRaw;
                map[c] = nc;
            }
            foreach (var ch in src.transform.children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.CopyLocal(ch);
                cg.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] FieldsOf(Type t, Type stop)
        {
            if (fieldCache.TryGetValue(t, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != stop && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour) && x != typeof(Transform) && x != typeof(object); x = x.BaseType)
                foreach (var fi in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) list.Add(fi);
            return fieldCache[t] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type stop, int depth)
        {
            // Every instance field below the stop types is copied, private and non-serialized ones
            // included, and delegates and non-Serializable objects are shared or shallow-copied;
            // Unity's Instantiate copies serialized fields only, so other fields start at their
            // initializer values there.
            foreach (var fi in FieldsOf(src.GetType(), stop)) fi.SetValue(dst, CopyValue(fi.GetValue(src), map, depth));
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: case Delegate _: return v;
                case Array a:
                    {
                        var na = (Array)a.Clone();
                        if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                        return na;
                    }
                case IList l when v.GetType().IsGenericType && v.GetType().GetConstructor(Type.EmptyTypes) != null:
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) nl.Add(e is Object || e is IList ? CopyValue(e, map, depth + 1) : e);
                        return nl;
                    }
                case IDictionary d when v.GetType().GetConstructor(Type.EmptyTypes) != null:
                    {
                        var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                        foreach (DictionaryEntry e in d) nd[e.Key] = e.Value is Object ? CopyValue(e.Value, map, depth + 1) : e.Value;
                        return nd;
                    }
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 6) return v;
            if (v is IEnumerable && t.IsGenericType && t.Namespace == "System.Collections.Generic")
                try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; }
            var c = memberwise.Invoke(v, null);
            if (t.GetCustomAttribute<SerializableAttribute>() != null)
                for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (var fi in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!fi.FieldType.IsValueType) fi.SetValue(c, CopyValue(fi.GetValue(v), map, depth + 1));
            return c;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }
        internal static void RemoveRef<T>(List<T> list, T item) where T : class { int i = list.FindIndex(x => ReferenceEquals(x, item)); if (i >= 0) list.RemoveAt(i); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A nested object marks its root here, so the whole hierarchy is kept; Unity only
            // accepts root objects or their components and warns for a nested one.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in EngineLoop.LiveObjects(type, false)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>(); foreach (var o in EngineLoop.LiveObjects(typeof(T), false)) l.Add((T)o); return l.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>(); foreach (var o in EngineLoop.LiveObjects(type, false)) l.Add(o); return l.ToArray();
        }
    }

    /// <summary>
    /// Empty here: there is no CreateInstance as in Unity, so instances come only from the
    /// constructor.
    /// </summary>
    public class ScriptableObject : Object { }

    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}
