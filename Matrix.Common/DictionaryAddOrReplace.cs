namespace System.Collections.Generic
{
    /// <summary>
    /// In this namespace so that every file using dictionaries sees it.
    /// </summary>
    public static class DictionaryAddOrReplaceExtensions
    {
        /// <summary>
        /// Sets the key's value, adding the key when missing.
        /// </summary>
        public static void AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
