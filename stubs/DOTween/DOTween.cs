// A small working replacement for DOTween (DG.Tweening): not DOTween, only the members that this game
// calls. A MonoBehaviour made on first use advances every tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutQuint
    }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal Action<float> apply;
        float delay, elapsed;
        /// <summary>
        /// Left unset this is Linear, the enum's first value, so a tween without SetEase runs
        /// evenly, whereas DOTween's default ease is OutQuad.
        /// </summary>
        Ease ease;
        TweenCallback onComplete;

        internal Tween()
        {
            DOTween.Updater().tweens.Add(this);
        }

        public Tween SetEase(Ease _ease)
        {
            ease = _ease;
            return this;
        }

        public Tween SetDelay(float _delay)
        {
            delay = _delay;
            return this;
        }

        public Tween OnComplete(TweenCallback _callback)
        {
            onComplete = _callback;
            return this;
        }

        /// <summary>
        /// Moves the tween on by a frame and calls back once its time has run; true when it is done.
        /// </summary>
        internal bool Advance(float _deltaTime)
        {
            elapsed += _deltaTime;
            if (elapsed < delay)
            {
                return false;
            }
            float progress = duration > 0 ? Math.Min((elapsed - delay) / duration, 1) : 1;
            if (ease == Ease.InOutQuint)
            {
                progress = progress < 0.5f ? 16 * (float)Math.Pow(progress, 5) : 1 - (float)Math.Pow(2 - 2 * progress, 5) / 2;
            }
            apply?.Invoke(progress);
            if (elapsed - delay < duration)
            {
                return false;
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public class Sequence : Tween
    {
        public Sequence AppendInterval(float _interval)
        {
            duration += _interval;
            return this;
        }
    }

    public static class DOTween
    {
        static TweenUpdater updater;

        public static Sequence Sequence() => new Sequence();

        internal static TweenUpdater Updater()
        {
            if (!updater)
            {
                updater = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            }
            return updater;
        }
    }

    class TweenUpdater : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOAnchorPosY(this RectTransform _target, float _endValue, float _duration)
        {
            float start = _target.anchoredPosition.y;
            return new Tween { target = _target, duration = _duration, apply = p => _target.anchoredPosition.y = start + (_endValue - start) * p };
        }

        public static Tween DOSizeDelta(this RectTransform _target, Vector2 _endValue, float _duration)
        {
            Vector2 start = _target.sizeDelta;
            return new Tween { target = _target, duration = _duration, apply = p => _target.sizeDelta = new Vector2(start.x + (_endValue.x - start.x) * p, start.y + (_endValue.y - start.y) * p) };
        }

        /// <summary>
        /// Stops the target's tweens where they are.
        /// </summary>
        public static void DOKill(this Component _target)
        {
            DOTween.Updater().tweens.RemoveAll(t => t.target == _target);
        }
    }
}
