namespace Matrix.Common
{
    public static class EventHelper
    {
        /// <summary>
        /// Orders two event sequence numbers, earlier first. The panels' counter wraps around, so
        /// the difference is read as signed: 2 follows uint.MaxValue.
        /// </summary>
        public static int CompareSequences(uint x, uint y)
        {
            return unchecked((int)(x - y)).CompareTo(0);
        }
    }
}
