// Stand-in for DOTween (DG.Tweening): the DOTween and DOVirtual entry points, the fluent settings (TweenSettingsExtensions), the
// controls (TweenExtensions) and WaitForCompletion/WaitForKill as yield instructions that the coroutine scheduler waits on.
using System;
using System.Collections;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static bool defaultAutoKill = true;
        public static UpdateType defaultUpdateType = UpdateType.Normal;
        public static bool defaultTimeScaleIndependent;
        public static LoopType defaultLoopType = LoopType.Restart;

        internal static void ResetDefaults()
        {
            timeScale = 1f;
            defaultEaseType = Ease.OutQuad;
            defaultEaseOvershootOrAmplitude = 1.70158f;
            defaultEasePeriod = 0f;
            defaultAutoKill = true;
            defaultUpdateType = UpdateType.Normal;
            defaultTimeScaleIndependent = false;
            defaultLoopType = LoopType.Restart;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Plugs.FloatPlug);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Plugs.Vector3Plug);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Plugs.ColorPlug);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Advances the tweens whose update type is Manual.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) => TweenManager.Update(UpdateType.Manual, deltaTime, unscaledDeltaTime);

        static bool Matches(Tween t, object targetOrId) => targetOrId != null && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));

        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = TweenManager.Live.Where(t => Matches(t, targetOrId)).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var list = TweenManager.Live.ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            var list = TweenManager.Live.Where(t => Matches(t, targetOrId) && !t.m_Complete).ToList();
            foreach (var t in list) t.CompleteNow(withCallbacks);
            return list.Count;
        }

        public static int Pause(object targetOrId)
        {
            var list = TweenManager.Live.Where(t => Matches(t, targetOrId) && t.m_Playing).ToList();
            foreach (var t in list) t.PauseNow();
            return list.Count;
        }

        public static int Play(object targetOrId)
        {
            var list = TweenManager.Live.Where(t => Matches(t, targetOrId) && !t.m_Playing && !t.m_Complete).ToList();
            foreach (var t in list) t.PlayNow();
            return list.Count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => TweenManager.Live.Any(t => Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.m_Playing));
    }

    public static class DOVirtual
    {
        /// <summary>Tweens a color from one value to another, passing each value to the callback.</summary>
        public static Tweener Color(Color from, Color to, float duration, TweenCallback<Color> onVirtualUpdate)
        {
            var value = from;
            return DOTween.To(() => value, x =>
            {
                value = x;
                onVirtualUpdate?.Invoke(x);
            }, to, duration);
        }
    }

    /// <summary>What WaitForCompletion/WaitForKill return: a coroutine yield that waits while the tween is alive (and not complete).</summary>
    internal sealed class TweenWait : YieldInstruction, IEnumerator
    {
        readonly Tween m_Tween;
        readonly bool m_UntilKilled;

        internal TweenWait(Tween tween, bool untilKilled)
        {
            m_Tween = tween;
            m_UntilKilled = untilKilled;
        }

        public object Current => null;

        public bool MoveNext() => m_Tween != null && m_Tween.m_Active && (m_UntilKilled || !m_Tween.m_Complete);

        public void Reset() { }
    }

    public static class TweenSettingsExtensions
    {
        static bool Open(Tween t) => t != null && t.m_Active && !t.m_StartupDone;

        public static T SetAutoKill<T>(this T t) where T : Tween => SetAutoKill(t, true);

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.m_Active) t.m_AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.m_Active) t.id = objectId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.m_Active) t.target = target;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween => SetLink(t, gameObject, LinkBehaviour.KillOnDestroy);

        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour) where T : Tween
        {
            if (t == null || !t.m_Active || ReferenceEquals(gameObject, null)) return t;
            t.m_Link = gameObject;
            t.m_HasLink = true;
            t.m_LinkBehaviour = behaviour;
            t.m_LinkWasActive = gameObject.activeInHierarchy;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.m_Active && t.m_Parent == null) t.m_Loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.m_Active && t.m_Parent == null) t.m_LoopType = loopType;
            return SetLoops(t, loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_Ease = ease;
                t.m_Overshoot = DOTween.defaultEaseOvershootOrAmplitude;
                t.m_Period = DOTween.defaultEasePeriod;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            SetEase(t, ease);
            if (t != null && t.m_Active) t.m_Overshoot = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            SetEase(t, ease);
            if (t != null && t.m_Active)
            {
                t.m_Overshoot = amplitude;
                t.m_Period = period;
            }
            return t;
        }

        /// <summary>
        /// SetRecyclable ignores its argument and hands the tween straight back in this stub, so
        /// tweens are never pooled, unlike DOTween, where a recyclable tween goes back to a pool
        /// after it is killed and may be reused.
        /// </summary>
        public static T SetRecyclable<T>(this T t) where T : Tween => t;

        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween => t;

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => SetUpdate(t, DOTween.defaultUpdateType, isIndependentUpdate);

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => SetUpdate(t, updateType, DOTween.defaultTimeScaleIndependent);

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_UpdateType = updateType;
                t.m_Independent = isIndependentUpdate;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Open(t)) t.m_Delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tween => SetSpeedBased(t, true);

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween
        {
            if (Open(t)) t.m_SpeedBased = isSpeedBased;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween => SetRelative(t, true);

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (Open(t)) t.isRelative = isRelative;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.m_OnStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onPlay = action;
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onPause = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onRewind = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.Insert(s.m_Duration, t);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (s == null || !s.CanAdd(t)) return s;
            s.Shift(t.m_Delay + t.FullDuration);
            s.Insert(0f, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.Insert(s.m_LastInsert, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.Insert(Math.Max(0f, atPosition), t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.m_Active && !s.m_StartupDone) s.m_Duration += Math.Max(0f, interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s != null && s.m_Active && !s.m_StartupDone) s.Shift(Math.Max(0f, interval));
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.m_Active && !s.m_StartupDone && callback != null) s.InsertCallback(s.m_Duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && s.m_Active && !s.m_StartupDone && callback != null) s.InsertCallback(Math.Max(0f, atPosition), callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens nested in a Sequence are controlled by it: direct control is ignored, as in DOTween.</summary>
        static bool Controllable(Tween t) => t != null && t.m_Active && t.m_Parent == null;

        /// <summary>
        /// Complete with no argument passes true for withCallbacks in this stub, unlike DOTween,
        /// whose parameterless Complete behaves as Complete(false).
        /// </summary>
        public static void Complete(this Tween t) => Complete(t, true);

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (Controllable(t)) t.CompleteNow(withCallbacks);
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (Controllable(t)) t.GotoNow(to, andPlay);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t)) return;
            if (complete) t.CompleteNow(true);
            t.KillInternal();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.PauseNow();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.PlayNow();
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!Controllable(t)) return;
            if (changeDelayTo >= 0f) t.m_Delay = changeDelayTo;
            t.RewindNow(includeDelay, true);
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (Controllable(t)) t.RewindNow(includeDelay, false);
        }

        public static void TogglePause(this Tween t)
        {
            if (!Controllable(t)) return;
            if (t.m_Playing) t.PauseNow();
            else t.PlayNow();
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.m_Active) return 0f;
            return includeLoops ? t.FullDuration : t.m_Duration;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.m_Active) return 0f;
            if (includeLoops || t.m_Duration <= 0f) return t.m_Elapsed;
            return t.m_Complete ? t.m_Duration : t.m_Elapsed - t.m_DoneLoops * t.m_Duration;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.m_Active) return 0f;
            float full = includeLoops ? t.FullDuration : t.m_Duration;
            if (float.IsInfinity(full)) return 0f;
            return full > 0f ? t.Elapsed(includeLoops) / full : t.m_Complete ? 1f : 0f;
        }

        public static bool IsActive(this Tween t) => t != null && t.m_Active;

        public static bool IsComplete(this Tween t) => t != null && t.m_Active && t.m_Complete;

        public static bool IsPlaying(this Tween t) => t != null && t.m_Active && (t.m_Parent == null ? t.m_Playing : t.m_Parent.IsPlaying());

        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t, false);

        public static YieldInstruction WaitForKill(this Tween t) => new TweenWait(t, true);
    }
}
