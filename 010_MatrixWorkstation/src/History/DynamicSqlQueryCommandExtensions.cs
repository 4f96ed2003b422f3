/*
 * Rewrites a query command by turning keyword values on the history time fields into concrete date
 * predicates relative to the current local day. Every other predicate is copied unchanged. The
 * result is a new command on the same table, with predicates in their original order.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
    internal static class DynamicSqlQueryCommandExtensions
    {
        public static SqlQueryCommand FromDynamic(this SqlQueryCommand command)
        {
            var queryCommand = new SqlQueryCommand(command.Table);
            foreach (var predicate in command.Predicates)
            {
                // Only the UTC time, local time and receive time fields are translated.
                if (predicate.Field.In(HistoryDB.HistoryTable.TimeUtc, HistoryDB.HistoryTable.TimeLocal, HistoryDB.HistoryTable.ReceiveTime))
                {
                    var equalityPredicate = predicate as SqlEqualityPredicate;
                    // Non-equality predicates and non-string values fall through to the plain copy
                    // below.
                    if (equalityPredicate?.Value is string)
                    {
                        string key = equalityPredicate.Value.ToString();
                        switch (key)
                        {
                            case "TODAY":
                                queryCommand.Predicates.Add(DateTimeSqlPredicateFactory.CreateDayPredicate(predicate.Field, equalityPredicate.Operator, DateTime.Today, predicate.IsInverted));
                                continue;
                            case "YESTERDAY":
                                queryCommand.Predicates.Add(DateTimeSqlPredicateFactory.CreateDayPredicate(predicate.Field, equalityPredicate.Operator, DateTime.Today.AddDays(-1), predicate.IsInverted));
                                continue;
                            case "MONTH":
                                queryCommand.Predicates.Add(DateTimeSqlPredicateFactory.CreateMonthPredicate(predicate.Field, equalityPredicate.Operator, DateTime.Today, predicate.IsInverted));
                                continue;
                            case "LASTMONTH":
                                queryCommand.Predicates.Add(DateTimeSqlPredicateFactory.CreateMonthPredicate(predicate.Field, equalityPredicate.Operator, DateTime.Today.AddMonths(-1), predicate.IsInverted));
                                continue;
                            default:
                            {
                                // Any other key is read as "LAST", one more character, then a day
                                // count. The first five characters are removed and the rest is
                                // parsed. A shorter key or a non-numeric remainder throws.
                                var days = int.Parse(key.Remove(0, "LAST".Length + 1));
                                // Spans midnight `days` days ago through the last second of today.
                                // A count of 7 therefore covers eight calendar days, and the
                                // predicate's operator is not used.
                                queryCommand.Predicates.Add(new SqlRangePredicate(predicate.Field, DateTime.Today.AddDays(-days), DateTime.Today.AddDays(1).AddSeconds(-1), predicate.IsInverted));
                                continue;
                            }
                        }
                    }
                }

                // Reached for unchanged predicates; each translated case uses continue so it is
                // not added twice.
                queryCommand.Predicates.Add(predicate);
            }

            return queryCommand;
        }
    }
}
