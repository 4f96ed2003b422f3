/*
 * Gives the history views one entry point to the history database and the shared data cache. It
 * holds a single HistoryDB opened on a path, starting with the live history file. Saved queries,
 * column settings, the last filter, record counts and record fetches are forwarded to that
 * database. SetHistoryDbSource swaps in another file and raises DatabasePathChanged. Network,
 * screen, device icon and status-class lookups are answered from the data cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.History
{
    using Common;
    using Common.Db;
    using Database;

    internal sealed class HistoryDataAccessor
    {
        public HistoryDataAccessor(IMatrixFileSystem fileSystem, IMatrixDataCache matrixDataCache)
        {
            MatrixFileSystem = fileSystem;
            MatrixDataCache = matrixDataCache;
            // Opening the live file here means HistoryDb is set before any other member is used.
            SetHistoryDbSource(MatrixFileSystem.LiveData.HistoryDbFile);
        }

        /// <summary>
        /// Raised after the new database is already open, so handlers can query it immediately.
        /// </summary>
        public event EventHandler DatabasePathChanged;

        private HistoryDB HistoryDb { get; set; }

        private IMatrixDataCache MatrixDataCache { get; }

        private IMatrixFileSystem MatrixFileSystem { get; }

        public string DatabasePath { get; private set; }

        /// <summary>
        /// Case-insensitive, so the live path written with different casing still counts as live.
        /// </summary>
        public bool IsLiveDatabase => string.Equals(DatabasePath, MatrixFileSystem.LiveData.HistoryDbFile, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Each read goes to whichever database is currently open.
        /// </summary>
        public IEnumerable<HistoryQuery> SavedQueries => HistoryDb.GetHistoryQueries();

        public IEnumerable<HistoryColumn> ColumnSettings => HistoryDb.GetHistoryColumns();

        public string LastFilter
        {
            // Returns null when the parameter has never been stored.
            get => HistoryDb.GetHistoryParameter(HistoryParameter.Keys.LastFilter)?.Value;
            set => HistoryDb.WriteHistoryParameter(new HistoryParameter(HistoryParameter.Keys.LastFilter, value));
        }

        public HistoryQuery WriteQuery(HistoryQuery query)
        {
            return HistoryDb.WriteHistoryQuery(query);
        }

        public HistoryQuery GetQuery(int id)
        {
            return HistoryDb.GetHistoryQuery(id);
        }

        public HistoryColumn GetColumn(string id)
        {
            return HistoryDb.GetHistoryColumn(id);
        }

        public void Delete(HistoryQuery query)
        {
            HistoryDb.DeleteHistoryQuery(query);
        }

        public void SaveColumnSettings(IEnumerable<HistoryColumn> columns)
        {
            HistoryDb.WriteHistoryColumns(columns);
        }

        /// <summary>
        /// Order matters: the path is set first, the previous database is disposed, the new one is
        /// opened, and only then are listeners told.
        /// </summary>
        public void SetHistoryDbSource(string path)
        {
            DatabasePath = path;
            HistoryDb?.Dispose();
            HistoryDb = new HistoryDB(path);
            DatabasePathChanged?.Invoke(this, EventArgs.Empty);
        }

        public IReadOnlyCollection<int> GetSortedSequenceNumbers(string whereClause, string sortField, bool ascending)
        {
            return HistoryDb.GetSortedSequenceNumbers(whereClause, sortField, ascending);
        }

        public IReadOnlyCollection<HistoryRecord> GetRecords(string whereClause, IEnumerable<int> sequenceNumbers, ICancelled token)
        {
            return HistoryDb.GetHistoryRecords(whereClause, sequenceNumbers, token);
        }

        /// <summary>
        /// Looks up by the record's network number, node address and point address, ordered or
        /// filtered by the given time field name.
        /// </summary>
        public DeviceHistory GetDeviceHistory(HistoryRecordViewModel record, string timeField)
        {
            return HistoryDb.GetDeviceHistory(record.NetNum, record.NodeAddress, record.PointAddress, timeField);
        }

        public int GetHistoryRecordCount(string whereClause)
        {
            return HistoryDb.GetRecordCount(whereClause);
        }

        public IEnumerable<INetwork> GetNetworks()
        {
            return MatrixDataCache.Networks;
        }

        public IScreen GetRootScreen()
        {
            return MatrixDataCache.GetScreen(DbScreen.HomeScreenId);
        }

        public string GetDeviceIcon(int networkId, string nodeAddress, string deviceAddress)
        {
            // Uses the device's first icon; null when the device is not in the cache or has no
            // icons.
            var previewIcon = MatrixDataCache.GetDevice(Device.GetKey(networkId, nodeAddress, deviceAddress))?.Icons.FirstOrDefault();
            // Resolves the icon through the file system, or returns null when there is no icon.
            return previewIcon != null ? MatrixFileSystem.GetIconFileOrDefault(previewIcon) : null;
        }

        public IEnumerable<StatusClass> GetStatusClasses()
        {
            return MatrixDataCache.StatusClasses;
        }
    }
}
