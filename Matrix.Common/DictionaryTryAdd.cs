namespace System.Collections.Generic
{
    /// <summary>
    /// Dictionary.TryAdd as newer .NET has it (CollectionExtensions.TryAdd), which .NET Framework
    /// lacks; in this namespace so that every file using dictionaries sees it.
    /// </summary>
    public static class DictionaryTryAddExtensions
    {
        /// <summary>
        /// Adds the key with its value unless the key is already there; true when added.
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }
    }
}
