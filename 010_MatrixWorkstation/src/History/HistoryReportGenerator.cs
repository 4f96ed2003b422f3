/*
 * Builds a HistoryReport in two phases. First it creates zeroed statistics trees from the
 * accessor's networks, screens and status classes. Then it scans the history rows once, adding
 * each row to its device and status class. Each device object sits in both the network tree and
 * the screen tree, so one increment shows up in both. Cancellation ends the scan early, and the
 * database is still closed and a partial report returned.
 */
namespace Matrix.Workstation.History {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Common;
    using Common.Db;
    using Workstation;


    internal sealed class HistoryReportGenerator {
        public HistoryReportGenerator(HistoryDataAccessor db, IDatabase historyDb) 
        {
            HistoryDataAccessor = db;
            HistoryDb = historyDb;
        }


        HistoryDataAccessor HistoryDataAccessor { get; }


        IDatabase HistoryDb { get; }


        public HistoryReport GetReport(HistoryReportConfiguration configuration, System.Threading.CancellationToken token, IProgressReporter progressMonitor = null)
        {
            var networkStatistics = BuildNetworkTree().ToList();
            // Devices are indexed by their composite key. ToDictionary throws if two devices share
            // the same network, node and device address.
            var deviceStatistics = networkStatistics
                .SelectMany(network => network.Nodes)
                .SelectMany(node => node.Devices)
                .ToDictionary(device => device.Key);

            var screenStatistics = BuildScreenTree().ToList();            
            // Maps each screen id to its object for the linking step below. ToDictionary throws on
            // a duplicate screen id.
            var screenStatisticsById = screenStatistics.ToDictionary(screen => screen.Id);

            // Adds each device to every screen it appears on. Ids with no matching screen are
            // skipped by the null-conditional call.
            foreach (var device in deviceStatistics.Values) {
                foreach (int screenId in device.ScreenIds) {         
                   screenStatisticsById.GetValueOrDefault(screenId)?.Devices.Add(device);
                }
            }

            var statusClassStatistics = BuildStatusClassList().ToList();
            var statusClassStatisticsByName = statusClassStatistics.ToDictionary(sc => sc.Name);

            // A filter is built only when both start and end are set. A start with no end leaves
            // the filter empty, and the whole table is scanned.
            string timeFilter = string.Empty;
            if (configuration.StartTime.HasValue) {
                if (configuration.EndTime.HasValue) {
                    // The dates are written with the invariant culture inside # delimiters, the
                    // date literal form of Access SQL. This keeps the query text the same whatever
                    // the machine's regional settings are.
                    timeFilter = string.Format(
                        " WHERE [{0}] >= #{1}# AND [{2}] <= #{3}#",
                        configuration.TimeField,
                        configuration.StartTime.Value.ToString(CultureInfo.InvariantCulture),
                        configuration.TimeField,
                        configuration.EndTime.Value.ToString(CultureInfo.InvariantCulture));
                }
            }

            // The time field is the fourth selected column, which is why rows later read it by
            // index 3.
            string sql1 = string.Format(
                "SELECT {0}, {1}, {2}, {3}, {4}, {5} FROM [History] {6}",
                HistoryDB.HistoryTable.NetNum,
                HistoryDB.HistoryTable.NodeAddr,
                HistoryDB.HistoryTable.PointAddr,
                configuration.TimeField,
                HistoryDB.HistoryTable.StatusClass,
                HistoryDB.HistoryTable.Screen,
                timeFilter);

            // Uses the same filter so that the count matches the rows scanned. This count is the
            // denominator for progress.
            string sql2 = string.Format("SELECT COUNT({0}) FROM [History] {1}", HistoryDB.HistoryTable.SeqNum, timeFilter);

            HistoryDb.Open();

            int count;
            using (var rs2 = HistoryDb.GetRecordset(sql2)) {
                // An empty result counts as 0, and a count of 0 turns off the progress updates
                // below.
                count = rs2.IsEof ? 0 : (int)rs2[0];
            }

            int counter = 0;
            using (var rs = HistoryDb.GetRecordset(sql1)) {
                while (!rs.IsEof && !token.IsCancellationRequested) {
                    // Only rows whose status class is in the configured set add to device counts.
                    // Rows whose key matches no known device are ignored.
                    if (configuration.StatusClasses.Contains(rs[HistoryDB.HistoryTable.StatusClass])) {
                        string key = HistoryReport.Device.GetKey(
                            (int) rs[HistoryDB.HistoryTable.NetNum],
                            rs[HistoryDB.HistoryTable.NodeAddr].ToString(),
                            rs[HistoryDB.HistoryTable.PointAddr].ToString());

                        if (deviceStatistics.GetValueOrDefault(key) is { } deviceStatistic) {
                            deviceStatistic.EventCount++;
                            // Max over the two nullable values skips a null current value. So the
                            // first event sets the date and each later one keeps the latest.
                            deviceStatistic.MostRecentEvent = new[] { deviceStatistic.MostRecentEvent, (DateTime)rs[3] }.Max();
                        }
                    }

                    // Status-class counts do not use the configured set. Every row whose class is
                    // known to the accessor is counted, whether or not it was selected.
                    if (statusClassStatisticsByName.GetValueOrDefault(rs[HistoryDB.HistoryTable.StatusClass].ToString()) is { } statusClassStatistic) {
                        statusClassStatistic.EventCount++;
                        statusClassStatistic.MostRecentEvent = new[] { statusClassStatistic.MostRecentEvent, (DateTime)rs[3] }.Max();
                    }

                    if (count > 0 && progressMonitor != null) {
                        // The counter increases after the percentage is computed. For 200 rows the
                        // first row reports 0 and the last reports (100*199)/200 = 99.5, truncated
                        // to 99.
                        progressMonitor.SetProgress((int) ((100D * counter++) / count));
                    }

                    rs.MoveNext();
                }
            }

            HistoryDb.Close();

            // The root screen is the one without a parent. The top-ten device list is a deferred
            // query, so it is ordered and cut only when the report enumerates it.
            return new HistoryReport(networkStatistics, screenStatistics.FirstOrDefault(s => s.Parent == null), statusClassStatistics, deviceStatistics.Values.OrderByDescending(device => device.EventCount).Take(10));
        }


