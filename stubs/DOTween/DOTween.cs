// Replacement for DOTween (DG.Tweening), which can't be had here: a small working tween engine with
// only the members that the game calls, written from those calls. Tweens run frame by frame on the
// Unity stand-in's loop, from where the target is when they start; with no ease set they are linear.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutQuint }

    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        public TweenCallback onComplete;
        internal Ease ease;
        internal bool nested, killed;

        static Tween()
        {
            Host.Tick += () =>
            {
                foreach (var t in running.ToArray())
                    if (t.nested || t.Step(Time.deltaTime))
                        running.Remove(t);
            };
        }

        protected Tween() { running.Add(this); }

        // Moves on by dt; true once the tween is over, completed or killed.
        internal abstract bool Step(float dt);
    }

    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 end;
        readonly float duration;
        Vector3 from;
        float elapsed = -1;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
        }

        internal override bool Step(float dt)
        {
            // A tween whose target was destroyed stops without its callback.
            if (target == null)
                return killed = true;
            if (elapsed < 0)
            {
                from = get();
                elapsed = 0;
            }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            if (ease == Ease.InOutQuint)
                t = t < 0.5f ? 16 * t * t * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 5) / 2;
            set(Vector3.Lerp(from, end, t));
            if (elapsed < duration)
                return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<object> steps = new List<object>();
        int index;

        public Sequence Append(Tween t)
        {
            t.nested = true;
            steps.Add(t);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            steps.Add(callback);
            return this;
        }

        // Runs its steps in order; a tween takes the frame's time, a callback none.
        internal override bool Step(float dt)
        {
            for (; index < steps.Count; index++)
            {
                if (steps[index] is Tween t)
                {
                    if (!t.Step(dt))
                        return false;
                    if (t.killed)
                        return killed = true;
                    dt = 0;
                }
                else
                    ((TweenCallback)steps[index])();
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
            => new Tweener(g, () => new Vector3(g.alpha, 0), v => g.alpha = v.x, new Vector3(endValue, 0), duration);

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // Time scale is not modelled, so independent update changes nothing.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
