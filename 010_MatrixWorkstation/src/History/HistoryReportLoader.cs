/*
 * Loads a history report for a date range and a set of status classes while a progress window is
 * shown. Load creates a fresh cancellation source. It passes the history password only when the
 * database file is encrypted. It then runs HistoryReportGenerator inside
 * DialogService.ShowProgress. Cancel signals the source created by the most recent Load.
 */
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History.ViewModels;
using System;

namespace Matrix.Workstation.History
{
    internal sealed class HistoryReportLoader
    {
        public HistoryReportLoader(DialogService dialogService, HistoryDataAccessor historyDataAccessor)
        {
            this.DialogService = dialogService;
            this.HistoryDataAccessor = historyDataAccessor;
        }

        private HistoryDataAccessor HistoryDataAccessor { get; }
        private DialogService DialogService { get; }
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public HistoryReport Load(HistoryReportViewConfiguration configuration)
        {
            // Each call replaces the source, so Cancel reaches only the latest load. Before any
            // Load, the ?. in Cancel makes it do nothing.
            CancellationTokenSource =  new CancellationTokenSource();
            HistoryReport report = null;

            try
            {
                string strDbPwd = null;

                if (WorkstationDB.isDatabaseEncrypted(this.HistoryDataAccessor.DatabasePath))
                    strDbPwd = WorkstationDB.HistoryPwd;
                
                DialogService.ShowProgress(progressMonitor =>
                {
                    report = new HistoryReportGenerator(this.HistoryDataAccessor, new AdoDatabase(this.HistoryDataAccessor.DatabasePath, strDbPwd)).GetReport(
                        new HistoryReportConfiguration(HistoryDB.HistoryTable.TimeLocal, configuration.StartDate, configuration.EndDate,
                            configuration.StatusClasses), CancellationTokenSource.Token, progressMonitor);
                }, TranslatorExtensions.Translate("Loading...", 1160));
            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
            }
            
            // Stays null when an exception was caught and logged above.
            return report;
        }

        public void Cancel()
        {
            CancellationTokenSource?.Cancel();
        }
    }
}
