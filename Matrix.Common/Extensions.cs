using System;
using System.Collections.Generic;

namespace Matrix.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text to at most the given number of characters; null stays null.
        /// </summary>
        public static string TrimLength(this string value, int length)
        {
            return value != null && value.Length > length ? value.Substring(0, length) : value;
        }

        /// <summary>
        /// The value, or the default when it is null or empty.
        /// </summary>
        public static string DefaultIfEmpty(this string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }

    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The member with the given number, or the default when the enum has none.
        /// </summary>
        public static T GetEnumValueOrDefault<T>(this int value, T defaultValue) where T : struct, Enum
        {
            return Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : defaultValue;
        }
    }
}
