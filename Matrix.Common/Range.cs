using System;

namespace Matrix.Common
{
    /// <summary>A range of values, inclusive at both ends.</summary>
    public sealed class Range<T> where T : IComparable<T>
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        /// <summary>True when the other range lies wholly inside this one.</summary>
        public bool Contains(Range<T> range)
        {
            return range != null && Minimum.CompareTo(range.Minimum) <= 0 && Maximum.CompareTo(range.Maximum) >= 0;
        }
    }
}
