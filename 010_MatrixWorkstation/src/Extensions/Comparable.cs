namespace Matrix.Workstation
{
    internal static class Comparable
    {
        /// <summary>
        /// The order of two values of which one or both are null: null comes first, two nulls are
        /// equal.
        /// </summary>
        public static int NullCompare<T>(T x, T y) where T : class
        {
            return x == null ? (y == null ? 0 : -1) : 1;
        }
    }
}
