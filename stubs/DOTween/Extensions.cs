// Stand-in for DOTween (Demigiant), written for this project from its callers: the shortcut and settings extensions.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, target.localPosition, endValue, duration, DOTween.Lerp);
        }

        /// <summary>
        /// Unlike the library's DOLocalMoveX, this takes no snapping argument, so the position is
        /// never rounded to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            Vector3 end = target.localPosition;
            end.x = endValue;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v.x;
                target.localPosition = p;
            }, target.localPosition, end, duration, DOTween.Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, target.localScale, new Vector3(endValue, endValue, endValue), duration, DOTween.Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            Vector3 end = target.localScale;
            end.y = endValue;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v =>
            {
                Vector3 s = target.localScale;
                s.y = v.y;
                target.localScale = s;
            }, target.localScale, end, duration, DOTween.Lerp);
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// No snapping argument here either, unlike the library's DOAnchorPosX.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            Vector2 end = target.anchoredPosition;
            end.x = endValue;
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = v.x;
                target.anchoredPosition = p;
            }, target.anchoredPosition, end, duration, DOTween.Lerp);
        }
    }

    public static class TweenSettingsExtensions
    {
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

        public static T From<T>(this T t) where T : Tweener
        {
            t.SwapFrom();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t)
        {
            return t.active;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
            }
            else
            {
                t.active = false;
            }
        }
    }
}
