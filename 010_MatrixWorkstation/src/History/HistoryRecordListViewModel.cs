/*
 * Observable collection holding a window of history records for a virtualized list. Setting Range
 * to the visible rows asks VirtualList for a padded block, but only when the block already
 * requested does not cover those rows. LoadList, the load callback, replaces the contents on the
 * UI thread and restores Current. Assigning a new VirtualList disposes the old one and re-requests
 * the last requested range, or 0..0.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Infragistics.Collections;
using Prism.Mvvm;

namespace Matrix.Workstation.History
{
    using Database;
    using Common;

    internal sealed class HistoryRecordListViewModel : ObservableCollectionExtended<HistoryRecordViewModel>
    {
        private HistoryRecordViewModel _current;
        private Range<int> _range;
        private Range<int> _requestedRange;
        /// <summary>
        /// Starts signalled, so one Range setter enters at a time and the finally block lets the
        /// next one in.
        /// </summary>
        private readonly AutoResetEvent RangeWaitHandle =
            new AutoResetEvent(true);

        private HistoryRecordViewModelVirtualList _virtualList;
        private bool _isLoading;

        public HistoryRecordViewModelVirtualList VirtualList
        {
            get => _virtualList;
            set
            {
                _virtualList?.Dispose();
                _virtualList = value;
                var range = _requestedRange;
                // Clearing the requested block makes the Range assignment below always trigger a
                // load from the new list.
                _requestedRange = null;
                Range = range ?? new Range<int>(0, 0);
            }
        }

        public HistoryRecordViewModel Current
        {
            get => _current;
            set => ObjectExtensions.SetField(ref _current, value, () => OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Current")));
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => ObjectExtensions.SetField(ref _isLoading, value, () => OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("IsLoading")));
        }

        public Range<int> Range
        {
            get => _range;
            set
            {
                // Without a list the value is dropped and _range keeps its old value.
                if (VirtualList == null)
                    return;

                RangeWaitHandle.WaitOne();
                try
                {
                    _range = value;

                    if (!(_requestedRange?.Contains(_range) ?? false))
                    {
                        // Pads 100 rows before and at least 500 rows in total. Visible 250..270
                        // requests 150..650, and visible 30..40 requests 0..500.
                        var min = (int)Math.Max(0, value.Minimum - 100);
                        _requestedRange = new Range<int>(min, Math.Max(value.Maximum, min + 500));
                        IsLoading = true;
                        VirtualList.LoadRange(_requestedRange, LoadList);
                    }
                }
                finally
                {
                    RangeWaitHandle.Set();
                }
            }
        }

        private void LoadList(System.Collections.Generic.IReadOnlyCollection<HistoryRecordViewModel> records, ICancelled token)
        {
            // Cleared even when the result is discarded, so the loading flag does not stick.
            IsLoading = false;
            if (records != null && !token.IsCancelled)
            {
                // Attention: This has to be delegated to UI!
                System.Windows.Application.Current.InvokeUiIdle(() =>
                {
                    // Checked again because cancellation can happen after the work is queued but
                    // before it runs.
                    if (token.IsCancelled)
                        return;

                    // BeginUpdate/EndUpdate batch the clear and add into one update for the bound
                    // list.
                    BeginUpdate();
                    try
                    {
                        Clear();
                        AddRange(records);
                    }
                    finally
                    {
                        EndUpdate();
                    }

                    // Keeps the selection on the same SeqNo if it is in the new block, otherwise
                    // takes the first record with a non-zero SeqNo, or null if none. A SeqNo of 0
                    // counts as no selection.
                    var currentSeq = Current?.SeqNo ?? 0;
                    var current = records.FirstOrDefault(r => currentSeq != 0 && r.SeqNo == currentSeq) ??
                        records.FirstOrDefault(r => r.SeqNo != 0);
                    Current = current;
                });
            }
        }
    }
}
