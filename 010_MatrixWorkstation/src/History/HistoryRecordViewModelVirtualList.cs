using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History.Database;

namespace Matrix.Workstation.History
{
  /// <summary>
  /// A list sized to the full result count whose slots hold Empty until their page is loaded in the
  /// background.
  /// </summary>
  internal sealed class HistoryRecordViewModelVirtualList : IDisposable
  {
    #region Properties
    // this is the live "CACHED" version of the collection we have on the database collection, the collection is used to populate this collection lazily
    //      i.e. until requested, it will contain nothing
    private HistoryRecordViewModel[] List { get; set; } = new HistoryRecordViewModel[0];

    private object CurrentRequestLock { get; } = new object();

    private object ListLock { get; } = new object();

    private HistoryRecordPageLoader PageLoader { get; }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    private Lazy<Dictionary<string, StatusClass>> StatusClasses { get; }

    private PageRequest CurrentRequest { get; set; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public HistoryRecordViewModelVirtualList(HistoryDataAccessor historyDataAccessor, SqlQueryCommand sql)
    {
      PageLoader = new HistoryRecordPageLoader(historyDataAccessor, sql);
      HistoryDataAccessor = historyDataAccessor;
      StatusClasses = new Lazy<Dictionary<string, StatusClass>>(() => HistoryDataAccessor
        .GetStatusClasses()
        .ToDictionary(sc => sc.Name, StringComparer.Ordinal));
    }

    ~HistoryRecordViewModelVirtualList()
    {
      CurrentRequest?.Dispose();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Only one request is live at a time; a new range that the current one does not cover cancels
    /// it.
    /// </summary>
    public void LoadRange(Range<int> range, Action<IReadOnlyCollection<HistoryRecordViewModel>, ICancelled> loadList)
    {
      // have we already been requested to expand this range?
      lock (CurrentRequestLock)
      {
        // return null if the range match the range of the current request
        if (CurrentRequest?.Range.Contains(range) == true)
        {
          // Null items tell the caller that the range is already being loaded.
          loadList(null, new EmptyCancelled());
          return;
        }

        // cancel this request, and start a new one
        CurrentRequest?.Dispose();

        // Runs on a background thread, so the callback is invoked off the UI thread.
        CurrentRequest = PageRequest.Create(range, cancelled =>
        {
          LoadPage(range, cancelled, items => loadList(items, cancelled));
        });
      }
    }

    private void LoadPage(Range<int> range, ICancelled cancelled, Action<IReadOnlyCollection<HistoryRecordViewModel>> loadList)
    {
      //load the page from the database
      var page = PageLoader.LoadRange(range, cancelled);

      // Checked both before and inside the lock, because a newer request may have cancelled this
      // one while it waited.
      if (cancelled.IsCancelled)
      {
        return;
      }

      lock (ListLock)
      {
        if (cancelled.IsCancelled)
        {
          return;
        }

        //resize the internal list if its size is different than the actual
        if (List.Length != page.TotalCount)
        {
          List = new HistoryRecordViewModel[page.TotalCount];
          for (int i = 0; i < page.TotalCount; i++)
            List[i] = HistoryRecordViewModel.Empty;
        }

        //load the items from the queries, against our _list, which is our cache
        for (int i = 0; i < page.Items.Count; i++)
        {
          if (cancelled.IsCancelled)
            break;

          var record = page.Items[i];

          if (record == null)
            continue;

          // An unknown status class gives a null entry instead of throwing.
          List[page.Index + i] = new HistoryRecordViewModel(record, StatusClasses.Value.GetValueOrDefault(record.StatusClass, null));
        }
      }

      //because this happens on a new thread, return a copy of our items, so they can't be changed while we load them,
      // a new range could cancel this request and make changes to the _list, whilst or when the ui is loading off the list.
      List<HistoryRecordViewModel> returnList;
      lock (ListLock)
      {
        // A snapshot is handed out so a newer request cannot change it while the caller reads it.
        returnList = List.ToList();
      }
      loadList(returnList);
    }

    public void Dispose()
    {
      lock (CurrentRequestLock)
      {
        CurrentRequest?.Dispose();
        CurrentRequest = null;
      }

      lock (ListLock)
      {
        List = new HistoryRecordViewModel[0];
      }

      GC.SuppressFinalize(this);
    }
    #endregion

    /// <summary>
    /// Cancelling just sets a flag that the running work polls; nothing is aborted.
    /// </summary>
    private sealed class PageRequest : IDisposable, ICancelled
    {
      #region Properties
      public Range<int> Range { get; }

      public bool IsCancelled { get; private set; }
      #endregion

      #region Constructors, Cloning, Destructor, Finalizer
      private PageRequest(Range<int> range)
      {
        Range = range;
      }
      #endregion

      #region Public Methods
      public static PageRequest Create(Range<int> range, Action<ICancelled> action)
      {
        var pageRequest = new PageRequest(range);
        TaskHelpers.Run(() =>
        {
          action(pageRequest);
        });
        return pageRequest;
      }

      public void Dispose()
      {
        IsCancelled = true;
      }
      #endregion
    }
  }
}
