/*
 * Models a SELECT over one table as editable lists of predicates and sort orders, and renders it
 * back to SQL text. Predicates are joined with AND, each wrapped in parentheses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Matrix.Workstation.History
{
  internal sealed class SqlQueryCommand
  {
    #region Properties
    public string Table { get; }

    public ICollection<SqlPredicate> Predicates { get; } = new List<SqlPredicate>();

    public ICollection<SqlSortOrder> Orders { get; } = new List<SqlSortOrder>();
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public SqlQueryCommand(string table)
    {
      Table = table;
    }

    /// <summary>
    /// Copies both lists, but the predicate and sort-order objects are shared with the source.
    /// </summary>
    public SqlQueryCommand(SqlQueryCommand clone) : this(clone.Table)
    {
      clone.Predicates.ForEach(predicate => Predicates.Add(predicate));
      clone.Orders.ForEach(order => Orders.Add(order));
    }
    #endregion

    #region Public Methods
    public override string ToString()
    {
      var predicates = Predicates.ToList();
      var sqlCommand = new StringBuilder($"SELECT * FROM [{Table}]");

      // query
      if (predicates.Count > 0)
      {
        sqlCommand.Append(" WHERE ").Append(GetWhereClause());
      }

      // order
      if (Orders.Count > 0)
      {
        sqlCommand.Append(" ORDER BY ");
        foreach (var order in Orders)
        {
          sqlCommand.Append("[")
                    .Append(order.Field)
                    .Append("] ")
                    .Append(order.IsAscending ? "ASC" : "DESC")
                    .Append(", ");
        }
        // Drops the ", " after the last entry, giving for example "ORDER BY [A] ASC, [B] DESC".
        sqlCommand.Remove(sqlCommand.Length - 2, 2);
      }

      return sqlCommand.ToString();
    }

    /// <summary>
    /// Two predicates give "(A = 1) AND (B &gt; 2)"; no predicates give an empty string.
    /// </summary>
    public string GetWhereClause() =>
      string.Join(" AND ", Predicates.Select(predicate => $"({predicate.ToString()})"));
    #endregion
  }
}
