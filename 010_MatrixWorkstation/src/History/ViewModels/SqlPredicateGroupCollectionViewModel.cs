/*
 * Groups the predicates of a SQL query into filter groups for a tree display.
 * UpdateAppliedFilterTree rebuilds the whole collection from the query and classifies each
 * predicate by its database field. RemovePredicate drops an entry from its group and removes the
 * group once it would be left empty.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using Matrix.Common;
  using Matrix.Common.Db;

  internal sealed class SqlPredicateGroupCollectionViewModel : ObservableCollection<SqlPredicateGroupViewModel>
  {
    public SqlPredicateGroupCollectionViewModel(HistoryDataAccessor historyDataAccessor)
    {
      HistoryDataAccessor = historyDataAccessor;
    }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    /// <summary>
    /// Groups appear in order of first use. For example, predicates on TimeLocal, PointAddr and
    /// TimeUtc give a TimeDate group holding two predicates, followed by a Device group holding
    /// one.
    /// </summary>
    public void UpdateAppliedFilterTree(SqlQueryCommand sql)
    {
      Clear();
      foreach (var predicate in sql.Predicates)
      {
        GetOrAddGroup(predicate).Predicates.Add(new SqlPredicateViewModel(predicate, HistoryDataAccessor));
      }
    }

    private SqlPredicateGroupViewModel GetOrAddGroup(SqlPredicate predicate)
    {
      var filterGroup = GetGroupFromDbField(predicate.Field);
      var result = this.FirstOrDefault(x => x.Id == filterGroup);
      if (result == null)
      {
        result = new SqlPredicateGroupViewModel(filterGroup);
        Add(result);
      }

      return result;
    }

    public void RemovePredicate(SqlPredicateViewModel predicate)
    {
      // First throws when no group holds the predicate. A group with a single entry is removed
      // whole instead of being left empty.
      var fg = this.First(x => x.Predicates.Contains(predicate));
      if (fg.Predicates.Count < 2)
      {
        Remove(fg);
      }
      else
      {
        fg.Predicates.Remove(predicate);
      }
    }

    /// <summary>
    /// Time fields map to TimeDate, the screen field maps to Screen, and network, node and point
    /// fields map to Device; any other field falls through to Event.
    /// </summary>
    private static HistoryFilterGroup GetGroupFromDbField(string dbField)
    {
      if (dbField.In(HistoryDB.HistoryTable.TimeLocal, HistoryDB.HistoryTable.TimeUtc, HistoryDB.HistoryTable.ReceiveTime))
      {
        return HistoryFilterGroup.TimeDate;
      }

      if (dbField.In(HistoryDB.HistoryTable.Screen))
      {
        return HistoryFilterGroup.Screen;
      }

      if (dbField.In(
            HistoryDB.HistoryTable.NetNum,
            HistoryDB.HistoryTable.NetAlias,
            HistoryDB.HistoryTable.NodeAlias,
            HistoryDB.HistoryTable.NodeAddr,
            HistoryDB.HistoryTable.PointAddr,
            HistoryDB.HistoryTable.NodeType,
            HistoryDB.HistoryTable.PointDesc,
            HistoryDB.HistoryTable.PointType,
            HistoryDB.HistoryTable.PointAlias))
      {
        return HistoryFilterGroup.Device;
      }

      return HistoryFilterGroup.Event;
    }
  }
}
