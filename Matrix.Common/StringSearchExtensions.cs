using System.Linq;

namespace Matrix.Common
{
    public static class StringSearchExtensions
    {
        /// <summary>
        /// Whether the text contains any of the values (case-sensitive); false for null text.
        /// </summary>
        public static bool Contains(this string value, params string[] values)
        {
            return value != null && values.Any(value.Contains);
        }
    }
}
