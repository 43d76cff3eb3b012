// Replaces DOTween's shortcut extensions as the game calls them: the DO* tweens of transforms and UI values, and
// the control shortcuts that complete, kill, rewind or restart every tween whose target is the component.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float F(float a, float b, float p) { return a + (b - a) * p; }
        static Vector2 V2(Vector2 a, Vector2 b, float p) { return new Vector2(F(a.x, b.x, p), F(a.y, b.y, p)); }
        static Vector3 V3(Vector3 a, Vector3 b, float p) { return new Vector3(F(a.x, b.x, p), F(a.y, b.y, p), F(a.z, b.z, p)); }
        static Color C(Color a, Color b, float p) { return new Color(F(a.r, b.r, p), F(a.g, b.g, p), F(a.b, b.b, p), F(a.a, b.a, p)); }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener<Vector3>(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, V3);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, F);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, F);
        }

        // The scale swings out by the punch and back to where it was, vibrato times a second, each swing back
        // reaching elasticity of the one before, the swings dying away by the end.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            float[] keys = new float[n + 1];
            for (int i = 1; i < n; i++) keys[i] = i == 1 ? 1f : (i % 2 == 0 ? -elasticity : 1f) * (1f - (i - 1f) / n);
            Func<Vector3, Vector3, float, Vector3> curve = (s, d, p) =>
            {
                int k = Math.Min((int)(p * n), n - 1);
                return s + d * F(keys[k], keys[k + 1], p * n - k);
            };
            return new Tweener<Vector3>(target, () => target.localScale, v => target.localScale = v, punch, duration, curve) { punch = true };
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.alpha, a => target.alpha = a, endValue, duration, F);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, C);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, V2);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Action<Vector2> set = v => target.sizeDelta = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            return new Tweener<Vector2>(target, () => target.sizeDelta, set, endValue, duration, V2);
        }

        public static int DOComplete(this Component target) { return TweenManager.ForTarget(target, t => t.Complete()); }

        public static int DOKill(this Component target) { return TweenManager.ForTarget(target, t => { TweenManager.Kill(t); return true; }); }

        public static int DORewind(this Component target, bool includeDelay = true)
        {
            return TweenManager.ForTarget(target, t => { t.Rewind(includeDelay); return true; });
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return TweenManager.ForTarget(target, t => { t.Restart(includeDelay); return true; });
        }
    }
}
