// Stand-in for UnityEngine.InputSystem.Utilities: ReadOnlyArray<T> and the Observable helpers (Call, CallOnce, Where, Select).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;
        readonly int m_Offset;
        readonly int m_Length;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
            m_Offset = 0;
            m_Length = array?.Length ?? 0;
        }

        public ReadOnlyArray(TValue[] array, int index, int length)
        {
            m_Array = array;
            m_Offset = index;
            m_Length = length;
        }

        public int Count => m_Length;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Length) throw new ArgumentOutOfRangeException(nameof(index));
                return m_Array[m_Offset + index];
            }
        }

        public TValue[] ToArray()
        {
            var result = new TValue[m_Length];
            if (m_Length > 0) Array.Copy(m_Array, m_Offset, result, 0, m_Length);
            return result;
        }

        public int IndexOf(Predicate<TValue> predicate)
        {
            for (int i = 0; i < m_Length; i++)
                if (predicate(m_Array[m_Offset + i])) return i;
            return -1;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++) yield return m_Array[m_Offset + i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);

        public override string ToString() => $"{typeof(TValue).Name}[{m_Length}]";
    }

    public static class Observable
    {
        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> m_OnNext;
            public Observer(Action<T> onNext) { m_OnNext = onNext; }
            public void OnNext(T value) => m_OnNext(value);
            public void OnCompleted() { }
            public void OnError(Exception error) => Debug.LogException(error);
        }

        sealed class Operator<TSource, TResult> : IObservable<TResult>
        {
            readonly IObservable<TSource> m_Source;
            readonly Func<IObserver<TResult>, Action<TSource>> m_Make;
            public Operator(IObservable<TSource> source, Func<IObserver<TResult>, Action<TSource>> make) { m_Source = source; m_Make = make; }
            public IDisposable Subscribe(IObserver<TResult> observer) => m_Source.Subscribe(new Observer<TSource>(m_Make(observer)));
        }

        sealed class Once<T> : IDisposable
        {
            public IDisposable Subscription;
            public bool Done;
            public void Dispose()
            {
                Done = true;
                Subscription?.Dispose();
                Subscription = null;
            }
        }

        public static IObservable<TValue> Where<TValue>(this IObservable<TValue> source, Func<TValue, bool> predicate) =>
            new Operator<TValue, TValue>(source, o => v => { if (predicate(v)) o.OnNext(v); });

        public static IObservable<TResult> Select<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> filter) =>
            new Operator<TSource, TResult>(source, o => v => o.OnNext(filter(v)));

        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action) => source.Subscribe(new Observer<TValue>(action));

        public static IDisposable CallOnce<TValue>(this IObservable<TValue> source, Action<TValue> action)
        {
            var once = new Once<TValue>();
            once.Subscription = source.Subscribe(new Observer<TValue>(v =>
            {
                if (once.Done) return;
                once.Dispose();
                action(v);
            }));
            return once;
        }
    }
}
