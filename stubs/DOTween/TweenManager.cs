// Stand-in for DOTween's engine (DG.Tweening.Core): the live tweens advanced by the frame loop (Normal in Update, Late in LateUpdate,
// Fixed in FixedUpdate), safe mode (tweens of destroyed targets or links are killed), link behaviours, and the easing equations.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening.Core
{
    [StandIn.System]
    internal static class TweenManager
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            Runtime.s_FixedSystems.Add(() => Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedUnscaledDeltaTime));
            Runtime.s_UpdateSystems.Add(() => Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime));
            Runtime.s_LateSystems.Add(() => Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime));
            Runtime.s_ResetHandlers.Add(Reset);
        }

        static void Reset()
        {
            s_Tweens.Clear();
            DOTween.ResetDefaults();
        }

        internal static void Add(Tween t) => s_Tweens.Add(t);

        /// <summary>The top-level tweens still alive (nested tweens are driven by their Sequence).</summary>
        internal static IEnumerable<Tween> Live => s_Tweens.Where(t => t.m_Active && t.m_Parent == null).ToList();

        internal static bool TargetGone(Tween t)
            => (t.target is UnityEngine.Object o && UnityEngine.Object.IsNull(o)) || (t.m_HasLink && UnityEngine.Object.IsNull(t.m_Link));

        internal static void Update(UpdateType type, float dt, float unscaledDt)
        {
            if (s_Tweens.Count == 0) return;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active || t.m_Parent != null || t.m_UpdateType != type) continue;
                if (TargetGone(t))
                {
                    t.KillInternal();
                    continue;
                }
                if (t.m_HasLink) CheckLink(t);
                if (!t.m_Active || !t.m_Playing) continue;
                t.Step((t.m_Independent ? unscaledDt : dt) * DOTween.timeScale * t.timeScale);
            }
            s_Tweens.RemoveAll(t => !t.m_Active || t.m_Parent != null);
        }

        static void CheckLink(Tween t)
        {
            bool active = t.m_Link.activeInHierarchy;
            if (active == t.m_LinkWasActive) return;
            t.m_LinkWasActive = active;
            switch (t.m_LinkBehaviour)
            {
                case LinkBehaviour.PauseOnDisable: if (!active) t.PauseNow(); break;
                case LinkBehaviour.PauseOnDisablePlayOnEnable: if (active) t.PlayNow(); else t.PauseNow(); break;
                case LinkBehaviour.PauseOnDisableRestartOnEnable: if (active) t.RewindNow(true, true); else t.PauseNow(); break;
                case LinkBehaviour.PlayOnEnable: if (active) t.PlayNow(); break;
                case LinkBehaviour.RestartOnEnable: if (active) t.RewindNow(true, true); break;
                case LinkBehaviour.KillOnDisable: if (!active) t.KillInternal(); break;
                case LinkBehaviour.CompleteOnDisable: if (!active) t.CompleteNow(true); break;
                case LinkBehaviour.CompleteAndKillOnDisable: if (!active) { t.CompleteNow(true); t.KillInternal(); } break;
                case LinkBehaviour.RewindOnDisable: if (!active) t.RewindNow(true, false); break;
                case LinkBehaviour.RewindAndKillOnDisable: if (!active) { t.RewindNow(true, false); t.KillInternal(); } break;
            }
        }
    }

    /// <summary>The easing equations: an eased fraction of a fraction of the duration (0 → 0, 1 → 1).</summary>
    internal static class Easing
    {
        const float HalfPi = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Ease ease, float t, float duration, float overshootOrAmplitude, float period)
        {
            if (ease == Ease.INTERNAL_Zero) return 1f;
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == Ease.Unset) ease = DOTween.defaultEaseType;
            float s = overshootOrAmplitude;
            switch (ease)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * HalfPi);
                case Ease.OutSine: return Mathf.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                case Ease.InOutBack:
                {
                    float s2 = s * 1.525f, u = 2f * t;
                    if (u < 1f) return 0.5f * u * u * ((s2 + 1f) * u - s2);
                    u -= 2f;
                    return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
                }
                case Ease.InElastic: case Ease.OutElastic: case Ease.InOutElastic: return Elastic(ease, t, duration, s, period);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                // Linear, and any ease not listed above, comes out linear in this stub, unlike
                // DOTween, which has its own equations for the rest (the Flash eases, for
                // example).
                default: return t;
            }
        }

        static float In(float t, int p) => Mathf.Pow(t, p);

        static float Out(float t, int p) => 1f - Mathf.Pow(1f - t, p);

        static float InOut(float t, int p) => t < 0.5f ? Mathf.Pow(2f, p - 1) * Mathf.Pow(t, p) : 1f - 0.5f * Mathf.Pow(2f - 2f * t, p);

        static float OutBounce(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1f / d) return k * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }

        /// <summary>Elastic: a sine of period p (a fraction of the duration; 0.3 by default, 0.45 in-out) under a 2^(±10t) envelope of amplitude a.</summary>
        static float Elastic(Ease ease, float t, float duration, float amplitude, float period)
        {
            float p = period > 0f && duration > 0f ? period / duration : ease == Ease.InOutElastic ? 0.45f : 0.3f;
            float a = amplitude, shift;
            if (a < 1f)
            {
                a = 1f;
                shift = p / 4f;
            }
            else shift = p / TwoPi * Mathf.Asin(1f / a);
            switch (ease)
            {
                case Ease.InElastic:
                    return -(a * Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - shift) * TwoPi / p));
                case Ease.OutElastic:
                    return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - shift) * TwoPi / p) + 1f;
                default:
                {
                    float u = 2f * t - 1f;
                    if (u < 0f) return -0.5f * a * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - shift) * TwoPi / p);
                    return 0.5f * a * Mathf.Pow(2f, -10f * u) * Mathf.Sin((u - shift) * TwoPi / p) + 1f;
                }
            }
        }
    }
}
