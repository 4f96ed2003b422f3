using System;
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// Compares items by a key taken from each, with the given comparison of keys.
    /// </summary>
    public class DelegateComparer<T, TKey> : IComparer<T>, IComparer
    {
        private readonly Func<T, TKey> _keySelector;
        private readonly Func<TKey, TKey, int> _compare;

        public DelegateComparer(Func<T, TKey> keySelector, Func<TKey, TKey, int> compare)
        {
            _keySelector = keySelector;
            _compare = compare;
        }

        public int Compare(T x, T y) => _compare(_keySelector(x), _keySelector(y));

        int IComparer.Compare(object x, object y) => Compare((T)x, (T)y);
    }
}
