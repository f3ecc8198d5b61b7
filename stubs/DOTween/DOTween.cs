// Stand-in for DOTween (DG.Tweening): tweens run on the frame loop with duration, delay, ease and loops
// (yoyo); punch and shake end where they began.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal UnityEngine.Object Target;
        internal Action<float> Apply;
        internal float Duration;
        internal float Delay;
        internal float Elapsed;
        internal Ease Ease = Ease.OutQuad;
        internal bool Eased = true;
        internal int Loops = 1;
        internal LoopType LoopType;

        internal bool Step(float dt)
        {
            if (Target == null) return false;
            if (Delay > 0)
            {
                Delay -= dt;
                return true;
            }
            Elapsed += dt;
            bool done = Loops >= 0 && Elapsed >= Duration * Loops;
            float total = done ? Duration * Loops : Elapsed;
            int loop = Duration <= 0 ? Math.Max(Loops - 1, 0) : (int)(total / Duration);
            float t = Duration <= 0 ? 1f : total / Duration - loop;
            if (done && loop > 0 && t == 0f)
            {
                loop--;
                t = 1f;
            }
            if (LoopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(Eased ? Evaluate(Ease, t) : t);
            return !done;
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                default: return t;
            }
        }
    }

    public sealed class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static Runner _runner;

        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in _tweens.ToArray())
                {
                    if (!tween.Step(Time.deltaTime)) _tweens.Remove(tween);
                }
            }
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply, bool eased = true)
        {
            if (_runner == null) _runner = new GameObject("[DOTween]").AddComponent<Runner>();
            var tween = new Tweener { Target = target, Duration = duration, Apply = apply, Eased = eased };
            _tweens.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            t.LoopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random _random = new System.Random();

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            // The start scale is read now, when the tween is made; DOTween reads start values when
            // the tween starts, after any SetDelay, so a change made during the delay is undone
            // here.
            Vector3 from = target.localScale;
            return DOTween.Add(target, duration, p => target.localScale = from + (endValue - from) * p);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = target.anchoredPosition.x;
            return DOTween.Add(target, duration, p => target.anchoredPosition = new Vector2(from + (endValue - from) * p, target.anchoredPosition.y));
        }

        /// <summary>
        /// elasticity is ignored here, while DOTween uses it to set how far the punch swings back
        /// past the start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = target.localScale;
            return DOTween.Add(target, duration, p => target.localScale = from + punch * Oscillation(p, vibrato), false);
        }

        /// <summary>
        /// vibrato and randomness are ignored here; DOTween uses them for the number of shakes and
        /// how much each direction varies.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            Vector3 from = target.localPosition;
            return DOTween.Add(target, duration, p => target.localPosition = from + RandomOffset(strength * (1 - p)), false);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            Quaternion from = target.localRotation;
            return DOTween.Add(target, duration, p => target.localRotation = from * Quaternion.Euler(RandomOffset(strength * (1 - p))), false);
        }

        private static float Oscillation(float p, int vibrato) => (float)Math.Sin(p * Math.PI * (vibrato + 1)) * (1 - p);

        private static Vector3 RandomOffset(float strength)
        {
            return new Vector3((float)(_random.NextDouble() * 2 - 1), (float)(_random.NextDouble() * 2 - 1), 0) * strength;
        }
    }
}
