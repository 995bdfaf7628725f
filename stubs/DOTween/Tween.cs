// Stand-in for DOTween's Tween, Tweener and TweenExtensions: tweens advance on scaled time with OutQuad, complete and are killed.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Every tween here starts on its first tick with no delay, no loops and a fixed OutQuad ease.
    /// DOTween also defaults to OutQuad, but there a tween can be given another ease, a delay or
    /// loops.
    /// </summary>
    public abstract class Tween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal bool active = true;
        readonly Object target;
        readonly float duration;
        float elapsed;
        bool started;

        internal Tween(Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            tweens.Add(this);
        }

        /// <summary>Takes the start value, when the tween first runs.</summary>
        internal abstract void Startup();

        internal abstract void Apply(float eased);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.AfterCoroutines += Tick;
            Engine.OnReset += KillAll;
        }

        static void KillAll()
        {
            foreach (var t in tweens.ToArray())
                t.Kill();
        }

        static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.target == null)
                {
                    t.Kill();
                    continue;
                }
                if (!t.started)
                {
                    t.started = true;
                    t.Startup();
                }
                t.elapsed += Time.deltaTime;
                float f = t.duration > 0 ? Math.Min(1f, t.elapsed / t.duration) : 1f;
                // At f = 0.5 the eased share is 1 - 0.5 * 0.5 = 0.75, so the value has covered
                // three quarters of the way.
                t.Apply(1f - (1f - f) * (1f - f));
                if (f >= 1f)
                    t.Kill();
            }
        }

        void Kill()
        {
            active = false;
            tweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(Object target, float duration) : base(target, duration) { }
    }

    /// <summary>A tween of a Vector3 the target reads and writes.</summary>
    internal sealed class Vector3Tweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        Vector3 startValue;

        internal Vector3Tweener(Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
        }

        internal override void Startup() => startValue = getter();

        internal override void Apply(float eased) => setter(startValue + (endValue - startValue) * eased);
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;

        /// <summary>Tweens are never paused here, so a tween plays while it is active.</summary>
        public static bool IsPlaying(this Tween t) => t != null && t.active;
    }
}