        IEnumerable<HistoryReport.Network> BuildNetworkTree()
        {
            foreach (var ipcNetwork in HistoryDataAccessor.GetNetworks()) {
                var network = new HistoryReport.Network(ipcNetwork.Address, ipcNetwork.Name);
                foreach (var ipcNode in ipcNetwork.Nodes) {
                    var node = new HistoryReport.Node(ipcNode.Address, ipcNode.Description, network);
                    network.Nodes.Add(node);
                    foreach (var ipcDevice in ipcNode.Devices) {
                        var device = new HistoryReport.Device(
                            ipcDevice.Address,
                            ipcDevice.Icons.SelectMany(i => i.Screens).GroupBy(si => si.Screen.Id).Select(g => g.Key),
                            node) {
                            Description = ipcDevice.Description};

                        node.Devices.Add(device);
                    }
                }
                // Each network is yielded only after all its nodes and devices are built.
                // GetReport forces the whole sequence with ToList before indexing it.
                yield return network;
            }
        }


        /// <summary>
        /// The screens are built once and materialized, so the id lookup and the root search in
        /// GetReport work on the same objects.
        /// </summary>
        IEnumerable<HistoryReport.Screen> BuildScreenTree() => new HistoryReport.Screen(HistoryDataAccessor.GetRootScreen(), null).Flatten(s => s.Screens).ToList();


        IEnumerable<HistoryReport.StatusClass> BuildStatusClassList() => HistoryDataAccessor.GetStatusClasses().Select(sc => new HistoryReport.StatusClass(sc.Name));
    }
}
