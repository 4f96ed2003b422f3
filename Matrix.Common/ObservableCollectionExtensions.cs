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

        public static void AddRange<T>(this ICollection<T> collection, params T[] items) => collection.AddRange((IEnumerable<T>)items);
    }
}
