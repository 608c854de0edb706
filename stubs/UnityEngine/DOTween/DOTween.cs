// Stand-in for DOTween (DG.Tweening): linear float tweens, sequences that play appended tweens and intervals one
// after another, OnComplete, SetAutoKill, Duration, Elapsed and Transform.DOBlendableLocalMoveBy,
// advanced by EngineLoop.Step.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<T>(T pNewValue);

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal bool autoKill = true;
        internal bool complete;
        internal bool killed;
        internal float duration;
        internal float elapsed;

        // Advances by dt; returns the time left over once complete, or -1 while still running.
        internal abstract float Run(float dt);

        protected float Finish(float left)
        {
            complete = true;
            onComplete?.Invoke();
            return left;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly DOSetter<float> setter;
        private readonly float from;
        private readonly float to;

        internal Tweener(DOSetter<float> setter, float from, float to, float duration)
        {
            this.setter = setter;
            this.from = from;
            this.to = to;
            this.duration = duration;
        }

        internal override float Run(float dt)
        {
            if (complete)
            {
                return dt;
            }
            elapsed += dt;
            if (elapsed < duration)
            {
                setter(from + (to - from) * (elapsed / duration));
                return -1;
            }
            setter(to);
            return Finish(elapsed - duration);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private int index;
        private bool started;

        // The tween now plays inside this sequence. A sequence that has started (as every killed one has)
        // takes no more; the tween then plays on its own.
        public Sequence Append(Tween t)
        {
            if (started)
            {
                return this;
            }
            DOTween.active.Remove(t);
            items.Add(t);
            duration += t.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            return Append(new Tweener(value => { }, 0, 0, interval));
        }

        internal override float Run(float dt)
        {
            started = true;
            if (complete)
            {
                return dt;
            }
            elapsed += dt;
            for (; index < items.Count; index++)
            {
                dt = items[index].Run(dt);
                if (dt < 0)
                {
                    return -1;
                }
            }
            return Finish(dt);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            Tweener t = new Tweener(setter, startValue, endValue, duration);
            active.Add(t);
            return t;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            active.Add(s);
            return s;
        }

        // A tween whose callback throws is logged and killed.
        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (!active.Contains(t))
                {
                    continue;
                }
                try
                {
                    if (t.Run(dt) >= 0 && t.autoKill)
                    {
                        Kill(t);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Kill(t);
                }
            }
        }

        internal static void Kill(Tween t)
        {
            t.killed = true;
            active.Remove(t);
        }
    }

    public static class TweenExtensions
    {
        // Both are 0 once the tween has been killed.
        public static float Duration(this Tween t)
        {
            return t.killed ? 0 : t.duration;
        }

        public static float Elapsed(this Tween t)
        {
            return t.killed ? 0 : Math.Min(t.elapsed, t.duration);
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        // Adds its share of byValue to localPosition each frame, so it blends with other moves.
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            float applied = 0;
            return DOTween.To(v =>
            {
                target.localPosition += byValue * (v - applied);
                applied = v;
            }, 0, 1, duration);
        }
    }
}
