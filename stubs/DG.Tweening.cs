// Stand-in for DOTween (DG.Tweening): tweens of a transform's position, local rotation and scale
// that move over engine time in the frame loop and then call OnComplete. A tween whose target is
// destroyed stops without calling back.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        Linear
    }

    public class Tweener
    {
        readonly Transform target;
        readonly float duration;
        readonly Action<float> apply;
        TweenCallback complete;
        Ease ease = Ease.OutQuad;
        float elapsed;

        internal Tweener(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            PlayerLoop.tickers.Add(Tick);
        }

        public Tweener OnComplete(TweenCallback action)
        {
            complete = action;
            return this;
        }

        public Tweener SetEase(Ease e)
        {
            ease = e;
            return this;
        }

        bool Tick(float dt)
        {
            if (target == null) return false;
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(ease == Ease.Linear ? t : t * (2 - t));
            if (t < 1) return true;
            complete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return new Tweener(target, duration, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = target.localRotation, to = Quaternion.Euler(endValue);
            return new Tweener(target, duration, t => target.localRotation = Quaternion.Lerp(from, to, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale, to = Vector3.one * endValue;
            return new Tweener(target, duration, t => target.localScale = Vector3.Lerp(from, to, t));
        }
    }
}
