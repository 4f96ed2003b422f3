/*
 * An inclusive BETWEEN condition on a field with a minimum and a maximum, rendered through
 * ToSqlValue and prefixed with NOT when inverted. Equality covers the field, inversion and both
 * bounds, like the hash code, so duplicate ranges can be detected.
 */
using Matrix.Common;

namespace Matrix.Workstation.History
{
  internal sealed class SqlRangePredicate : SqlPredicate
  {
    #region Properties
    public object MinimumValue { get; }

    public object MaximumValue { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public SqlRangePredicate(string field, object minimumValue, object maximumValue, bool isInverted = false)
      : base(field, isInverted)
    {
      MinimumValue = minimumValue;
      MaximumValue = maximumValue;
    }
    #endregion

    #region Public Methods
    public override string ToString()
    {
      var inverted = IsInverted ? "NOT " : "";
      return $"{Field} {inverted} BETWEEN {ToSqlValue(MinimumValue)} AND {ToSqlValue(MaximumValue)}";
    }

    public override bool Equals(object obj)
    {
      var predicate = obj as SqlRangePredicate;
      // Bounds are compared with Equals, so the int 5 and the string "5" count as different.
      return predicate != null && predicate.Field == Field && predicate.IsInverted == IsInverted &&
             predicate.MinimumValue.Equals(MinimumValue) && predicate.MaximumValue.Equals(MaximumValue);
    }

    public override int GetHashCode() => HashCode.Create(Field, IsInverted, MinimumValue, MaximumValue);
    #endregion
  }
}
