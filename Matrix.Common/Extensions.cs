using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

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

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>The value followed by the text when the condition holds.</summary>
        public static string AppendIf(this string value, string text, Func<bool> condition) => condition() ? value + text : value;

        /// <summary>
        /// The text with its placeholders %1, %2 ... filled from the arguments, as a translated text
        /// has them (the base Translator fills them and changes nothing else).
        /// </summary>
        public static string FormatWith(this string text, params string[] args) => new Translator().Translate(text, 0, args);

        /// <summary>
        /// The value, or an empty text when it is null.
        /// </summary>
        public static string DefaultIfEmpty(this string value) => value.DefaultIfEmpty(string.Empty);

        /// <summary>
        /// The value followed by <paramref name="text"/> put into <paramref name="format"/> (as
        /// " - {0}"), or the value alone when the text is null or empty.
        /// </summary>
        public static string AppendIfNotEmpty(this string value, string text, string format)
        {
            return string.IsNullOrEmpty(text) ? value : value + string.Format(format, text);
        }

        /// <summary>
        /// Whether the text is an IPv4 address in dotted form, e.g. "10.0.0.5".
        /// </summary>
        public static bool IsValidIPAddress(this string value)
        {
            return value != null && value.Split('.').Length == 4 && IPAddress.TryParse(value, out _);
        }

        /// <summary>
        /// The words of a search text, upper-cased in the current culture, each once; none for a
        /// blank or null text.
        /// </summary>
        public static IReadOnlyCollection<string> ToSearchTerms(this string value)
        {
            return (value ?? string.Empty).ToUpper(CultureInfo.CurrentCulture).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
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

        /// <summary>
        /// As ForEachWithProgress, taking the items one by one and counting the percentage of the
        /// total steps given.
        /// </summary>
        public static void ForEachWithProgress<T>(this IEnumerable<T> source, Action<T> action, int totalSteps, Action<int> setProgress)
        {
            var done = 0;
            foreach (var item in source)
            {
                action(item);
                if (totalSteps > 0)
                    setProgress(Math.Min(100, ++done * 100 / totalSteps));
            }
        }

        /// <summary>The item and, depth first, all items below it.</summary>
        public static IEnumerable<T> Flatten<T>(this T root, Func<T, IEnumerable<T>> children)
        {
            return new[] { root }.Concat(children(root).SelectMany(child => child.Flatten(children)));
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

        /// <summary>
        /// A name that none of the names has (ignoring case), of at most maxLength characters:
        /// <paramref name="name"/>, or when that is taken the name with (1), (2) ... added.
        /// </summary>
        public static string GetUniqueName(this IEnumerable<string> names, int maxLength, string name = "New")
        {
            return names.GetUniqueNameFunction(n => n, maxLength)(name);
        }

        /// <summary>
        /// The first item that matches, or null when none does.
        /// </summary>
        public static T? FirstOrNull<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : struct
        {
            foreach (var item in source)
            {
                if (predicate(item))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The items that are of the type, as that type.
        /// </summary>
        public static IEnumerable<T> TryCast<T>(this IEnumerable source)
        {
            return source.OfType<T>();
        }

        /// <summary>
        /// The item at the index, or the type's default when the index is out of range.
        /// </summary>
        public static T GetValueAtIndexOrDefault<T>(this IList<T> source, int index)
        {
            return index >= 0 && index < source.Count ? source[index] : default(T);
        }

        /// <summary>
        /// The item at the index of an untyped list (an items control's items), or null when the
        /// index is out of range.
        /// </summary>
        public static object GetValueAtIndexOrDefault2(this IList source, int index)
        {
            return index >= 0 && index < source.Count ? source[index] : null;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// True when all values are true, false when all are false (or there are none), null when
        /// they differ.
        /// </summary>
        public static bool? ToTriState(this IEnumerable<bool> source)
        {
            var values = source.Distinct().ToList();
            return values.Count > 1 ? (bool?)null : values.Count == 1 && values[0];
        }

        /// <summary>
        /// The one value that all share, null when they differ; the given value when there are none.
        /// </summary>
        public static bool? ToTriState(this IEnumerable<bool?> source, bool? none)
        {
            var values = source.Distinct().ToList();
            return values.Count == 0 ? none : values.Count == 1 ? values[0] : null;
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

        /// <summary>
        /// Inserts the item before the first item whose key sorts after its key, so a list sorted by
        /// the key stays sorted.
        /// </summary>
        public static void InsertSorted<T, TKey>(this IList<T> list, T item, Func<T, TKey> key)
        {
            var comparer = Comparer<TKey>.Default;
            var index = 0;
            while (index < list.Count && comparer.Compare(key(list[index]), key(item)) <= 0)
            {
                index++;
            }

            list.Insert(index, item);
        }

        /// <summary>The sequence followed by the items.</summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, params T[] items) => Enumerable.Concat(source, items);
    }

    public static class ValueExtensions
    {
        /// <summary>
        /// Compares by null alone: 0 when both or neither are null, less than 0 when only the value
        /// is null, more than 0 when only the other is.
        /// </summary>
        public static int NullCompare<T>(this T value, T other) where T : class
        {
            return (value != null).CompareTo(other != null);
        }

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
        /// Whether every bit of <paramref name="flag"/> is set in the value.
        /// </summary>
        public static bool HasFlag(this int value, int flag)
        {
            return (value & flag) == flag;
        }

        /// <summary>
        /// The member with the given number, or the default when the enum has none.
        /// </summary>
        public static T GetEnumValueOrDefault<T>(this int value, T defaultValue) where T : struct, Enum
        {
            return Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : defaultValue;
        }
    }
}
