/*
 * Enumerates history report tree items and exposes a command that views a given item's events. It
 * is IDisposable, so whoever owns it must dispose it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation.History.ViewModels
{
    internal interface IHistoryReportTreeViewModel : IEnumerable<HistoryReportTreeItemViewModel>, IEnumerable,
                                                      IDisposable
    {
        DelegateCommand<HistoryReportTreeItemViewModel> ViewEventsCommand { get; }
    }
}
