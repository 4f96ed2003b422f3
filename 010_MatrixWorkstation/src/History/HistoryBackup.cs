/*
 * Copies the live history database into a day-stamped backup file and then empties it. This
 * happens on request or from a poll that runs every 300000 ms (five minutes). The poll backs up
 * when the configured day or month interval since LastHistoryBackup has passed, and once a day it
 * also backs up if the record count has reached 2,500,000. Database reads and the backup itself
 * run while holding HistoryWriter.Lock. The History pane is closed during the copy and reopened
 * afterwards if Close reported it open.
 */
using System;
using System.Globalization;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.History
{
    internal sealed class HistoryBackup : IDisposable
    {
        public HistoryBackup(IMatrixFileSystem fileSystem, HistoryDB historyDb, WorkstationData workstationData, SystemLogger systemLogger, ModularView modularView)
        {
            this.FileSystem = fileSystem;
            this.HistoryDb = historyDb;
            this.WorkstationData = workstationData;
            this.SystemLogger = systemLogger;
            this.ModularView = modularView;
            // Polling starts as soon as the object is built; Dispose stops it.
            AutomaticBackupTask = TaskHelpers.Poll(PollBackup, 300000);
        }

        private IMatrixFileSystem FileSystem { get; }

        private SystemLogger SystemLogger { get; }

        private HistoryDB HistoryDb { get; }

        private WorkstationData WorkstationData { get; }

        private ModularView ModularView { get; }

        /// <summary>
        /// Holds a date only, with no time. It is null until the first poll, so the first poll
        /// always runs the record-count check.
        /// </summary>
        private DateTime? LastBackupCheck { get; set; }

        private IDisposable AutomaticBackupTask { get; }

        public void Dispose()
        {
            this.AutomaticBackupTask.Dispose();
        }

        private void PollBackup()
        {
            // Raised History Backup at Interval
            if (this.WorkstationData.HistoryBackupInterval > 0)
            {
                DateTime nextBackupTime;
                // Example: interval 3, last backup May 14. Because 12 % 3 == 0, yearIntMod =
                // (5-1)/3 = 1, giving January 14 plus 3 months = April 14, then plus 3 = July 14,
                // so the next backup is July 1 (quarter boundaries). With interval 5, which does
                // not divide 12, May 14 becomes October 14, and the next backup is October 1.
                if (this.WorkstationData.HistoryBackupUnit == HistoryBackupUnit.Month)
                {
                    var newInterval = this.WorkstationData.LastHistoryBackup.ToLocalTime();
                    if (12 % this.WorkstationData.HistoryBackupInterval == 0)
                    {
                        //back up to the next whole year interval
                        var yearIntMod = (newInterval.Month - 1) / this.WorkstationData.HistoryBackupInterval;
                        newInterval = newInterval.AddMonths(1 - newInterval.Month).AddMonths(this.WorkstationData.HistoryBackupInterval * yearIntMod);
                    }
                    var newIntervalToUse = newInterval.AddMonths(this.WorkstationData.HistoryBackupInterval);
                    nextBackupTime = new DateTime(newIntervalToUse.Year, newIntervalToUse.Month, 1).Date;
                }
                else
                {
                    // Example: interval 7 and a last backup on the 1st at 23:00 local time gives
                    // midnight on the 8th.
                    nextBackupTime = this.WorkstationData.LastHistoryBackup.ToLocalTime().AddDays(this.WorkstationData.HistoryBackupInterval).Date;
                }
                // LastHistoryBackup is stored as UTC and converted to local time before comparing with the local date.
                if (DateTime.Now.Date >= nextBackupTime)
                {
                    this.BackupHistoryFile(GetBackupFilePath(this.FileSystem));
                    this.SystemLogger.Log("History backup is complete.  The current history file is now blank.".Translate(4907));
                }
            }

            // A check stored for day D comes due at midnight starting day D+1, so the count is
            // read at most once per calendar day.
            if (this.LastBackupCheck == null || DateTime.Now >= this.LastBackupCheck.Value.AddHours(24).Date)
            {
                this.LastBackupCheck = DateTime.Now.Date;

                int recordCount;
                // Taking the shared lock keeps the count from being read while a write or backup
                // holds it.
                HistoryWriter.Lock.WaitOne();
                try
                {
                    recordCount = this.HistoryDb.GetRecordCount();
                }
                finally
                {
                    HistoryWriter.Lock.ReleaseMutex();
                }

                // This runs after the interval backup, so if that backup just emptied the file,
                // the count seen here is low.
                if (recordCount >= 2500000)
                {
                    this.BackupHistoryFile(GetBackupFilePath(this.FileSystem));
                    this.SystemLogger.Log("History was automatically backed up at %1 entries.".Translate(10799, recordCount.ToString(CultureInfo.CurrentCulture)));
                }
            }
        }

        public void Backup()
        {
            this.BackupHistoryFile(GetBackupFilePath(this.FileSystem));
            this.SystemLogger.Log("History backup is complete.  The current history file is now blank.".Translate(4907));
        }

        private void BackupHistoryFile(string backupFilePath)
        {
            HistoryWriter.Lock.WaitOne();
            try
            {
                var isOpen = false;
                // Dispatcher.Invoke runs this synchronously on the UI thread. isOpen takes Close's
                // return value, which decides whether the pane is shown again below.
                System.Windows.Application.Current.Dispatcher.Invoke(() => { return isOpen = this.ModularView.Close("History"); });

                // Order matters: the records are copied to the backup before DeleteAllRecords
                // erases them. The timestamp is stored in UTC.
                this.FileSystem.CopyFile(this.FileSystem.LiveData.HistoryDbFile, backupFilePath);
                this.WorkstationData.LastHistoryBackup = DateTime.UtcNow;
                this.HistoryDb.DeleteAllRecords();
                // Compacting runs after the delete.
                this.HistoryDb.CompactAndRepair();

                if (isOpen)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => { this.ModularView.AddOrShow("History"); });
                }
            }
            finally
            {
                HistoryWriter.Lock.ReleaseMutex();
            }
        }

        public static string GetBackupFilePath(IMatrixFileSystem fileSystem)
        {
            // The name is the local date in yyyyMMdd format with a .HIS extension, passed through
            // GetUniqueFilePath. The method is static so callers can get a path without an
            // instance.
            return fileSystem.LiveData.Workstation.GetUniqueFilePath(string.Format("{0:yyyyMMdd}.HIS", DateTime.Now));
        }
    }
}
