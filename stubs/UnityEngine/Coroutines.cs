// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitUntil, WaitWhile, WaitForEndOfFrame, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int steppedFrame = -1;
        internal bool done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    // The scheduler: runs each coroutine to its next yield and decides when to resume it.
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            c.waitFor = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { c.stack.Push(e2); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }
        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.waitUntil;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        // Called by the loop after Update (endOfFrame false) and after LateUpdate (true).
        internal static void Run(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || (c.steppedFrame == Time.frameCount && !(endOfFrame && c.waitFor is WaitForEndOfFrame))) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c) { if (c != null && c.owner == owner) Finish(c); }
        internal static void StopAll(MonoBehaviour owner) { foreach (var c in running.ToArray()) if (c.owner == owner) Finish(c); }
    }
}
