using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Runs the action on each item, and reports after each the percentage of items done.
        /// </summary>
        public static void ForEachWithProgress<T>(this IEnumerable<T> source, Action<T> action, Action<int> setProgress)
        {
            var items = source.ToList();
            for (var i = 0; i < items.Count; i++)
            {
                action(items[i]);
                setProgress((i + 1) * 100 / items.Count);
            }
        }

        public static void ForEachWithProgress<T>(this IEnumerable<T> source, Action<T> action, IProgressReporter progressReporter)
        {
            source.ForEachWithProgress(action, progressReporter.SetProgress);
        }

        public static HashSet<TKey> ToHashSet<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return new HashSet<TKey>(source.Select(keySelector));
        }

        /// <summary>
        /// A function that gives each item it is called with a name that none of the source's items
        /// nor any name given before has (ignoring case), of at most maxLength characters: the
        /// item's own name, or when that is taken the name cut short with (1), (2) ... added.
        /// </summary>
        public static Func<T, string> GetUniqueNameFunction<T>(this IEnumerable<T> source, Func<T, string> getName, int maxLength)
        {
            var names = new HashSet<string>(source.Select(getName), StringComparer.OrdinalIgnoreCase);
            return item =>
            {
                var name = getName(item) ?? string.Empty;
                var unique = name.TrimLength(maxLength);
                for (var i = 1; !names.Add(unique); i++)
                {
                    var suffix = $"({i})";
                    unique = name.TrimLength(maxLength - suffix.Length) + suffix;
                }
                return unique;
            };
        }
    }

    public static class ObjectExtensions
    {
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }

    public static class FileInfoExtensions
    {
        /// <summary>
        /// Whether the two files hold the same bytes.
        /// </summary>
        public static bool FilesEqual(this FileInfo file, FileInfo other)
        {
            return file.Length == other.Length && File.ReadAllBytes(file.FullName).SequenceEqual(File.ReadAllBytes(other.FullName));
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
