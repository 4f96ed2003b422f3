using System;
using System.Collections.Generic;

namespace Matrix.Common
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// Inserts the item at the index, kept within the list: at the end when the index is past it.
        /// </summary>
        public static void InsertSafe<T>(this IList<T> list, int index, T item)
        {
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }

        public static void AddRange<T>(this ICollection<T> collection, params T[] items) => collection.AddRange((IEnumerable<T>)items);
    }
}
