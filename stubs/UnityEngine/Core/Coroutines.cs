// Stand-in for the Unity engine's coroutine types (UnityEngine): Coroutine, yield instructions, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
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

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledNow + waitTime;
                bool wait = Time.unscaledNow < until - EngineLoop.Epsilon;
                if (!wait) until = -1;
                return wait;
            }
        }
        public override void Reset() { until = -1; }
    }

    // A running coroutine: a stack of nested enumerators and what its top is waiting for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, Routine }
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal double resumeAt;
        internal Coroutine awaited;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.method = method;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (done || frame == Time.frameCount) return false;
            return wait == Wait.NextFrame || (wait == Wait.Seconds && Time.now >= resumeAt - EngineLoop.Epsilon);
        }

        internal void Advance()
        {
            frame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    wait = Wait.Routine;
                    awaited = c;
                    return;
                }
                if (y is WaitForSeconds ws) { wait = Wait.Seconds; resumeAt = Time.now + ws.seconds; return; }
                // Every other yielded value, null included, resumes on a later frame after Update.
                // Unity gives some of its yield instructions their own timing, such as after fixed
                // update or at the end of the frame.
                wait = Wait.NextFrame;
                return;
            }
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            EngineLoop.coroutines.Remove(this);
            foreach (Coroutine w in EngineLoop.coroutines.ToArray())
                if (!w.done && w.wait == Wait.Routine && w.awaited == this) w.Advance();
        }
    }
}
