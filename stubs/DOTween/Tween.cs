// Stand-in for the DOTween tweening library (DG.Tweening): Tween, Tweener, Sequence, DOTween, DOVirtual,
// TweenSettingsExtensions, TweenExtensions and the getter/setter delegates of DG.Tweening.Core.
// Tweens really move their value from the start value (read when the tween starts, after its delay) to the
// end value over their duration, driven once a frame by Time.deltaTime from a hidden MonoBehaviour.
// Every Ease is evaluated as linear. A tween whose target object is destroyed, or whose update throws,
// is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack, Flash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;           // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, started, complete;
        internal Sequence parent;
        internal float time;              // time since the tween began, delay included
        float lastPos;                    // time after the delay reached by the previous update
        internal Action startupHook;
        internal TweenCallback onComplete, onKill;

        internal float FullDuration => delay + duration * Math.Max(1, loops);
        internal virtual void Startup() { }
        internal abstract void Apply(float t, int loopIndex);   // t in [0,1] within the loop
        internal virtual void OnLoopDone() { }

        internal void GotoTime(float t)
        {
            if (!active) return;
            if (complete && t >= time) return;
            complete = complete && t >= time;
            bool backward = t < time;
            time = t;
            if (t < delay) { if (backward && started) { lastPos = 0; Apply(0, 0); } return; }
            if (!started) { started = true; Startup(); startupHook?.Invoke(); }
            float pos = t - delay;
            if (backward) lastPos = pos;
            if (duration <= 0f) { if (loops < 0) Apply(1, 0); else Finish(); return; }
            int prevLoop = (int)(lastPos / duration), curLoop = (int)(pos / duration);
            if (loops >= 0 && curLoop >= loops)
            {
                for (int i = prevLoop; i < loops - 1; i++) OnLoopDone();
                Finish();
                return;
            }
            for (int i = prevLoop; i < curLoop; i++) OnLoopDone();
            lastPos = pos;
            float f = (pos - curLoop * duration) / duration;
            if (loopType == LoopType.Yoyo && (curLoop & 1) == 1) f = 1f - f;
            Apply(f, curLoop);
        }

        void Finish()
        {
            int last = Math.Max(1, loops) - 1;
            lastPos = duration * (last + 1);
            time = FullDuration;
            Apply(loopType == LoopType.Yoyo && (last & 1) == 1 ? 0f : 1f, last);
            complete = true;
            onComplete?.Invoke();
            if (parent == null) TweenRunner.Kill(this, false);
        }

        // Sends the tween to its end (endless loops stop at the end of the current loop).
        internal void DoComplete(bool withCallbacks)
        {
            if (!active || complete) return;
            if (!withCallbacks) onComplete = null;
            if (!started) { started = true; Startup(); startupHook?.Invoke(); }
            if (loops < 0) loops = 1;
            if (this is Sequence s) s.CompleteChildren(withCallbacks);
            Finish();
        }
    }

    public abstract class Tweener : Tween { }

    internal class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add, sub;
        T startValue, endValue;
        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add = null, Func<T, T, T> sub = null)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add; this.sub = sub;
        }
        internal override void Startup() => startValue = getter();
        internal override void Apply(float t, int loopIndex) => setter(lerp(startValue, endValue, t));
        // Incremental loops carry on from where the last one ended.
        internal override void OnLoopDone()
        {
            if (loopType != LoopType.Incremental || add == null) return;
            T d = sub(endValue, startValue); startValue = endValue; endValue = add(endValue, d);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        int lastLoop;

        internal Sequence() { }
        internal void Add(float at, Tween t)
        {
            TweenRunner.Detach(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.FullDuration);
        }
        // Nested tweens run on the sequence's clock; each starts (reads its start value) when reached.
        internal override void Apply(float t, int loopIndex)
        {
            if (loopIndex != lastLoop)
            {
                lastLoop = loopIndex;
                if (loopType != LoopType.Yoyo) for (int i = items.Count - 1; i >= 0; i--) items[i].tween.GotoTime(0);
            }
            float st = t * duration;
            foreach (var (start, tween) in items)
            {
                if (!active) return;
                if (st >= start || tween.time > 0) tween.GotoTime(Math.Max(0f, st - start));
            }
        }
        internal void CompleteChildren(bool withCallbacks) { foreach (var (_, tween) in items) tween.DoComplete(withCallbacks); }
    }

    // Hidden frame hook that advances every live tween once a frame.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Register(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                instance = go.AddComponent<TweenRunner>();
                DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }
        internal static void Detach(Tween t) => tweens.Remove(t);

        internal static void Kill(Tween t, bool complete)
        {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete(true);
            if (!t.active) return;
            t.active = false; t.playing = false;
            tweens.Remove(t);
            t.onKill?.Invoke();
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && o == null) { Kill(t, false); continue; }
                try { t.GotoTime(t.time + dt); }
                catch (Exception e) { Debug.LogWarning("Tween stopped after an error in its update or callbacks: " + e); Kill(t, false); }
            }
        }
        void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            foreach (var t in tweens) { t.active = false; t.playing = false; }
            tweens.Clear();
        }
    }

    public static class DOTween
    {
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        internal static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> sub, object target)
        {
            var t = new ValueTweener<T>(getter, setter, endValue, duration, lerp, add, sub) { target = target };
            TweenRunner.Register(t);
            return t;
        }
        internal static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target)
            => To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b, target);
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => To(getter, setter, endValue, duration, null);

        public static Sequence Sequence() { var s = new Sequence(); TweenRunner.Register(s); return s; }

        static bool Matches(Tween t, object targetOrId) => t.target != null && (ReferenceEquals(t.target, targetOrId) || t.target.Equals(targetOrId));
        static List<Tween> Find(object targetOrId) => TweenRunner.tweens.FindAll(t => t.active && Matches(t, targetOrId));

        public static int Kill(object targetOrId, bool complete = false) { var l = Find(targetOrId); foreach (var t in l) TweenRunner.Kill(t, complete); return l.Count; }
        internal static int Complete(object targetOrId, bool withCallbacks) { var l = Find(targetOrId); foreach (var t in l) t.DoComplete(withCallbacks); return l.Count; }
        internal static int Pause(object targetOrId) { var l = Find(targetOrId); foreach (var t in l) t.playing = false; return l.Count; }
        internal static int Play(object targetOrId) { var l = Find(targetOrId); foreach (var t in l) t.playing = true; return l.Count; }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => Find(targetOrId).Exists(t => !t.complete && (!alsoCheckIfIsPlaying || t.playing));
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onVirtualUpdate(x); }, to, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => TweenRunner.Kill(t, complete);
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.complete;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            float p = Math.Max(0f, t.time - t.delay);
            if (t.duration <= 0) return t.complete ? 1f : 0f;
            if (!includeLoops) return t.complete ? 1f : (p % t.duration) / t.duration;
            return t.loops < 0 ? 0f : Math.Min(1f, p / (t.duration * Math.Max(1, t.loops)));
        }
    }
}
