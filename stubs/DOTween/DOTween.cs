// Stands in for Demigiant's DOTween (DG.Tweening): tweens advance with the engine stand-in's frames (game time, or
// unscaled time after SetUpdate(true)), set their values, then call OnComplete and are killed. A tween whose target
// was destroyed, or whose getter or setter throws, is killed silently, and an exception in OnComplete is logged, as
// DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these two eases exist here, while DOTween defines many more; as in DOTween, a tween
    /// given no ease uses OutQuad (see Tweener.ease).
    /// </summary>
    public enum Ease { Linear, OutQuad }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool independentUpdate, playing = true, alive = true, started;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        protected Tween() { active.Add(this); }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal virtual bool TargetGone() => target is not null && target == null;
        internal abstract void Startup();
        internal abstract void ApplyAt(float time);

        // Sets the values for a place on the whole timeline, loops included.
        internal void Goto(float position)
        {
            if (!started) { started = true; Startup(); }
            if (duration <= 0f) { ApplyAt(0f); return; }
            int cycle = loops - 1;
            float local = duration;
            if (position < FullDuration) { cycle = (int)(position / duration); local = position - cycle * duration; }
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) local = duration - local;
            ApplyAt(local);
        }

        internal void Advance()
        {
            if (!playing) return;
            try
            {
                if (TargetGone()) { this.Kill(); return; }
                elapsed += independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsed < FullDuration) { Goto(elapsed); return; }
                Goto(FullDuration);
                this.Kill();
            }
            catch (Exception e) { Debug.LogException(e); this.Kill(); return; }
            try { onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.OnUpdate += () => { foreach (var t in active.ToArray()) if (t.alive) t.Advance(); };
            EngineLoop.OnReset += active.Clear;
        }
    }

    public class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
        }

        internal override void Startup() => startup();
        internal override void ApplyAt(float time)
        {
            float f = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            apply(ease == Ease.Linear ? f : -f * (f - 2f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();

        internal void Add(Tween t)
        {
            active.Remove(t);
            children.Add((duration, t));
            duration += t.FullDuration;
        }
        internal void AddInterval(float interval) => duration += interval;

        internal override bool TargetGone() => base.TargetGone() || children.Exists(c => c.tween.TargetGone());
        internal override void Startup() { }
        internal override void ApplyAt(float time)
        {
            foreach (var (at, t) in children)
                if (time >= at || t.started) t.Goto(Mathf.Clamp(time - at, 0f, t.FullDuration));
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return new Tweener(null, duration, () => start = getter(), f => setter((int)Math.Round(start + (endValue - start) * f)));
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(null, duration, () => start = getter().a, f => { Color c = getter(); c.a = start + (endValue - start) * f; setter(c); });
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.alpha, f => target.alpha = start + (endValue - start) * f);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = Vector3.zero, end = new Vector3(endValue, endValue, endValue);
            return new Tweener(target, duration, () => start = target.localScale, f => target.localScale = Vector3.LerpUnclamped(start, end, f));
        }

        // Moves in a line to endValue while hopping numJumps arcs of jumpPower height.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = Vector3.zero;
            var s = DOTween.Sequence();
            s.target = target;
            s.Add(new Tweener(target, duration, () => start = target.position, f =>
            {
                float hop = f * numJumps % 1f;
                target.position = Vector3.LerpUnclamped(start, endValue, f) + Vector3.up * (jumpPower * 4f * hop * (1f - hop));
            }) { ease = Ease.Linear });
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t.alive) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static bool IsPlaying(this Tween t) => t.alive && t.playing;
        /// <summary>
        /// DOTween's Kill takes an optional complete flag that first sends the tween to its end and
        /// fires its callbacks; this stub has no such flag and never calls OnComplete when it kills
        /// a tween.
        /// </summary>
        public static void Kill(this Tween t) { t.alive = false; Tween.active.Remove(t); }
        /// <summary>
        /// includeDelay is ignored, since tweens in this stub have no delay; in DOTween it decides
        /// whether the start delay plays again.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!t.alive) return;
            t.elapsed = 0f;
            if (t.started) t.Goto(0f);
            t.playing = true;
        }
    }
}
