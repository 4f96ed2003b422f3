/*
 * Keeps two dictionaries, one per key type, each mapping to the same value, so a value added with
 * a pair of keys can be found by either key. Count and enumeration come from the first-key
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// Values that can be looked up by either of two keys, each given when the value is added.
    /// </summary>
    public sealed class MultiKeyDictionary<TKey1, TKey2, TValue> : IEnumerable<TValue>
    {
        private readonly Dictionary<TKey1, TValue> byKey1 = new Dictionary<TKey1, TValue>();
        private readonly Dictionary<TKey2, TValue> byKey2 = new Dictionary<TKey2, TValue>();

        public int Count => byKey1.Count;

        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            byKey1.Add(key1, value);
            byKey2.Add(key2, value);
        }

        public void Remove(TKey1 key1, TKey2 key2)
        {
            byKey1.Remove(key1);
            byKey2.Remove(key2);
        }

        public void Clear()
        {
            byKey1.Clear();
            byKey2.Clear();
        }

        /// <summary>
        /// A key that is not present gives defaultValue, which is default(TValue) unless the caller
        /// passes another.
        /// </summary>
        public TValue GetValueByKey1(TKey1 key1, TValue defaultValue = default(TValue)) => byKey1.GetValueOrDefault(key1, defaultValue);

        public TValue GetValueByKey2(TKey2 key2, TValue defaultValue = default(TValue)) => byKey2.GetValueOrDefault(key2, defaultValue);

        public IEnumerator<TValue> GetEnumerator() => byKey1.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
