using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Walks the trees of view models (screens with their child screens and parents).
    /// </summary>
    internal static class TreeExtensions
    {
        /// <summary>
        /// The item and every item below it, each before its children.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this T item, Func<T, IEnumerable<T>> children)
        {
            return item.ToEnumerable().Concat(children(item).SelectMany(child => child.Flatten(children)));
        }

        /// <summary>
        /// The item and the items that next leads to, up to the first null; for a parent link,
        /// the item and its ancestors.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this T item, Func<T, T> next)
            where T : class
        {
            for (var current = item; current != null; current = next(current))
            {
                yield return current;
            }
        }

        /// <summary>
        /// Inserts the item before the first item that sorts after it, so a sorted list stays sorted.
        /// </summary>
        public static void InsertSorted<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            var index = 0;
            while (index < list.Count && comparer.Compare(list[index], item) <= 0)
            {
                index++;
            }

            list.Insert(index, item);
        }

        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
