/*
 * A single comparison of a field against a value, rendered as a SQL condition. Inversion is folded
 * into the operator rather than written as NOT, so an inverted Greater becomes "<=". Contains
 * wraps the value in % and uses LIKE. Equals and GetHashCode compare the field, inversion, value
 * and operator, which lets a query spot duplicate predicates.
 */
using Matrix.Common;

namespace Matrix.Workstation.History
{
  internal sealed class SqlEqualityPredicate : SqlPredicate
  {
    #region Properties
    public SqlEqualityOperator Operator { get; }

    public object Value { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public SqlEqualityPredicate(string field, SqlEqualityOperator @operator, object value, bool isInverted = false)
      : base(field, isInverted)
    {
      Operator = @operator;
      Value = value;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// For example, field Name with Contains, value "ab" and inversion gives "Name NOT LIKE
    /// '%ab%'".
    /// </summary>
    public override string ToString() =>
      $"{Field} {ToOperatorSql(Operator, IsInverted)} {ToSqlValue(ToValueSql(Value, Operator))}";

    public override bool Equals(object obj)
    {
      var predicate = obj as SqlEqualityPredicate;
      return predicate != null && predicate.Field == Field && predicate.IsInverted == IsInverted &&
             predicate.Value.Equals(Value) && predicate.Operator == Operator;
    }

    public override int GetHashCode() => HashCode.Create(Field, IsInverted, Value, Operator);
    #endregion

    #region Private Static Methods
    /// <summary>
    /// For Contains the interpolation always yields a string, so ToSqlValue quotes even a numeric
    /// value.
    /// </summary>
    private static object ToValueSql(object value, SqlEqualityOperator @operator) =>
      @operator == SqlEqualityOperator.Contains ? $"%{value}%" : value;

    private static string ToOperatorSql(SqlEqualityOperator @operator, bool isInverted)
    {
      switch (@operator)
      {
        case SqlEqualityOperator.Contains:
          return isInverted ? "NOT LIKE" : "LIKE";
        case SqlEqualityOperator.Greater:
          return isInverted ? "<=" : ">";
        case SqlEqualityOperator.GreaterOrEqual:
          return isInverted ? "<" : ">=";
        case SqlEqualityOperator.Less:
          return isInverted ? ">=" : "<";
        case SqlEqualityOperator.LessOrEqual:
          return isInverted ? ">" : "<=";
        // Equal, and any other operator, maps to "=", or to "<>" when inverted.
        default:
          return isInverted ? "<>" : "=";
      }
    }
    #endregion
  }
}
