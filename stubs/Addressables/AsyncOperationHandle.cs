// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations (Addressables): yieldable handles of operations.
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // The operation behind a handle; the stand-ins finish it on the main thread, one frame after it starts.
    internal class AsyncOperation<TObject>
    {
        public string debugName;
        public TObject result;
        public AsyncOperationStatus status;
        public Exception exception;
        public bool done;
        public bool released;
        public Action<AsyncOperationHandle<TObject>> completed;

        public void Finish(TObject result, Exception exception)
        {
            this.result = result;
            this.exception = exception;
            status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            done = true;
            var handlers = completed;
            completed = null;
            handlers?.Invoke(new AsyncOperationHandle<TObject>(this));
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly AsyncOperation<TObject> operation;

        internal AsyncOperationHandle(AsyncOperation<TObject> operation) { this.operation = operation; }

        public bool IsValid() { return operation != null && !operation.released; }
        public bool IsDone { get { return operation != null && operation.done; } }
        public AsyncOperationStatus Status { get { return operation == null ? AsyncOperationStatus.None : operation.status; } }
        /// <summary>
        /// Addressables throws when a default or released handle is read, whereas here Status,
        /// Result and the other members still answer, with None or default when there is no
        /// operation.
        /// </summary>
        public TObject Result { get { return operation == null ? default : operation.result; } }
        public Exception OperationException { get { return operation?.exception; } }
        public string DebugName { get { return operation == null ? "InvalidHandle" : operation.debugName; } }

        // As in Unity, a handler added after completion runs at once.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value(this); else operation.completed += value; }
            remove { if (operation != null) operation.completed -= value; }
        }

        internal void Release() { if (operation != null) operation.released = true; }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }
    }
}
