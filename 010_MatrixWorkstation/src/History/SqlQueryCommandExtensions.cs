/*
 * Helpers that edit a query's predicates without adding duplicates, and that parse query text into
 * a query object. Duplicates are detected through each predicate's own Equals.
 */
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
  internal static class SqlQueryCommandExtensions
  {
    #region Extensions
    public static void RemovePredicatesWithField(this SqlQueryCommand source, string field)
    {
      // ToList takes a snapshot of the matches first, because removing from the collection while
      // enumerating it would fail.
      foreach (var predicate in source.Predicates.Where(p => p.Field == field).ToList())
      {
        source.Predicates.Remove(predicate);
      }
    }

    public static bool HasPredicate(this SqlQueryCommand source, SqlPredicate predicate)
    {
      return source.Predicates.Any(p => p.Equals(predicate));
    }

    public static bool TryAdd(this SqlQueryCommand source, SqlPredicate predicate)
    {
      if (!source.HasPredicate(predicate))
      {
        source.Predicates.Add(predicate);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The network filter is always added, and node and device only when not null. Returns true
    /// when at least one predicate was new: an existing network with a new node gives true.
    /// </summary>
    public static bool AddDeviceFilter(this SqlQueryCommand source, int network, string node, string device)
    {
      var result = source.TryAdd(new SqlEqualityPredicate(HistoryDB.HistoryTable.NetNum, SqlEqualityOperator.Equal, network));
      if (node != null)
      {
        result |= source.TryAdd(new SqlEqualityPredicate(HistoryDB.HistoryTable.NodeAddr, SqlEqualityOperator.Equal, node));
      }
      if (device != null)
      {
        result |= source.TryAdd(new SqlEqualityPredicate(HistoryDB.HistoryTable.PointAddr, SqlEqualityOperator.Equal, device));
      }

      return result;
    }

    /// <summary>
    /// Returns null on failure; exceptions are logged, and the parser itself also returns null for
    /// malformed text.
    /// </summary>
    public static SqlQueryCommand ToSqlQueryCommand(this string source)
    {
      try
      {
        return new SqlQueryCommandParser().Parse(source);
      }
      catch (System.Exception ex)
      {
        LoggerProvider.Current.Log(ex);
        return null;
      }
    }
    #endregion
  }
}
