namespace Matrix.Common
{
    /// <summary>Hash codes of several values together (.NET Framework 4.8 has no System.HashCode).</summary>
    public static class HashCode
    {
        /// <summary>Combines the values' hash codes; a null counts as 0.</summary>
        public static int Create(params object[] values)
        {
            unchecked
            {
                var hash = 17;
                foreach (var value in values)
                    hash = hash * 31 + (value?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
