using System.Collections;
using System.Linq;

namespace Matrix.Common
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The first element of type T, or null.
        /// </summary>
        public static T GetFirstOfTypeOrDefault<T>(this IEnumerable source)
        {
            return source.OfType<T>().FirstOrDefault();
        }
    }
}
