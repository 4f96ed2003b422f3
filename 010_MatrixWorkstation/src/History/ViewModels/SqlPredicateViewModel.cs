/*
 * Formats one SQL predicate as a readable line for the applied filter tree. It uses the accessor's
 * column name when the field is known and the raw field name otherwise.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System;
  using Matrix.Common;
  using Matrix.Common.Db;

  internal sealed class SqlPredicateViewModel
  {
    public SqlPredicateViewModel(
      SqlPredicate model,
      HistoryDataAccessor historyDataAccessor)
    {
      Model = model;
      HistoryDataAccessor = historyDataAccessor;
    }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    public SqlPredicate Model { get; }

    public string Display
    {
      get
      {
        var colName = HistoryDataAccessor.GetColumn(Model.Field)?.Name ?? Model.Field;
        
        if (Model is SqlEqualityPredicate sep)
        {
          // Time fields holding a string are shown as relative time keys rather than literal
          // values.
          if (Model.Field.In(HistoryDB.HistoryTable.TimeLocal, HistoryDB.HistoryTable.TimeUtc, HistoryDB.HistoryTable.ReceiveTime) && sep.Value is string)
          {
            return TimeKeyToString(colName, sep.Value);
          }

          var value = sep.Value.ToString();
          // For a Contains filter on the screen column, the last character of the value is dropped
          // before display.
          if (Model.Field == HistoryDB.HistoryTable.Screen && sep.Operator == SqlEqualityOperator.Contains)
          {
            value = value.Remove(value.Length - 1);
          }

          return $"{colName}{SqlEqualityOperatorToString(sep.Operator, sep.IsInverted)}{value}";
        }

        if (Model is SqlRangePredicate srp)
        {
          // Ranges read as column, colon, then min-max, or with <> in place of the colon when
          // inverted.
          var str = srp.IsInverted ? " <> " : ": ";
          return $"{colName}{str}{srp.MinimumValue}-{srp.MaximumValue}";
        }

        return Model.ToString();
      }
    }

    /// <summary>
    /// An inverted operator is shown as its complement; for example, Less inverted reads as &gt;=.
    /// Contains is shown like Equal, and an unknown operator becomes a single space.
    /// </summary>
    private static string SqlEqualityOperatorToString(SqlEqualityOperator sqlOp, bool isInverted)
    {
      switch (sqlOp)
      {
        case SqlEqualityOperator.Equal:
        case SqlEqualityOperator.Contains:
          return isInverted ? " <> " : " = ";
        case SqlEqualityOperator.Less:
          return isInverted ? " >= " : " < ";
        case SqlEqualityOperator.Greater:
          return isInverted ? " <= " : " > ";
        case SqlEqualityOperator.LessOrEqual:
          return isInverted ? " > " : " <= ";
        case SqlEqualityOperator.GreaterOrEqual:
          return isInverted ? " < " : " >= ";
        default:
          return " ";
      }
    }

    /// <summary>
    /// Known keys map to translated Today, Yesterday and This Month labels. Any other key has its
    /// first five characters removed, and the remainder is shown between the translated Previous
    /// and days words.
    /// </summary>
    private static string TimeKeyToString(string field, object value)
    {
      switch (value.ToString())
      {
        case "TODAY":
          return $"{field}: {"Today".Translate(2911)}";
        case "YESTERDAY":
          return $"{field}: {"Yesterday".Translate(2921)}";
        case "MONTH":
          return $"{field}: {"This Month".Translate(9882)}";
        default:
          return $"{field}: {"Previous".Translate(5537)} {value.ToString().Remove(0, 5)} {"days".Translate(786)}";
      }
    }
  }
}
