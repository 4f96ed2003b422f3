using System;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// Walks the trees of view models.
    /// </summary>
    public static class TreeExtensions
    {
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
    }
}
