using System;

namespace Matrix.Common
{
    public static class ComparableExtensions
    {
        /// <summary>
        /// Whether the value lies between the bounds, both included.
        /// </summary>
        public static bool InRange<T>(this T value, T minimum, T maximum) where T : IComparable<T>
        {
            return value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0;
        }

        /// <summary>
        /// The value moved into the bounds: below the minimum gives the minimum, above the maximum
        /// the maximum.
        /// </summary>
        public static T BoundRange<T>(this T value, T minimum, T maximum) where T : IComparable<T>
        {
            return value.CompareTo(minimum) < 0 ? minimum : value.CompareTo(maximum) > 0 ? maximum : value;
        }
    }
}
