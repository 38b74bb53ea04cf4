// Stand-in for Addressables' UnityEngine.ResourceManagement.AsyncOperations (AsyncOperationHandle, AsyncOperationHandle<T>): completions run on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // One load: finished by Complete() (called from EngineLoop.NextFrame); subscribers always run on a frame after the call.
    internal sealed class AsyncOp
    {
        public object Result;
        public AsyncOperationStatus Status;
        public bool IsDone, Released;
        public GameObject Instance; // set for InstantiateAsync: Release destroys it
        readonly List<(Delegate key, Action run)> completed = new List<(Delegate, Action)>();

        public void Subscribe(Delegate key, Action run)
        {
            if (key == null) return;
            if (IsDone) EngineLoop.NextFrame(run); else completed.Add((key, run));
        }
        public void Unsubscribe(Delegate key) { int i = completed.FindLastIndex(c => c.key == key); if (i >= 0) completed.RemoveAt(i); }

        public void Complete(object result, bool ok)
        {
            Result = result; Status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed; IsDone = true;
            var list = completed.ToArray(); completed.Clear();
            foreach (var c in list)
                try { c.run(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal AsyncOp op;
        internal AsyncOperationHandle(AsyncOp op) { this.op = op; }

        public bool IsValid() => op != null && !op.Released;
        public object Result => op?.Result;
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op != null && op.IsDone;
        /// <summary>
        /// Jumps straight from 0 to 1 here; Addressables reports fractional progress while loading.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; var h = value; op?.Subscribe(value, () => h(self)); }
            remove { op?.Unsubscribe(value); }
        }
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => op != null && !op.IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal AsyncOp op;
        internal AsyncOperationHandle(AsyncOp op) { this.op = op; }

        public bool IsValid() => op != null && !op.Released;
        public TObject Result => op?.Result is TObject t ? t : default;
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op != null && op.IsDone;
        public float PercentComplete => IsDone ? 1f : 0f;
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; var h = value; op?.Subscribe(value, () => h(self)); }
            remove { op?.Unsubscribe(value); }
        }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.op);
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => op != null && !op.IsDone;
        void IEnumerator.Reset() { }
    }
}
