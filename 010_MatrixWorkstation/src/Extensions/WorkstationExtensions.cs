using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation
{
    /// <summary>
    /// In the Workstation's namespace, as its callers use them without a using of Matrix.Common
    /// (whose extensions of the same names a using in an inner scope still finds first).
    /// </summary>
    internal static class WorkstationExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static bool In<T>(this T value, params T[] values) => values.Contains(value);

        /// <summary>The colour of a Win32 colour value (0x00BBGGRR), opaque.</summary>
        public static System.Windows.Media.Color ToColor(this int value) => Common.ColorExtensions.ToColor(value);

        public static string Translate(this string text) => Common.TranslatorExtensions.Translate(text);

        public static string DefaultIfEmpty(this string value, string defaultValue) => Common.StringExtensions.DefaultIfEmpty(value, defaultValue);

        public static string ToStringInvariant(this int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
