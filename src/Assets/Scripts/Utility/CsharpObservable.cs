/*
 * Holds a struct value and raises ValueChanged with the old and new values whenever Value is set
 * to something not equal under Equals.
 */
using System;

public struct Observable<T> where T : struct
{
    private T value;

    public delegate void OnValueChanged(T prevValue, T nextValue);

    public event OnValueChanged ValueChanged;

    public T Value
    {
        get => value;
        set
        {
            // Assigning an equal value raises no event.
            if (value.Equals(this.value))
            {
                return;
            }

            var old = this.value;

            this.value = value;
            
            ValueChanged?.Invoke(old, value);
        }
    }
}
