/*
 * Stores pairs as two parallel serialized lists so the inspector can edit them. Lookup scans the
 * keys in order, and enumeration pairs the lists by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// A dictionary the inspector can edit: keys and values are kept as two serialized lists.
    /// </summary>
    [Serializable]
    public class YuCoSerializableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        [SerializeField] private List<TKey> _keys = new List<TKey>();
        [SerializeField] private List<TValue> _values = new List<TValue>();

        public void Add(TKey key, TValue value)
        {
            // Nothing checks for an existing key, so a duplicate is stored and lookups then find
            // only its first entry.
            _keys.Add(key);
            _values.Add(value);
        }

        public TValue GetValueOrDefault(TKey key) => GetValueOrDefault(key, default);

        public TValue GetValueOrDefault(TKey key, TValue defaultValue)
        {
            // IndexOf uses default equality, so each lookup is a linear scan over the keys.
            var index = _keys.IndexOf(key);
            return index >= 0 ? _values[index] : defaultValue;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Pairs key i with value i; Add keeps both lists the same length.
            for (var i = 0; i < _keys.Count; i++)
                yield return new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
