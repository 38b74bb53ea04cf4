// Stand-in for Unity's player loop (no Unity counterpart as a class): frame stepping, message dispatch, Invoke timers, coroutines, deferred destroys, asset scope.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each stepped frame adds this much, times timeScale, to game time whatever the wall clock
        /// does; Unity instead uses the measured time the frame took.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public static int frameCount;
        public static string AssetsPath = Path.Combine(AppContext.BaseDirectory, "assets");
        internal static int inAssetScope;
        internal static bool inFixedStep, silent;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<(int frame, Action action)> nextFrame = new List<(int, Action)>();
        static float fixedAccumulator;

        class InvokeTimer { public MonoBehaviour owner; public string method; public float due, rate; public bool dead; }

        // ---- registries ----
        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static void RegisterBehaviour(MonoBehaviour mb) => behaviours.Add(mb);
        internal static IEnumerable<GameObject> AllGameObjects() { for (int i = 0; i < gameObjects.Count; i++) if (!gameObjects[i].destroyed) yield return gameObjects[i]; }
        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllGameObjects().ToList())
            {
                if (go.isTemplate || go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.components.ToArray()) if (type.IsInstanceOfType(c) && c) yield return c;
            }
        }
        static List<T> ToList<T>(this IEnumerable<T> e) => new List<T>(e);

        public static IDisposable AssetScope() { inAssetScope++; return new Scope(); }
        sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; inAssetScope--; } } }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && (mi.GetParameters().Length == args || args < 0 && mi.GetParameters().Length == 0)) { m = mi; break; }
            if (m == null && args == 1)
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == 0) { m = mi; break; }
            return methodCache[(type, name)] = m;
        }
        internal static bool Has(MonoBehaviour mb, string name) => FindMethod(mb.GetType(), name, 0) != null;
        internal static void Send(MonoBehaviour mb, string name) => Call(mb, FindMethod(mb.GetType(), name, 0), null);
        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, 1);
            if (m != null) Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }
        static void Call(object target, MethodInfo m, object[] args)
        {
            if (m == null || silent) return;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void QueueStart(MonoBehaviour mb) => pendingStart.Add(mb);
        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart; pendingStart = new List<MonoBehaviour>();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.started || !mb || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }
        static void Broadcast(string name)
        {
            var arr = behaviours.ToArray();
            foreach (var mb in arr)
                if (mb.started && mb.enabledCalled && mb && Has(mb, name)) Send(mb, name);
        }
        public static void ApplicationFocus(bool focus)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.enabledCalled && mb) Send(mb, "OnApplicationFocus", focus);
        }

        // ---- frame ----
        public static void Frame()
        {
            frameCount++;
            Time.Advance();
            Input.BeginFrame();
            SceneManagement.SceneManager.RunPendingLoad();
            RunNextFrameCallbacks();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedStep = true;
                try { Broadcast("FixedUpdate"); Physics.Step(Time.fixedDeltaTime); }
                finally { inFixedStep = false; }
                RunStarts();
            }
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            RunDestroys();
            Compact();
        }

        public static void RunSeconds(float s)
        {
            int frames = (int)Math.Ceiling(s / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void NextFrame(Action a) { if (a != null) nextFrame.Add((frameCount, a)); }
        static void RunNextFrameCallbacks()
        {
            var due = nextFrame.FindAll(x => x.frame < frameCount);
            nextFrame.RemoveAll(x => x.frame < frameCount);
            foreach (var x in due)
            {
                try { x.action(); }
                catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
            }
        }

        static void Compact()
        {
            if (frameCount % 30 != 0) return;
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => !b);
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.dead);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + Math.Max(0f, delay)));
        static void RunDestroys()
        {
            var now = Time.time;
            var due = destroys.FindAll(d => d.due <= now);
            destroys.RemoveAll(d => d.due <= now);
            foreach (var d in due) if (d.obj) d.obj.DestroyNow();
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            if (FindMethod(owner.GetType(), method, 0) == null) { Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called."); return; }
            invokes.Add(new InvokeTimer { owner = owner, method = method, due = Time.time + time, rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in invokes) if (i.owner == (object)owner && (method == null || i.method == method)) i.dead = true;
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (!i.owner) { i.dead = true; continue; }
                if (i.due > Time.time) continue;
                if (i.rate > 0f) i.due += i.rate; else i.dead = true;
                Send(i.owner, i.method);
            }
            invokes.RemoveAll(i => i.dead);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutine(Coroutine c) { c.done = true; }
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && (routine == null || c.root == routine)) c.done = true;
        }
        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                // Only a destroyed owner ends the coroutine here; Unity also stops a behaviour's
                // coroutines when its GameObject is deactivated.
                if (!c.owner) { c.done = true; continue; }
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        // Advance a coroutine as far as it can go this frame.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (!c.Ready()) return;
                c.ClearWait();
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                var cur = top.Current;
                switch (cur)
                {
                    case null: c.resumeFrame = frameCount + 1; return;
                    case WaitForSeconds w: c.waitUntil = Time.time + w.seconds; c.resumeFrame = frameCount + 1; return;
                    case CustomYieldInstruction y: c.custom = y; c.resumeFrame = frameCount + 1; return;
                    case AsyncOperation op: c.op = op; if (!op.isDone) return; c.resumeFrame = frameCount + 1; return;
                    case Coroutine other: c.other = other; if (other.done) c.resumeFrame = frameCount + 1; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.resumeFrame = frameCount + 1; return;
                }
            }
        }

        // ---- reset ----
        public static void Reset()
        {
            silent = true;
            try
            {
                foreach (var go in gameObjects.ToArray()) if (!go.destroyed && !go.isTemplate && go.transform.parent == null) go.DestroyNow();
            }
            finally { silent = false; }
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); nextFrame.Clear();
            fixedAccumulator = 0f; frameCount = 0;
            Time.ResetClock(); Input.ResetInput(); Random.InitState(0);
            PlayerPrefs.Unload();
            Physics.ResetPhysics();
            SceneManagement.SceneManager.ResetScenes();
            Application.quitRequested = false;
        }
    }

    public static class Time
    {
        static float m_TimeScale = 1f;
        static double t, ut;
        public static float time => (float)t;
        public static float realtimeSinceStartup => (float)ut;
        public static float deltaTime => EngineLoop.inFixedStep ? fixedDeltaTime : EngineLoop.FrameTime * m_TimeScale;
        /// <summary>
        /// Always one frame's fixed length, whereas Unity's unscaledDeltaTime is the measured real
        /// duration of the last frame.
        /// </summary>
        public static float unscaledDeltaTime => EngineLoop.FrameTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => EngineLoop.frameCount;
        public static float timeScale { get => m_TimeScale; set => m_TimeScale = Math.Max(0f, value); }
        /// <summary>
        /// realtimeSinceStartup grows by 1/30 per stepped frame rather than with the wall clock as
        /// in Unity, and both clocks restart from zero on ResetClock.
        /// </summary>
        internal static void Advance() { t += (double)EngineLoop.FrameTime * m_TimeScale; ut += 1.0 / 30.0; }
        internal static void ResetClock() { t = ut = 0; m_TimeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root => stack.Count > 0 ? ToArrayLast() : null;
        IEnumerator ToArrayLast() { var a = stack.ToArray(); return a[a.Length - 1]; }
        internal bool done;
        internal int resumeFrame;
        internal float waitUntil = float.NegativeInfinity;
        internal CustomYieldInstruction custom;
        internal AsyncOperation op;
        internal Coroutine other;
        internal Coroutine() { }
        internal bool Ready()
        {
            if (EngineLoop.frameCount < resumeFrame) return false;
            if (Time.time < waitUntil) return false;
            if (custom != null && custom.keepWaiting) return false;
            if (op != null && !op.isDone) return false;
            if (other != null && !other.done) return false;
            return true;
        }
        internal void ClearWait() { waitUntil = float.NegativeInfinity; custom = null; op = null; other = null; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Stored but never read here; in Unity it orders queued asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        // Stand-in hook: mark the operation finished and fire `completed` (libs and scenes call it).
        public void SetDone()
        {
            if (isDone) return;
            isDone = true; progress = 1f;
            var c = m_Completed; m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
