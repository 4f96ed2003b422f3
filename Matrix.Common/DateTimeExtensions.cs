using System;

namespace Matrix.Common
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whether the date lies from minimum to maximum, both included.
        /// </summary>
        public static bool IsDateInRange(this DateTime value, DateTime minimum, DateTime maximum)
        {
            return value >= minimum && value <= maximum;
        }
    }
}
