// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): timelines with delay, loops, ease and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration, delay, delayElapsed, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool isIndependentUpdate, autoKill = true, isRelative, active = true, playing = true;
        internal bool startupDone, started, complete;
        internal object id, target;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        // Float time sums drift: an end, delay or sequence position within Eps seconds counts as reached.
        internal const float Eps = 1e-4f;

        internal Tween() { DOTween.tweens.Add(this); }

        internal int LoopCount => loops < 0 && duration <= 0f ? 1 : loops;
        internal float FullDuration => LoopCount < 0 ? float.PositiveInfinity : duration * LoopCount;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();
        // Renders loop `loop` at time t (0..duration) inside it.
        internal abstract void Apply(int loop, float t);

        internal float Eased(float t) => duration <= 0f ? 1f : ease == Ease.Linear && curve == null ? t / duration : EaseManager.Evaluate(ease, curve, t / duration);

        // Advances a root tween by dt seconds of its clock (scaled or unscaled).
        internal void Update(float dt)
        {
            if (TargetGone) { Kill(false); return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Eps) return;
                dt = Math.Max(0f, delayElapsed - delay);
                delayElapsed = delay;
            }
            Goto(position + dt);
        }

        // Moves to `to` seconds of the whole timeline (delay excluded), firing callbacks like DOTween:
        // OnStart once, then OnUpdate, OnStepComplete per finished loop, OnComplete when the end is reached.
        internal void Goto(float to)
        {
            if (!active) return;
            if (!startupDone) { startupDone = true; Startup(); }
            if (!started) { started = true; DOTween.Fire(onStart); if (!active) return; }
            float full = FullDuration;
            to = to >= full - Eps ? full : Math.Max(0f, to);
            int loopsDone = to >= full ? LoopCount : (int)(to / duration), steps = 0;
            if (loopsDone < completedLoops) completedLoops = loopsDone; // moving back: no callbacks for loops left behind
            while (completedLoops < loopsDone)
            {
                Apply(completedLoops, duration);
                if (!active) return;
                completedLoops++;
                steps++;
            }
            position = to;
            if (to < full) Apply(loopsDone, to - loopsDone * duration);
            if (!active) return;
            bool wasComplete = complete;
            complete = to >= full;
            DOTween.Fire(onUpdate);
            for (int i = 0; i < steps && active; i++) DOTween.Fire(onStepComplete);
            if (complete && !wasComplete && active)
            {
                playing = false;
                DOTween.Fire(onComplete);
                if (autoKill && parent == null) Kill(false);
            }
        }

        // Back to the start of the timeline, rendering the start values if already started up.
        internal void Rewind(bool includeDelay)
        {
            if (includeDelay) delayElapsed = 0f;
            if (startupDone) RenderStart();
            position = 0f;
            completedLoops = 0;
            complete = false;
        }

        internal abstract void RenderStart();

        internal void Kill(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst && LoopCount >= 0) Goto(FullDuration);
            if (!active) return;
            active = false;
            OnKilled();
        }

        internal virtual void OnKilled() { }
    }

    // A tween of up to four floats read with a getter and written with a setter (start read after the delay).
    public class Tweener : Tween
    {
        internal Func<V4> get;
        internal Action<V4> set;
        internal V4 end, start, to, change;
        internal Action startupHook;

        internal Tweener(Func<V4> get, Action<V4> set, V4 end, float duration, object target)
        {
            this.get = get; this.set = set; this.end = end; this.duration = duration; this.target = target;
        }

        internal override void Startup()
        {
            start = get();
            to = isRelative ? start + end : end;
            change = to - start;
            startupHook?.Invoke();
        }

        internal override void RenderStart() => set(start);

        internal override void Apply(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = duration - t;
            float e = Eased(t);
            set(e == 1f ? to : e == 0f ? start : start + change * e);
        }
    }

    public class Sequence : Tween
    {
        private class Item { public float at; public Tween tween; public TweenCallback callback; }

        private List<Item> items = new List<Item>();
        private float lastInsert, seqPos;
        private int seqLoop;
        private bool fresh = true;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastInsert, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        // A nested tween's delay becomes part of its place, infinite loops become one, and the sequence drives it.
        public Sequence Insert(float atPosition, Tween t)
        {
            if (!CanNest(t)) return this;
            atPosition += t.delay;
            t.delay = t.delayElapsed = 0f;
            if (t.loops < 0) t.loops = 1;
            t.parent = this;
            t.autoKill = false;
            t.started = t.complete = false;
            t.position = 0f;
            t.completedLoops = 0;
            float end = atPosition + t.duration * t.LoopCount;
            items.Add(new Item { at = atPosition, tween = t });
            lastInsert = atPosition;
            duration = Math.Max(duration, end);
            return this;
        }

        private bool CanNest(Tween t)
        {
            if (t != null && t.active && t != this && (t.parent == null || !t.parent.active)) return true;
            Debug.LogWarning("DOTween: a null, killed or already nested tween can't be added to a Sequence");
            return false;
        }

        internal override void Startup() { items = items.OrderBy(i => i.at).ToList(); }

        internal override void Apply(int loop, float t)
        {
            if (loop != seqLoop && loopType != LoopType.Yoyo) RenderStart();
            seqLoop = loop;
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            if (back) t = duration - t;
            float to = ease == Ease.Linear && curve == null ? t : Eased(t) * duration, from = seqPos;
            seqPos = to;
            if (to >= from)
            {
                foreach (Item i in items.ToArray())
                {
                    if (!active) return;
                    if (i.callback != null)
                    {
                        if ((i.at > from + Eps || fresh) && i.at <= to + Eps) DOTween.Fire(i.callback);
                    }
                    else if (i.at <= to + Eps && !i.tween.complete && i.tween.active && !i.tween.TargetGone) i.tween.Goto(to - i.at);
                }
            }
            else
            {
                for (int k = items.Count - 1; k >= 0; k--)
                {
                    Item i = items[k];
                    if (i.tween != null && i.tween.startupDone && i.at < from && i.tween.active && !i.tween.TargetGone) i.tween.Goto(to - i.at);
                }
            }
            fresh = false;
        }

        // Rewinds the nested tweens (last first) so the next loop starts from their start values.
        internal override void RenderStart()
        {
            for (int k = items.Count - 1; k >= 0; k--)
            {
                Tween t = items[k].tween;
                if (t != null && t.active) t.Rewind(true);
            }
            seqPos = 0f;
            seqLoop = 0;
            fresh = true;
        }

        // Nested tweens die with the sequence, SetAutoKill(false) or not.
        internal override void OnKilled()
        {
            foreach (Item i in items)
            {
                if (i.tween == null || i.tween.parent != this) continue;
                i.tween.Kill(false);
            }
        }
    }
}
