/*
 * Base for a condition on one field that may be inverted. Subclasses render the condition through
 * ToString and use ToSqlValue for literals.
 */
using System.Globalization;

namespace Matrix.Workstation.History
{
  internal abstract class SqlPredicate
  {
    #region Properties
    public string Field { get; }

    public bool IsInverted { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    protected SqlPredicate(string field, bool isInverted)
    {
      Field = field;
      IsInverted = isInverted;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Strings are quoted with inner apostrophes doubled, so it's becomes 'it''s'. Dates are
    /// wrapped in # in invariant format, the form the query parser reads back.
    /// </summary>
    protected static string ToSqlValue(object value)
    {
      if (value is string @string)
      {
        return $"'{@string.Replace("'", "''")}'";
      }

      if (value is System.DateTime dateTime)
      {
        return $"#{dateTime.ToString(CultureInfo.InvariantCulture)}#";
      }

      if (value is bool boolean)
      {
        return boolean.ToString(CultureInfo.InvariantCulture);
      }

      return value.ToString();
    }
    #endregion

    #region Public Methods
    public abstract override string ToString();
    #endregion
  }
}
