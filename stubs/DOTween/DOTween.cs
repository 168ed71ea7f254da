// Stand-in for DOTween (DG.Tweening): tweens that start at once and really interpolate on frame time, stepped by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        OutBack
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public class Tween
    {
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool paused, started, complete, killed;
        internal TweenCallback onComplete, onUpdate;
        internal Action startup;
        internal Action<float> apply;
        internal UnityEngine.Object target;

        /// <summary>
        /// The complete argument is ignored in this stub: the tween is only flagged as killed and
        /// stays at its current value, whereas DOTween's Kill(true) first jumps the tween to its
        /// end and fires its complete callback.
        /// </summary>
        public void Kill(bool complete = false)
        {
            killed = true;
        }

        public void Play()
        {
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public bool IsPlaying() => !paused && !complete && !killed;

        // 推进到本补间自己的时间 time（含延迟），完成时返回 true
        internal bool Advance(float time)
        {
            if (killed || complete || !ReferenceEquals(target, null) && target == null)
            {
                killed |= !complete;
                return true;
            }
            elapsed = time;
            if (elapsed < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                startup?.Invoke();
            }
            Goto(Math.Min(elapsed - delay, duration));
            onUpdate?.Invoke();
            if (elapsed - delay >= duration)
            {
                complete = true;
                onComplete?.Invoke();
            }
            return complete;
        }

        internal virtual void Goto(float t)
        {
            float p = duration <= 0f ? 1f : t / duration;
            switch (ease)
            {
                case Ease.Linear:
                    break;
                case Ease.OutBack:
                    p = 1f + 2.70158f * (float)Math.Pow(p - 1f, 3) + 1.70158f * (float)Math.Pow(p - 1f, 2);
                    break;
                default:
                    p = 1f - (1f - p) * (1f - p);
                    break;
            }
            apply(p);
        }
    }

    public class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            tweens.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            callbacks.Add((atPosition, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Goto(float t)
        {
            foreach (var (at, tween) in tweens.ToArray())
            {
                if (t >= at)
                {
                    tween.Advance(t - at);
                }
            }
            foreach (var item in callbacks.ToArray())
            {
                if (t >= item.at && callbacks.Remove(item))
                {
                    item.callback();
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static GameObject runner;

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static Tweener To<T>(Func<T> getter, Action<T> setter, Func<T, float, T> lerp, T endValue, float duration, UnityEngine.Object target = null)
        {
            T start = default(T);
            return Add(new Tweener
            {
                duration = duration,
                target = target,
                startup = () => start = getter(),
                apply = p => setter(lerp(start, p))
            });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return To(() => getter(), x => setter(x), (s, p) => (int)Math.Round(s + (endValue - s) * p), endValue, duration);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(() => getter(), x => setter(x), (s, p) => s + (endValue - s) * p, endValue, duration);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence { ease = Ease.Linear });
        }

        internal static void Step(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                try
                {
                    if (!t.paused && t.Advance(t.elapsed + dt))
                    {
                        tweens.Remove(t);
                    }
                }
                catch (Exception e)
                {
                    tweens.Remove(t);
                    Debug.LogException(e);
                }
            }
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// isIndependentUpdate is ignored in this stub, so every tween still advances on scaled
        /// Time.deltaTime; in DOTween, passing true makes the tween advance on unscaled time,
        /// unaffected by Time.timeScale.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, x => target.localScale = x, (s, p) => Vector3.LerpUnclamped(s, endValue, p), endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, x => target.position = x, (s, p) => Vector3.LerpUnclamped(s, endValue, p), endValue, duration, target);
        }

        /// <summary>
        /// The mode is ignored in this stub and euler angles are lerped component by component, so
        /// turning from 350 to 10 degrees sweeps back through 180. In DOTween, Fast takes the
        /// shortest way and FastBeyond360 allows turns past 360.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(() => target.localEulerAngles, x => target.localEulerAngles = x, (s, p) => Vector3.LerpUnclamped(s, endValue, p), endValue, duration, target);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, (s, p) => Color.LerpUnclamped(s, endValue, p), endValue, duration, target);
        }
    }
}
