// Stand-in for DOTween's shortcut extensions (DG.Tweening): Transform (move, scale, jump, shake, kill/complete by target) in
// ShortcutExtensions, SpriteRenderer in ShortcutExtensions43, uGUI (Graphic, CanvasGroup, Image) in ShortcutExtensions46.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            var t = DOTween.To(getter, setter, endValue, duration);
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        /// <summary>A Sequence that moves the local position to endValue while jumping numJumps times jumpPower high.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localPosition, x => target.localPosition = x, endValue, duration,
                new JumpPlug(jumpPower, Math.Max(1, numJumps)));
            jump.plugOptions.snapping = snapping;
            jump.target = target;
            jump.m_Ease = Ease.Linear;
            var s = DOTween.Sequence().Append(jump);
            s.target = target;
            s.m_Ease = DOTween.defaultEaseType;
            return s;
        }

        /// <summary>Shakes the local position around its start, vibrato times a second, the strength fading out if asked.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localPosition, x => target.localPosition = x, Vector3.zero, duration,
                new ShakePlug(strength, vibrato, randomness, fadeOut));
            t.plugOptions.snapping = snapping;
            t.target = target;
            t.m_Ease = Ease.Linear;
            return t;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
    }

    public static class ShortcutExtensions43
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration);
            t.plugOptions.alphaOnly = true;
            t.target = target;
            return t;
        }
    }

    public static class ShortcutExtensions46
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);
            t.target = target;
            return t;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration);
            t.plugOptions.alphaOnly = true;
            t.target = target;
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);
            t.target = target;
            return t;
        }
    }

    internal sealed class JumpPlug : Plug<Vector3, Vector3, VectorOptions>
    {
        readonly float m_Power;
        readonly int m_Jumps;

        internal JumpPlug(float power, int jumps)
        {
            m_Power = power;
            m_Jumps = jumps;
        }

        internal override void Setup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.startValue = t.getter();
            t.changeValue = t.endValue - t.startValue;
        }

        internal override float Distance(TweenerCore<Vector3, Vector3, VectorOptions> t) => t.changeValue.magnitude;

        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float eased, int increments)
        {
            var v = t.startValue + t.changeValue * eased;
            float phase = eased * m_Jumps, f = phase - Mathf.Floor(phase);
            if (eased < 1f)
            {
                float u = f < 0.5f ? 2f * f : 2f - 2f * f;
                v.y += m_Power * (1f - (1f - u) * (1f - u));
            }
            return t.plugOptions.snapping ? Plugs.Snap(v) : v;
        }
    }

    internal sealed class ShakePlug : Plug<Vector3, Vector3, VectorOptions>
    {
        readonly Vector3 m_Strength;
        readonly int m_Vibrato;
        readonly float m_Randomness;
        readonly bool m_FadeOut;
        Vector3[] m_Points;

        internal ShakePlug(Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            m_Strength = strength;
            m_Vibrato = vibrato;
            m_Randomness = randomness;
            m_FadeOut = fadeOut;
        }

        /// <summary>Offsets that swing to roughly opposite sides (180° ± randomness), shrinking to 0 when fading out, ending on the start.</summary>
        internal override void Setup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.startValue = t.endValue = t.getter();
            int n = Math.Max(2, (int)(m_Vibrato * t.m_Duration));
            m_Points = new Vector3[n];
            float angle = Random.Range(0f, 360f);
            for (int i = 0; i < n - 1; i++)
            {
                float decay = m_FadeOut ? 1f - (float)i / (n - 1) : 1f, rad = angle * Mathf.Deg2Rad;
                m_Points[i] = new Vector3(Mathf.Cos(rad) * m_Strength.x, Mathf.Sin(rad) * m_Strength.y, Random.Range(-1f, 1f) * m_Strength.z) * decay;
                angle += 180f + Random.Range(-m_Randomness, m_Randomness);
            }
        }

        internal override float Distance(TweenerCore<Vector3, Vector3, VectorOptions> t) => 0f;

        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float eased, int increments)
        {
            int n = m_Points.Length;
            float x = Mathf.Clamp01(eased) * n;
            int i = Math.Min((int)x, n - 1);
            var from = i == 0 ? Vector3.zero : m_Points[i - 1];
            var v = t.startValue + Vector3.LerpUnclamped(from, m_Points[i], x - i);
            return t.plugOptions.snapping ? Plugs.Snap(v) : v;
        }
    }
}
