// Replaces DOTween's tweens (DG.Tweening Tween/Tweener, settings, TweenCallback, Ease, LoopType): each tween moves
// its target's value from the start to the end value over its duration, advanced every frame by a hidden runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, OutExpo }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool started, playing = true, killed;

        // Reads the start value from the target the first time the tween runs, as DOTween does after the delay.
        internal abstract void Startup();
        internal abstract void Apply(float p);

        float Eased(float p)
        {
            if (ease == Ease.OutExpo) return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
            return -p * (p - 2f);
        }

        void Goto(float p)
        {
            if (!started) { Startup(); started = true; }
            Apply(Eased(p));
        }

        float EndPoint { get { return loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f; } }

        internal void Advance(float dt)
        {
            if (!playing) return;
            position += dt;
            if (position < delay) return;
            float t = position - delay;
            if (duration <= 0f || (loops >= 0 && t >= duration * loops)) { Finish(); return; }
            int loop = (int)(t / duration);
            float p = t / duration - loop;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - p : p);
        }

        // Jumps to the end value and runs OnComplete; a tween that loops forever has no end and is left alone.
        internal bool Complete()
        {
            if (loops < 0) return false;
            Finish();
            return true;
        }

        void Finish()
        {
            Goto(EndPoint);
            TweenManager.Kill(this);
            if (onComplete != null) onComplete();
        }

        internal void Rewind(bool includeDelay)
        {
            if (started) Goto(0f);
            position = includeDelay ? 0f : delay;
            playing = false;
        }

        internal void Restart(bool includeDelay)
        {
            Rewind(includeDelay);
            playing = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    sealed class Tweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool reversed;

        internal Tweener(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp;
            TweenManager.Add(this);
        }

        // A punch's end value is its offset: From() plays it backwards instead of swapping the ends.
        internal bool punch;

        internal override void Startup() { start = get(); }

        internal override void Apply(float p) { set(lerp(start, end, reversed ? 1f - p : p)); }

        // From(): the target jumps at once to the given end value and tweens back to the value it had.
        internal override void SetFrom()
        {
            if (!started) { Startup(); started = true; }
            if (punch) reversed = true;
            else { T from = end; end = start; start = from; }
            Apply(0f);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T From<T>(this T t) where T : Tweener { t.SetFrom(); return t; }
    }
}

namespace DG.Tweening.Core
{
    // The live tweens, and the hidden object whose Update advances them on scaled time, as DOTween's own does.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Kill(Tween t) { t.killed = true; tweens.Remove(t); }

        internal static int ForTarget(object target, Func<Tween, bool> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target) && action(t)) n++;
            return n;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                // A tween whose target was destroyed is dropped, as DOTween's safe mode does.
                UnityEngine.Object o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && o == null) { Kill(t); continue; }
                try { t.Advance(dt); }
                catch (Exception e) { Kill(t); Debug.LogException(e); }
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime); }
    }

    public enum DOTweenAnimationType { None, ShakeScale }
}
