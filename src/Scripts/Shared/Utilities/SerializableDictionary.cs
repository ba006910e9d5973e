using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that Unity can serialize: its keys and values are kept as two lists (the serialized fields), and the
/// lookup dictionary is rebuilt from them the first time it is used after they were loaded.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue>
{
    [SerializeField] private List<TKey> _keys = new List<TKey>();
    [SerializeField] private List<TValue> _values = new List<TValue>();

    [NonSerialized] private Dictionary<TKey, TValue> _dictionary;
    [NonSerialized] private List<TKey> _dictionaryKeys;
    [NonSerialized] private List<TValue> _dictionaryValues;

    public TValue this[TKey key] => Lookup[key];

    public IEnumerable<TValue> Values => Lookup.Values;

    public bool TryGetValue(TKey key, out TValue value)
    {
        return Lookup.TryGetValue(key, out value);
    }

    private Dictionary<TKey, TValue> Lookup
    {
        get
        {
            if (_dictionary == null || _dictionaryKeys != _keys || _dictionaryValues != _values)
            {
                Rebuild();
            }

            return _dictionary;
        }
    }

    private void Rebuild()
    {
        _dictionary = new Dictionary<TKey, TValue>();
        _dictionaryKeys = _keys;
        _dictionaryValues = _values;

        int count = Math.Min(_keys.Count, _values.Count);
        for (int i = 0; i < count; i++)
        {
            _dictionary[_keys[i]] = _values[i];
        }
    }
}
