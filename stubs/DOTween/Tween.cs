// Stand-in for DOTween (DG.Tweening): the tween types (Tween, Tweener, Sequence), their timing (delay, loops, easing, nested timelines), callbacks and enums.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum UpdateType { Normal, Late, Fixed, Manual }

    public enum LinkBehaviour
    {
        PauseOnDisable, PauseOnDisablePlayOnEnable, PauseOnDisableRestartOnEnable, PlayOnEnable, RestartOnEnable, KillOnDisable, KillOnDestroy,
        CompleteOnDisable, CompleteAndKillOnDisable, RewindOnDisable, RewindAndKillOnDisable
    }

    /// <summary>
    /// Has fewer public members than DOTween's Tween: this stub has no isBackwards, stringId, intId
    /// or onWaypointChange.
    /// </summary>
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public object target;
        public bool isRelative;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;

        internal TweenCallback m_OnStart;
        internal bool m_Active = true, m_Playing = true, m_Complete, m_Started, m_StartupDone, m_PlayPending = true;
        internal UpdateType m_UpdateType = DOTween.defaultUpdateType;
        internal bool m_Independent = DOTween.defaultTimeScaleIndependent;
        internal Ease m_Ease;
        internal float m_Overshoot = DOTween.defaultEaseOvershootOrAmplitude, m_Period = DOTween.defaultEasePeriod;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = DOTween.defaultLoopType;
        internal float m_Delay, m_ElapsedDelay;
        internal bool m_SpeedBased;
        internal bool m_AutoKill = DOTween.defaultAutoKill;
        internal float m_Duration;
        internal float m_Elapsed;
        internal int m_DoneLoops;
        internal Sequence m_Parent;
        internal GameObject m_Link;
        internal bool m_HasLink, m_LinkWasActive;
        internal LinkBehaviour m_LinkBehaviour;

        internal bool Infinite => m_Loops < 0;
        internal int LoopCount => m_Loops < 0 ? int.MaxValue : Math.Max(1, m_Loops);
        internal float FullDuration => m_Loops < 0 ? float.PositiveInfinity : m_Duration * Math.Max(1, m_Loops);
        internal Tween Root => m_Parent == null ? this : m_Parent.Root;

        /// <summary>Reads the start values, once, when the tween first plays after its delay (a throw kills the tween).</summary>
        internal abstract void Startup();

        /// <summary>Renders the tween at an eased fraction of one loop.</summary>
        internal abstract void Apply(float eased, int loopIndex);

        internal virtual void OnLoopRestart() { }

        internal virtual void OnKilled() { }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>One update of a top-level tween by a scaled delta: delay first, then the timeline.</summary>
        internal void Step(float dt)
        {
            if (m_ElapsedDelay < m_Delay)
            {
                m_ElapsedDelay += dt;
                if (m_ElapsedDelay < m_Delay) return;
                dt = m_ElapsedDelay - m_Delay;
                m_ElapsedDelay = m_Delay;
            }
            if (!EnsureStarted()) return;
            GotoElapsed(m_Elapsed + dt, true);
        }

        internal bool EnsureStarted()
        {
            if (!m_StartupDone)
            {
                m_StartupDone = true;
                try { Startup(); }
                catch (Exception e)
                {
                    Debug.LogWarning($"DOTween safe mode: a tween could not read its start value ({e.GetType().Name}: {e.Message}) and was killed.");
                    Root.KillInternal();
                    return false;
                }
            }
            if (!m_Started)
            {
                m_Started = true;
                Fire(m_OnStart);
            }
            if (m_PlayPending)
            {
                m_PlayPending = false;
                Fire(onPlay);
            }
            return m_Active;
        }

        /// <summary>Moves to an elapsed time (loops included), rendering the end of every loop it passes, with the callbacks.
        /// A negative time means "before the start" (which differs from 0 only for a tween of no duration).</summary>
        internal void GotoElapsed(float to, bool callbacks)
        {
            int loops = LoopCount;
            float dur = m_Duration;
            int prevDone = m_DoneLoops;
            bool wasComplete = m_Complete;
            bool reset = to < 0f;
            int newDone;
            float f;
            bool complete;
            if (reset) to = 0f;
            if (dur <= 0f)
            {
                newDone = reset ? 0 : Infinite ? prevDone + 1 : loops;
                complete = !reset && !Infinite;
                f = reset ? 0f : 1f;
                to = 0f;
            }
            else if (!Infinite && to >= dur * loops)
            {
                to = dur * loops;
                newDone = loops;
                f = 1f;
                complete = true;
            }
            else
            {
                newDone = (int)Math.Min(int.MaxValue - 1, Math.Floor(to / dur));
                f = (to - newDone * dur) / dur;
                complete = false;
            }
            m_Elapsed = to;
            for (int i = prevDone; i < newDone && m_Active; i++)
            {
                if (complete && i == loops - 1) break;
                Render(i, 1f, false);
                m_DoneLoops = i + 1;
                if (!m_Active) return;
                if (callbacks) Fire(onStepComplete);
                if (m_Active) OnLoopRestart();
            }
            if (!m_Active) return;
            m_DoneLoops = newDone;
            m_Complete = complete;
            if (complete) Render(loops - 1, 1f, false);
            else Render(newDone, f, reset);
            if (!m_Active) return;
            if (callbacks) Fire(onUpdate);
            if (complete && !wasComplete)
            {
                if (m_Parent == null) m_Playing = false;
                if (callbacks)
                {
                    Fire(onStepComplete);
                    Fire(onComplete);
                }
                if (m_Parent == null && m_AutoKill && m_Complete) KillInternal();
            }
        }

        void Render(int loopIndex, float f, bool reset)
        {
            if (m_LoopType == LoopType.Yoyo && (loopIndex & 1) == 1) f = 1f - f;
            float eased = Easing.Evaluate(m_Ease, f, m_Duration, m_Overshoot, m_Period);
            try
            {
                if (reset && this is Sequence s) s.ResetTimeline();
                else Apply(eased, m_LoopType == LoopType.Incremental ? loopIndex : 0);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"DOTween safe mode: a tween's target threw ({e.GetType().Name}: {e.Message}); the tween was killed.");
                Root.KillInternal();
            }
        }

        /// <summary>Renders a tween nested in a Sequence at its own elapsed time (its Sequence decides when).</summary>
        internal void RenderNested(float elapsed)
        {
            if (TweenManager.TargetGone(this))
            {
                Root.KillInternal();
                return;
            }
            if (!EnsureStarted()) return;
            GotoElapsed(elapsed, true);
        }

        internal void KillInternal()
        {
            if (!m_Active) return;
            m_Active = false;
            m_Playing = false;
            OnKilled();
            Fire(onKill);
        }

        internal void CompleteNow(bool callbacks)
        {
            if (!m_Active || Infinite) return;
            m_ElapsedDelay = m_Delay;
            if (!EnsureStarted()) return;
            GotoElapsed(FullDuration, callbacks);
        }

        internal void GotoNow(float to, bool andPlay)
        {
            if (!m_Active) return;
            m_ElapsedDelay = m_Delay;
            if (!EnsureStarted()) return;
            GotoElapsed(to, true);
            if (m_Active && !m_Complete) m_Playing = andPlay;
        }

        internal void RewindNow(bool includeDelay, bool play)
        {
            if (!m_Active) return;
            bool moved = m_Elapsed > 0f || m_Complete;
            if (m_StartupDone) GotoElapsed(-1f, false);
            m_Elapsed = 0f;
            m_DoneLoops = 0;
            m_Complete = false;
            if (includeDelay) m_ElapsedDelay = 0f;
            if (play)
            {
                m_Playing = true;
                m_PlayPending = true;
            }
            else
            {
                m_Playing = false;
                if (moved) Fire(onRewind);
            }
        }

        internal void PlayNow()
        {
            if (!m_Active || m_Playing || m_Complete) return;
            m_Playing = true;
            m_PlayPending = true;
        }

        internal void PauseNow()
        {
            if (!m_Active || !m_Playing) return;
            m_Playing = false;
            Fire(onPause);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            m_Ease = DOTween.defaultEaseType;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal Tween Tween;
            internal TweenCallback Callback;
            internal float Start, End;
        }

        List<Item> m_Items = new List<Item>();
        internal float m_LastInsert;
        float m_Timeline;
        bool m_Fresh = true;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        internal bool CanAdd(Tween t)
        {
            if (!m_Active || m_StartupDone)
            {
                Debug.LogWarning("DOTween: a Sequence can't be changed after it has started or been killed.");
                return false;
            }
            if (t == null || !t.m_Active || t.m_Parent != null || t == this)
            {
                Debug.LogWarning("DOTween: this tween can't be added to the Sequence (null, killed or already nested).");
                return false;
            }
            return true;
        }

        internal void Insert(float at, Tween t)
        {
            t.m_Parent = this;
            if (t.m_Loops < 0) t.m_Loops = 1;
            float start = at + t.m_Delay;
            t.m_Delay = t.m_ElapsedDelay = 0f;
            var item = new Item { Tween = t, Start = start, End = start + t.FullDuration };
            m_Items.Add(item);
            m_LastInsert = at;
            if (item.End > m_Duration) m_Duration = item.End;
        }

        internal void InsertCallback(float at, TweenCallback callback)
        {
            m_Items.Add(new Item { Callback = callback, Start = at, End = at });
            if (at > m_Duration) m_Duration = at;
        }

        internal void Shift(float by)
        {
            foreach (var it in m_Items)
            {
                it.Start += by;
                it.End += by;
            }
            m_Duration += by;
        }

        internal override void Startup()
        {
            m_Items = m_Items.OrderBy(i => i.Start).ToList();
        }

        internal override void Apply(float eased, int loopIndex) => RenderTimeline(eased * m_Duration, false);

        internal override void OnLoopRestart()
        {
            if (m_LoopType != LoopType.Yoyo) ResetTimeline();
        }

        internal override void OnKilled()
        {
            foreach (var it in m_Items) it.Tween?.KillInternal();
        }

        internal void ResetTimeline() => RenderTimeline(0f, true);

        /// <summary>Brings the nested tweens and callbacks from the last rendered time of the timeline to a new one. Callbacks fire
        /// only going forward; going back to the start sends the nested tweens to their start and lets callbacks at 0 fire again.</summary>
        void RenderTimeline(float to, bool backward)
        {
            float from = m_Timeline;
            bool fresh = m_Fresh;
            m_Timeline = to;
            if (!backward && to >= from)
            {
                m_Fresh = false;
                foreach (var it in m_Items)
                {
                    if (!m_Active) return;
                    if (it.Callback != null)
                    {
                        if ((it.Start > from || (fresh && it.Start >= from)) && it.Start <= to) Fire(it.Callback);
                    }
                    else if (to >= it.Start && (from < it.End || (from <= it.End && (fresh || !it.Tween.m_Complete))))
                    {
                        it.Tween.RenderNested(Math.Min(to - it.Start, it.End - it.Start));
                    }
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0 && m_Active; i--)
                {
                    var it = m_Items[i];
                    if (it.Tween == null || !it.Tween.m_StartupDone) continue;
                    if (to <= it.End && from >= it.Start) it.Tween.RenderNested(to > it.Start ? to - it.Start : -1f);
                }
                if (to <= 0f) m_Fresh = true;
            }
        }
    }
}
