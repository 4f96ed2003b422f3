using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// A dictionary whose values are kept in the order of a value comparer, so Values gives the
    /// first-ranked value first. Values that compare equal keep the order they were added in.
    /// </summary>
    public sealed class ValueSortedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> map;
        private readonly List<TValue> values = new List<TValue>();
        private readonly IComparer<TValue> valueComparer;

        public ValueSortedDictionary(IComparer<TValue> valueComparer)
            : this(EqualityComparer<TKey>.Default, valueComparer)
        {
        }

        public ValueSortedDictionary(IEqualityComparer<TKey> keyComparer, IComparer<TValue> valueComparer)
        {
            map = new Dictionary<TKey, TValue>(keyComparer);
            this.valueComparer = valueComparer;
        }

        /// <summary>The values in the comparer's order.</summary>
        public IReadOnlyList<TValue> Values => values;

        public void Add(TKey key, TValue value)
        {
            map.Add(key, value);
            // After the last value that does not rank behind the new one.
            int low = 0, high = values.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (valueComparer.Compare(values[middle], value) <= 0)
                    low = middle + 1;
                else
                    high = middle;
            }
            values.Insert(low, value);
        }

        public bool Remove(TKey key)
        {
            if (!map.TryGetValue(key, out var value))
                return false;

            map.Remove(key);
            values.RemoveAt(values.FindIndex(v => EqualityComparer<TValue>.Default.Equals(v, value)));
            return true;
        }

        public bool ContainsKey(TKey key) => map.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => map.TryGetValue(key, out value);

        public void Clear()
        {
            map.Clear();
            values.Clear();
        }
    }
}
