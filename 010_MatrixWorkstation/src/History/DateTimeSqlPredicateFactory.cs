/*
 * Turns a base time and a comparison operator into an SQL predicate for the calendar year, month,
 * day, hour or minute that contains that time. Each public method works out an inclusive window
 * that ends one second before the next period begins. CreateTimeRangePredicate then picks the
 * predicate form from the operator.
 */
using System;

namespace Matrix.Workstation.History
{
    internal static class DateTimeSqlPredicateFactory
    {
        public static SqlPredicate CreateYearPredicate(string field, SqlEqualityOperator op, DateTime baseTime, bool isInverted)
        {
            // Steps back DayOfYear - 1 days from midnight. For DayOfYear 75 it goes back 74 days
            // to midnight of the first day of the year, and end is the last second of that year.
            var start = baseTime.Date.AddDays(1 - baseTime.DayOfYear);
            var end = start.AddYears(1).AddSeconds(-1);

            return CreateTimeRangePredicate(field, op, start, end, isInverted);
        }

        public static SqlPredicate CreateMonthPredicate(string field, SqlEqualityOperator op, DateTime baseTime, bool isInverted)
        {
            // For Day 15 it steps back 14 days to midnight of the first of the month; end is the
            // month's last second.
            var start = baseTime.Date.AddDays(1 - baseTime.Day);
            var end = start.AddMonths(1).AddSeconds(-1);

            return CreateTimeRangePredicate(field, op, start, end, isInverted);
        }

        public static SqlPredicate CreateDayPredicate(string field, SqlEqualityOperator op, DateTime baseTime, bool isInverted)
        {
            return CreateTimeRangePredicate(field, op, baseTime.Date, baseTime.Date.AddDays(1).AddSeconds(-1), isInverted);
        }

        public static SqlPredicate CreateHourPredicate(string field, SqlEqualityOperator op, DateTime baseTime, bool isInverted)
        {
            // Example: 14:37:22 minus 22 seconds and 37 minutes gives 14:00:00; adding 37 seconds
            // and 22 minutes gives 14:59:59.
            var start = baseTime.AddSeconds(-baseTime.Second).AddMinutes(-baseTime.Minute);
            var end = baseTime.AddSeconds(59 - baseTime.Second).AddMinutes(59 - baseTime.Minute);

            return CreateTimeRangePredicate(field, op, start, end, isInverted);
        }

        public static SqlPredicate CreateMinutePredicate(string field, SqlEqualityOperator op, DateTime baseTime, bool isInverted)
        {
            // Example: 14:37:22 gives the window 14:37:00 to 14:37:59.
            return CreateTimeRangePredicate(field, op, baseTime.AddSeconds(-baseTime.Second), baseTime.AddSeconds(59 - baseTime.Second), isInverted);
        }

        private static SqlPredicate CreateTimeRangePredicate(string field, SqlEqualityOperator op, DateTime start, DateTime end, bool isInverted)
        {
            // Equal means "within the period", so it becomes a range predicate over start..end.
            if (op == SqlEqualityOperator.Equal)
            {
                return new SqlRangePredicate(field, start, end, isInverted);
            }
            else
            {
                // Greater and LessOrEqual compare against the period's last second, so "greater"
                // means after the whole period and "less or equal" covers all of it. Other
                // operators compare against start.
                if (op == SqlEqualityOperator.Greater || op == SqlEqualityOperator.LessOrEqual)
                {
                    start = end;
                }
                return new SqlEqualityPredicate(field, op, start, isInverted);
            }
        }
    }
}
