namespace System.Collections.Generic
{
    /// <summary>
    /// The lookup that newer .NET has in this namespace and .NET Framework 4.8 lacks.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The value of the key, or the type's default when the dictionary has none (or the key is null).
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }
    }
}
