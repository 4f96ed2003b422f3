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

        /// <summary>
        /// Whether the time of day lies from start (included) to end (excluded), over midnight when
        /// end is the earlier; a missing start is midnight, a missing end the day's end.
        /// </summary>
        public static bool IsTimeInRange(this DateTime value, DateTime? start, DateTime? end)
        {
            var time = value.TimeOfDay;
            var from = start?.TimeOfDay ?? TimeSpan.Zero;
            var to = end?.TimeOfDay ?? TimeSpan.FromDays(1);
            return from <= to ? time >= from && time < to : time >= from || time < to;
        }
    }
}
