/*
 * Turns changes to the set of test-monitored nodes into local trouble events for the client. Each
 * node marked as monitored gets an off-normal trouble event, and these are reported to the client
 * in one batch. Each node not monitored gets a normal-state trouble event for each cached event
 * whose device description mentions both the node and its network. Both kinds use the workstation
 * device type, Status.Trouble and the text "network: node".
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Client;
    using Matrix.Workstation.ViewModels;

    internal static class TestMonitoringTroubleEventsGenerator
    {
        /// <summary>
        /// Set on every GenerateTroubleEvents call and kept between calls.
        /// </summary>
        private static MatrixDataCache DataCache
        {
            get;
            set;
        }

        public static void GenerateTroubleEvents(
            ClientLocalEventCache clientLocalEventCache,
            List<TestMonitoredNodeViewModel> modifiedCollection,
            MatrixDataCache cache)
        {
            DataCache = cache;
            // Where is lazy, so Count() and the later loops each enumerate modifiedCollection
            // again.
            var monitoredNodes = modifiedCollection.Where(n => n.IsMonitored);
            var nonMonitoredNodes = modifiedCollection.Where(n => !n.IsMonitored);

            // An empty group skips its step; e.g. a list with only unmonitored nodes never calls
            // ReportEventsToClient.
            if (monitoredNodes.Count() > 0)
            {
                CreateTroubleEventsForMonitoredNodes(monitoredNodes, clientLocalEventCache);
            }

            if (nonMonitoredNodes.Count() > 0)
            {
                RemoveTroublesEventForNonMonitoredNodes(nonMonitoredNodes, clientLocalEventCache, DataCache);
            }
        }

        private static void CreateTroubleEventsForMonitoredNodes(
            IEnumerable<TestMonitoredNodeViewModel> addedNodes,
            ClientLocalEventCache clientEventCache)
        {
            foreach (var node in addedNodes)
            {
                clientEventCache.SendEvent(node);
            }

            // The client is notified once, after all nodes are queued.
            clientEventCache.ReportEventsToClient();
        }

        private static void RemoveTroublesEventForNonMonitoredNodes(
            IEnumerable<TestMonitoredNodeViewModel> NonMonitoredNodes,
            ClientLocalEventCache clientEventCache,
            MatrixDataCache cache)
        {
            foreach (var node in NonMonitoredNodes)
            {
                // Matching is by substring, so both names only need to appear somewhere in the
                // description; e.g. "Net: N1" matches node N1 on network Net.
                var troubleEvent = cache.Events.Where(n => n.DeviceDescription.Contains(node.Name)
                                                          && n.DeviceDescription.Contains(node.NetworkName));
                if (troubleEvent.Count() > 0)
                {
                    // One NORMAL event is added for each matching cached event, all with the same
                    // text; no report call follows on this path.
                    troubleEvent.ForEach(n => clientEventCache.Add(new ClientLocalEvent(
                                                string.Format("{0}: {1}", node.NetworkName, node.Name),
                                                DeviceType.Workstation,
                                                Status.Trouble,
                                                EvntPlEnumState.NORMAL,
                                                string.Format("{0}: {1}", node.NetworkName, node.Name),
                                                MLStrings.NodeTroubleRestoredMessage,
                                                string.Empty)));
                }
            }
        }

        /// <summary>
        /// Private extension used only here; isOffnormal defaults to true, which gives OFNOR, and
        /// false would give NORMAL.
        /// </summary>
        private static void SendEvent(this ClientLocalEventCache source, TestMonitoredNodeViewModel node, bool isOffnormal = true)
        {
            var state = isOffnormal ? EvntPlEnumState.OFNOR : EvntPlEnumState.NORMAL;
            source.AddLocalEvents(new ClientLocalEvent(
                    string.Format("{0}: {1}", node.NetworkName, node.Name),
                    DeviceType.Workstation,
                    Status.Trouble,
                    state,
                    string.Format("{0}: {1}", node.NetworkName, node.Name),
                    MLStrings.NodeTroubleMessage,
                    string.Empty));
        }
    }
}
