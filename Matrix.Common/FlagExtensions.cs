namespace Matrix.Common
{
    public static class FlagExtensions
    {
        /// <summary>
        /// The value with the bits of the flag set.
        /// </summary>
        public static long SetFlag(this long value, long flag)
        {
            return value | flag;
        }
    }
}
