// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions / ShortcutExtensions46):
// DO* tweens on Transform, RectTransform, CanvasGroup, Graphic, AudioMixer and ScrollRect, each targeting the
// object it is called on, plus DOKill / DOComplete / DOPlay / DOPause of the tweens on that target.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        internal static Tweener ToVector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, object target)
            => DOTween.To(getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => ToVector3(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition.y, y => { var p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration, target);
        // Fast turns the shortest way to the end angles; FastBeyond360 turns by the full difference.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = Vector3.zero, end = endValue;
            var t = DOTween.To(() => 0f, f => target.eulerAngles = start + (end - start) * f, 1f, duration, target);
            t.startupHook = () =>
            {
                start = target.eulerAngles;
                end = mode == RotateMode.Fast
                    ? new Vector3(start.x + Mathf.DeltaAngle(start.x, endValue.x), start.y + Mathf.DeltaAngle(start.y, endValue.y), start.z + Mathf.DeltaAngle(start.z, endValue.z))
                    : endValue;
            };
            return t;
        }

        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
            => DOTween.To(() => { target.GetFloat(floatName, out float v); return v; }, v => target.SetFloat(floatName, v), endValue, duration, target);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this AudioMixer target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
        public static int DOPlay(this Component target) => DOTween.Play(target);
        public static int DOPause(this Component target) => DOTween.Pause(target);
    }

    public static class ShortcutExtensions46
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration, target);
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, target);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.To(() => target.color, x => target.color = x, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), null, null, target);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = new Vector2(Snap(x.x, snapping), Snap(x.y, snapping)), endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b, target);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = Snap(x, snapping); target.anchoredPosition = p; }, endValue, duration, target);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = Snap(y, snapping); target.anchoredPosition = p; }, endValue, duration, target);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = Snap(v, snapping), endValue, duration, target);
    }
}
