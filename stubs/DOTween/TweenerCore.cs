// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): TweenerCore (a getter/setter tween between a start and an end
// value), the getter/setter delegates, the plug-in option types and the value plug-ins that interpolate each value type.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
        void Reset();
    }

    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;
        public void Reset() => snapping = false;
    }

    /// <summary>
    /// Holds only snapping. DOTween's VectorOptions also has an axis constraint, which this stub
    /// lacks, so every axis of a Vector3 tween always moves.
    /// </summary>
    public struct VectorOptions : IPlugOptions
    {
        public bool snapping;
        public void Reset() => snapping = false;
    }

    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
        public void Reset() => alphaOnly = false;
    }

    public struct NoOptions : IPlugOptions
    {
        public void Reset() { }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Lacks the ChangeStartValue, ChangeEndValue and ChangeValues methods that DOTween's
    /// TweenerCore provides, so a running tween's values can only be changed through its public
    /// fields.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal readonly Plug<T1, T2, TPlugOptions> m_Plug;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Plug<T1, T2, TPlugOptions> plug)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            m_Duration = Math.Max(0f, duration);
            m_Plug = plug;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            m_Plug.Setup(this);
            if (m_SpeedBased)
            {
                float speed = m_Duration;
                m_Duration = speed > 0f ? m_Plug.Distance(this) / speed : 0f;
            }
        }

        internal override void Apply(float eased, int loopIndex) => setter(m_Plug.Evaluate(this, eased, loopIndex));
    }

    /// <summary>How a TweenerCore reads its start, measures its distance (speed-based tweens) and computes a value.</summary>
    internal abstract class Plug<T1, T2, TOpt> where TOpt : struct, IPlugOptions
    {
        internal abstract void Setup(TweenerCore<T1, T2, TOpt> t);
        internal abstract float Distance(TweenerCore<T1, T2, TOpt> t);
        internal abstract T1 Evaluate(TweenerCore<T1, T2, TOpt> t, float eased, int increments);
    }

    /// <summary>start + change * eased, for value types with + and * (relative end values, incremental loops, snapping).</summary>
    internal sealed class LinearPlug<T, TOpt> : Plug<T, T, TOpt> where TOpt : struct, IPlugOptions
    {
        readonly Func<T, T, T> m_Add, m_Sub;
        readonly Func<T, float, T> m_Scale;
        readonly Func<T, float> m_Length;
        readonly Func<TweenerCore<T, T, TOpt>, T, T> m_Finish;

        internal LinearPlug(Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> scale, Func<T, float> length, Func<TweenerCore<T, T, TOpt>, T, T> finish)
        {
            m_Add = add;
            m_Sub = sub;
            m_Scale = scale;
            m_Length = length;
            m_Finish = finish;
        }

        internal override void Setup(TweenerCore<T, T, TOpt> t)
        {
            t.startValue = t.getter();
            if (t.isRelative) t.endValue = m_Add(t.startValue, t.endValue);
            t.changeValue = m_Sub(t.endValue, t.startValue);
        }

        internal override float Distance(TweenerCore<T, T, TOpt> t) => m_Length(t.changeValue);

        internal override T Evaluate(TweenerCore<T, T, TOpt> t, float eased, int increments)
            => m_Finish(t, m_Add(t.startValue, m_Scale(t.changeValue, eased + increments)));
    }

    internal static class Plugs
    {
        internal static readonly LinearPlug<float, FloatOptions> FloatPlug = new LinearPlug<float, FloatOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, s) => a * s, Math.Abs, (t, v) => t.plugOptions.snapping ? (float)Math.Round(v) : v);

        internal static readonly LinearPlug<Vector3, VectorOptions> Vector3Plug = new LinearPlug<Vector3, VectorOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, s) => a * s, v => v.magnitude, (t, v) => t.plugOptions.snapping ? Snap(v) : v);

        internal static readonly LinearPlug<Color, ColorOptions> ColorPlug = new LinearPlug<Color, ColorOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, s) => a * s, c => (float)Math.Sqrt(c.r * c.r + c.g * c.g + c.b * c.b + c.a * c.a), AlphaOnly);

        internal static Vector3 Snap(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));

        static Color AlphaOnly(TweenerCore<Color, Color, ColorOptions> t, Color v)
        {
            if (!t.plugOptions.alphaOnly) return v;
            var c = t.getter();
            c.a = v.a;
            return c;
        }
    }
}
