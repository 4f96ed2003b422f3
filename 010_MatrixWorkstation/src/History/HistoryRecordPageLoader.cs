/*
 * Serves fixed windows of history records for a virtual list. The first LoadRange fetches and
 * caches the full sorted list of sequence numbers that match the query. Every call then slices
 * that list by the requested index range and fetches only those records. Each result carries the
 * records, their start index and the total count.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
  /// <summary>
  /// One slice of a larger result: the items copied into a read-only list, the position of the
  /// first item, and the size of the whole result.
  /// </summary>
  internal sealed class ListPage<T>
  {
    #region Properties
    public int Index { get; }

    public int TotalCount { get; }

    public System.Collections.ObjectModel.ReadOnlyCollection<T> Items { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public ListPage(IEnumerable<T> items, int index, int totalCount)
    {
      Items = new System.Collections.ObjectModel.ReadOnlyCollection<T>(items.ToList());
      Index = index;
      TotalCount = totalCount;
    }
    #endregion
  }

  internal sealed class HistoryRecordPageLoader
  {
    #region Properties
    private HistoryDataAccessor HistoryDataAccessor { get; }

    public SqlQueryCommand SqlQueryCommand { get; }

    private IReadOnlyCollection<int> SequenceNumbers { get; set; }

    private int OverallCount { get; set; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public HistoryRecordPageLoader(HistoryDataAccessor historyDataAccessor, SqlQueryCommand sqlQuery)
    {
      HistoryDataAccessor = historyDataAccessor;
      SqlQueryCommand = sqlQuery;
    }
    #endregion

    #region Public Methods
    public ListPage<HistoryRecord> LoadRange(Range<int> range, ICancelled token)
    {
      // we will make a sql query to get all the items in the time range if not done yet
      if (SequenceNumbers == null)
      {
        // Only the first sort order is used; without one, rows are sorted by sequence number,
        // descending.
        var sortOrder = SqlQueryCommand.Orders.FirstOrDefault() ??
          new SqlSortOrder(HistoryDB.HistoryTable.SeqNum, false);
        // Runs once per loader and every later call reuses these numbers, so rows added afterwards
        // do not appear in this loader's pages.
        SequenceNumbers = HistoryDataAccessor.GetSortedSequenceNumbers(SqlQueryCommand.GetWhereClause(), sortOrder.Field, sortOrder.IsAscending);
        OverallCount = SequenceNumbers.Count;
      }

      // The range is inclusive: Minimum 20 and Maximum 29 skip 20 and take 10, and a range past
      // the end yields fewer items or none.
      var items = SequenceNumbers.Skip(range.Minimum).Take(range.Maximum - range.Minimum + 1).ToList();
      return new ListPage<HistoryRecord>(HistoryDataAccessor.GetRecords(SqlQueryCommand.GetWhereClause(), items, token), range.Minimum, OverallCount);
    }
    #endregion
  }
}
