// Stand-in for DOTween (DG.Tweening): the shortcut tweens the game calls, run on the engine clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode
    {
        LocalAxisAdd
    }

    public class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        private readonly object target;
        private readonly float startTime, duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private Action onComplete;

        static Tween()
        {
            Engine.Ticked += Update;
            Engine.Resetting += () => running.Clear();
        }

        // begin reads the start values when the tween first runs and returns the setter for progress 0..1.
        internal Tween(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            startTime = Time.time;
            running.Add(this);
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        private void Finish()
        {
            running.Remove(this);
            if (apply == null)
                apply = begin();
            apply(1f);
            if (onComplete != null)
                onComplete();
        }

        private static bool Gone(Tween t)
        {
            return t.target is UnityEngine.Object o && o == null;
        }

        private static void Update()
        {
            running.RemoveAll(Gone);
            foreach (Tween t in running.ToArray())
            {
                if (!running.Contains(t))
                    continue;
                // Progress follows time linearly, so motion starts and ends at an even speed;
                // DOTween applies its default ease, OutQuad, to every tween unless told otherwise.
                float p = t.duration <= 0f ? 1f : (Time.time - t.startTime) / t.duration;
                if (p >= 1f)
                    t.Finish();
                else
                {
                    if (t.apply == null)
                        t.apply = t.begin();
                    t.apply(p);
                }
            }
        }

        internal static void Kill(object target, bool complete)
        {
            foreach (Tween t in running.FindAll(t => t.target == target))
            {
                if (complete)
                    t.Finish();
                else
                    running.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Returns nothing here; DOTween's DOKill returns the number of tweens it killed.
        /// </summary>
        public static void DOKill(this Component target)
        {
            Tween.Kill(target, false);
        }

        public static void DOComplete(this Component target)
        {
            Tween.Kill(target, true);
        }

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        private static Tween Fade(Component target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                float a = get().a;
                return p => { Color c = get(); c.a = Mathf.Lerp(a, endValue, p); set(c); };
            });
        }

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Color.Lerp(from, endValue, p);
            });
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return p => target.anchoredPosition = Vector2.Lerp(from, endValue, p);
            });
        }

        // LocalAxisAdd, the only mode the game uses: the end value is added to the start angles.
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                return p => target.localEulerAngles = Vector3.Lerp(from, from + endValue, p);
            });
        }

        // Hops numJumps times, jumpPower high, on the way to endValue.
        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return p => target.localPosition = Vector3.Lerp(from, endValue, p) + Vector3.up * jumpPower * Mathf.Abs(Mathf.Sin(p * numJumps * Mathf.PI));
            });
        }

        // A shake swings around the start value, dying out, and ends where it began.
        public static Tween DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return p => target.localPosition = from + Shake(p, strength, vibrato);
            });
        }

        public static Tween DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = from + Shake(p, strength, vibrato);
            });
        }

        private static Vector3 Shake(float p, float strength, int vibrato)
        {
            // The offset follows a fixed circle in the X-Y plane and always fades, ignoring
            // randomness, snapping and fadeOut; DOTween shakes in random directions within the
            // randomness angle and keeps full strength when fadeOut is false.
            float angle = p * vibrato * 2f * Mathf.PI;
            float size = strength * (1f - p);
            return new Vector3(Mathf.Sin(angle) * size, Mathf.Cos(angle) * size, 0f);
        }
    }
}
