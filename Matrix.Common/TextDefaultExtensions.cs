namespace Matrix.Common
{
    public static class TextDefaultExtensions
    {
        /// <summary>
        /// The value, or an empty text when it is null or empty.
        /// </summary>
        public static string DefaultIfEmpty(this string value)
        {
            return value.DefaultIfEmpty(string.Empty);
        }
    }
}
