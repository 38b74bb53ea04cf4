// Stand-in for Unity's asset database: reads assets/ (config JSON -> ScriptableObject, prefab text -> template GameObject, else a blank placeholder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class AssetStore
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static int scopeDepth;

        public static void Clear() => cache.Clear();

        // addressable: Addressables rules (art without a file is a placeholder); otherwise Resources rules (missing file -> null).
        public static Object Load(string address, Type type, bool addressable)
        {
            if (string.IsNullOrEmpty(address)) throw new ArgumentException("empty address");
            type ??= typeof(Object);
            string key = type.FullName + "|" + address;
            if (cache.TryGetValue(key, out var hit) && hit != null) return hit;
            var o = Read(address, type, addressable);
            if (o != null) cache[key] = o;
            return o;
        }

        public static List<Object> LoadLabel(string label, Type type)
        {
            var dir = Path.Combine(EngineLoop.AssetsPath, label ?? "");
            // A label is read as a folder under assets, with results sorted by file name. An
            // unknown label gives null here, whereas Addressables fails the load with an invalid
            // key error.
            if (string.IsNullOrEmpty(label) || !Directory.Exists(dir)) return null;
            string ext = typeof(GameObject).IsAssignableFrom(type) ? ".prefab" : ".json";
            return Directory.GetFiles(dir).Where(f => Path.GetExtension(f) == ext).Select(Path.GetFileNameWithoutExtension)
                .OrderBy(n => n, StringComparer.Ordinal).Select(n => Load(label + "/" + n, type, true)).ToList();
        }

        static string FileOf(string address, params string[] exts) =>
            exts.Select(e => Path.Combine(EngineLoop.AssetsPath, address + e)).FirstOrDefault(File.Exists);

        static Object Read(string address, Type type, bool addressable)
        {
            string name = Path.GetFileName(address);
            if (type == typeof(Object))
            {
                if (FileOf(address, ".prefab") is string pf) return ReadPrefab(pf, name);
                return FileOf(address, ".txt", ".json", ".csv", ".bytes") is string tf ? new TextAsset(File.ReadAllText(tf)) { name = name } : null;
            }
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                var pf = FileOf(address, ".prefab");
                // A missing addressable prefab gives an empty GameObject in this stub rather than
                // the failed load Addressables reports.
                return pf != null ? ReadPrefab(pf, name) : addressable ? InScope(() => new GameObject(name)) : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = (GameObject)Load(address, typeof(GameObject), addressable);
                return go != null ? go.GetComponent(type) : null;
            }
            if (type == typeof(TextAsset))
                return FileOf(address, ".txt", ".json", ".csv", ".bytes") is string tf ? new TextAsset(File.ReadAllText(tf)) { name = name } : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var jf = FileOf(address, ".json");
                if (jf != null) return ReadConfig(jf, type, name);
                // a game config with no file fails; library assets (e.g. SkeletonDataAsset) get a placeholder
                if (!addressable || type.Assembly != typeof(Object).Assembly) return null;
            }
            // In this stub, an addressable asset with no file becomes a blank placeholder named
            // after its address. Addressables would instead fail the load with an invalid key
            // error.
            return addressable ? Placeholder(type, address) : null;
        }

        static Object Placeholder(Type type, string address)
        {
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = address;
            return o;
        }

        static T InScope<T>(Func<T> f)
        {
            IDisposable scope = scopeDepth == 0 ? EngineLoop.AssetScope() : null;
            scopeDepth++;
            try { return f(); }
            finally { scopeDepth--; scope?.Dispose(); }
        }

        // ---------- config JSON -> ScriptableObject ----------
        static ScriptableObject ReadConfig(string file, Type type, string name)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            Fill(so, doc.RootElement, name);
            return so;
        }

        static FieldInfo FieldOf(Type t, string name)
        {
            const BindingFlags bf = BindingFlags.Public | BindingFlags.Instance;
            var f = t.GetField(name, bf) ?? t.GetField(name, bf | BindingFlags.IgnoreCase);
            return f != null && !f.IsNotSerialized && !f.IsInitOnly ? f : null;
        }

        static void Fill(object target, JsonElement obj, string where)
        {
            if (obj.ValueKind != JsonValueKind.Object) throw new FormatException($"{where}: expected a JSON object for {target.GetType().Name}");
            foreach (var p in obj.EnumerateObject())
            {
                var f = FieldOf(target.GetType(), p.Name);
                if (f == null)
                {
                    if (p.Name == "name" && target is Object uo) { uo.name = p.Value.GetString(); continue; }
                    Debug.LogWarning($"asset {where}: {target.GetType().Name} has no field '{p.Name}'");
                    continue;
                }
                f.SetValue(target, FromJson(p.Value, f.FieldType, where + "." + p.Name));
            }
        }

        static float Num(JsonElement e, string key, float dflt = 0) => e.TryGetProperty(key, out var v) ? (float)v.GetDouble() : dflt;

        static object FromJson(JsonElement e, Type t, string where)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), Inv) : e.GetDouble(), t, Inv);
            if (t == typeof(Vector2)) return new Vector2(Num(e, "x"), Num(e, "y"));
            if (t == typeof(Vector3)) return new Vector3(Num(e, "x"), Num(e, "y"), Num(e, "z"));
            if (t == typeof(Color)) return new Color(Num(e, "r"), Num(e, "g"), Num(e, "b"), Num(e, "a", 1));
            if (t == typeof(AnimationCurve))
            {
                var keys = new List<Keyframe>();
                if (e.TryGetProperty("keys", out var ks))
                    foreach (var k in ks.EnumerateArray()) keys.Add(new Keyframe(Num(k, "time"), Num(k, "value")));
                return new AnimationCurve(keys.ToArray());
            }
            if (ListElement(t) is Type et)
            {
                var items = e.EnumerateArray().Select((x, i) => FromJson(x, et, $"{where}[{i}]")).ToList();
                return MakeList(t, et, items);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (e.ValueKind == JsonValueKind.String) return Load(e.GetString(), t, true);
                var so = (ScriptableObject)Activator.CreateInstance(t, true);
                so.name = where;
                Fill(so, e, where);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Load(e.GetString(), t, true) : null;
            var o = Activator.CreateInstance(t, true);
            Fill(o, e, where);
            return o;
        }

        static Type ListElement(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static object MakeList(Type t, Type et, List<object> items)
        {
            if (t.IsArray)
            {
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (var x in items) list.Add(x);
            return list;
        }

        // ---------- prefab text -> template GameObject ----------
        static readonly Regex FieldLine = new Regex(@"^([\w.]+?)\.(\w+)\s*=\s?(.*)$");

        static GameObject ReadPrefab(string file, string name) => InScope(() =>
        {
            string[] lines = File.ReadAllLines(file);
            GameObject root = null;
            var nodes = new Dictionary<string, GameObject>();
            var inactive = new List<GameObject>();
            var sets = new List<(GameObject go, string comp, string member, string value, int line)>();
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                try
                {
                    bool off = line[0] == '-';
                    if (off) line = line.Substring(1);
                    string path, rest;
                    if (line[0] == '"') { int q = line.IndexOf('"', 1); path = line.Substring(1, q - 1); rest = line.Substring(q + 1).Trim(); }
                    else { int sp = line.IndexOf(' '); path = sp < 0 ? line : line.Substring(0, sp); rest = sp < 0 ? "" : line.Substring(sp + 1).Trim(); }
                    if (root == null)
                    {
                        if (path != ".") throw new FormatException("the first line must be the root '.'");
                        nodes["."] = root = NewNode(name);
                    }
                    var go = Node(root, nodes, path);
                    if (off && !inactive.Contains(go)) inactive.Add(go);
                    var m = FieldLine.Match(rest);
                    if (m.Success) sets.Add((go, m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, n + 1));
                    else foreach (var c in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)) AddComp(go, ComponentType(c));
                }
                catch (Exception e) { throw new FormatException($"{file}:{n + 1}: {e.Message}", e); }
            }
            if (root == null) throw new FormatException(file + ": empty prefab");
            foreach (var s in sets)
            {
                try { SetMember(AddComp(s.go, ComponentType(s.comp)), s.member, s.value, p => Lookup(nodes, p)); }
                catch (Exception e) { throw new FormatException($"{file}:{s.line}: {e.Message}", e); }
            }
            foreach (var g in inactive) g.SetActive(false);
            return root;
        });

        static GameObject NewNode(string name) => new GameObject(name, typeof(RectTransform));

        static GameObject Node(GameObject root, Dictionary<string, GameObject> nodes, string path)
        {
            if (nodes.TryGetValue(path, out var go)) return go;
            int slash = path.LastIndexOf('/');
            var parent = slash < 0 ? root : Node(root, nodes, path.Substring(0, slash));
            go = NewNode(path.Substring(slash + 1));
            go.transform.SetParent(parent.transform, false);
            return nodes[path] = go;
        }

        static GameObject Lookup(Dictionary<string, GameObject> nodes, string path) =>
            nodes.TryGetValue(path, out var go) ? go : throw new FormatException($"no node '{path}' in this prefab");

        static Component AddComp(GameObject go, Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
            var c = go.GetComponent(t) ?? go.AddComponent(t);
            if (c is UnityEngine.UI.Text text && !text.font) text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");   // the editor's default font
            return c;
        }

        static void SetMember(Component comp, string member, string value, Func<string, GameObject> node)
        {
            const BindingFlags bf = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            FieldInfo f = null; PropertyInfo p = null;
            for (var x = comp.GetType(); x != null && f == null && p == null; x = x.BaseType)
            {
                f = x.GetField(member, bf);
                if (f == null) p = x.GetProperty(member, bf);
            }
            if (f == null && (p == null || !p.CanWrite)) throw new MissingMemberException($"{comp.GetType().Name} has no settable member '{member}'");
            var v = Parse(value, f?.FieldType ?? p.PropertyType, node);
            if (f != null) f.SetValue(comp, v); else p.SetValue(comp, v);
        }

        static object Parse(string s, Type t, Func<string, GameObject> node)
        {
            if (ListElement(t) is Type et)
                return MakeList(t, et, s.Length == 0 ? new List<object>() : s.Split(" | ").Select(x => Parse(x.Trim(), et, node)).ToList());
            if (s.StartsWith("@@"))
            {
                string addr = s.Substring(2);
                if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
                    return Pick((GameObject)Load(addr, typeof(GameObject), true), t);
                return Load(addr, t, true);
            }
            if (s.StartsWith("@") && (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(Object)))
                return Pick(node(s.Substring(1)), t);
            if (t == typeof(string)) return s.Replace("\\n", "\n");
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(double.Parse(s, Inv), t, Inv);
            float[] v = t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) ? s.Split(',').Select(x => float.Parse(x.Trim(), Inv)).ToArray() : null;
            float At(int i, float d = 0) => i < v.Length ? v[i] : d;
            if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
            if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
            if (t == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1));
            if (t == typeof(AnimationCurve))   // keys as 'time,value | time,value'
                return new AnimationCurve(s.Split(" | ").Select(k => k.Split(',')).Select(k => new Keyframe(float.Parse(k[0], Inv), float.Parse(k[1], Inv))).ToArray());
            if (t.GetConstructor(new[] { typeof(string) }) is ConstructorInfo ctor) return ctor.Invoke(new object[] { s });
            throw new FormatException($"cannot read '{s}' as {t.Name}");
        }

        static object Pick(GameObject go, Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(go.transform) ? go.transform : throw new InvalidCastException($"{go.name}'s transform is not a {t.Name}");
            return go.GetComponent(t) ?? throw new InvalidOperationException($"node '{go.name}' has no {t.Name}");
        }

        // ---------- component names ----------
        static Dictionary<string, List<Type>> componentTypes;
        static int indexedAssemblies = -1;

        static Type ComponentType(string name)
        {
            var found = FindComponents(name);
            if (found.Count == 0 && LoadAppAssemblies()) found = FindComponents(name);
            var project = found.Where(x => x.Assembly != typeof(Component).Assembly).ToList();
            var pick = project.Count > 0 ? project : found;
            if (pick.Count == 1) return pick[0];
            throw new TypeLoadException(pick.Count == 0 ? $"no component type '{name}'" : $"component name '{name}' is ambiguous: {string.Join(", ", pick.Select(x => x.FullName))}");
        }

        static List<Type> FindComponents(string name)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (componentTypes == null || indexedAssemblies != asms.Length)
            {
                componentTypes = new Dictionary<string, List<Type>>();
                indexedAssemblies = asms.Length;
                var stubs = typeof(Component).Assembly;
                foreach (var a in asms.Where(a => !a.IsDynamic && (a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))))
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var x in ts.Where(x => typeof(Component).IsAssignableFrom(x)))
                        foreach (var key in new[] { x.Name, x.FullName })
                        {
                            if (!componentTypes.TryGetValue(key, out var l)) componentTypes[key] = l = new List<Type>();
                            if (!l.Contains(x)) l.Add(x);
                        }
                }
            }
            return componentTypes.TryGetValue(name, out var r) ? r : new List<Type>();
        }

        // the game's assembly may not be loaded yet when the first prefab is read (e.g. the host's scene 0)
        static bool LoadAppAssemblies()
        {
            int before = AppDomain.CurrentDomain.GetAssemblies().Length;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try { var an = AssemblyName.GetAssemblyName(dll); if (!loaded.Contains(an.Name)) Assembly.Load(an); } catch { }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Length != before;
        }
    }
}
