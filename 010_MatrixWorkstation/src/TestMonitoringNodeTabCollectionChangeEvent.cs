namespace Matrix.Workstation
{
    using System.Collections.Generic;

    using Matrix.Workstation.ViewModels;

    /// <summary>
    /// Payload carrying the node tab list. The list is passed by reference, so subscribers see any
    /// later changes made to it.
    /// </summary>
    internal sealed class TestMonitoringNodeTabCollectionChangeEvent
    {
        internal TestMonitoringNodeTabCollectionChangeEvent(List<TestMonitoringNodesModel> testMonitoringNodeTabs)
        {
            this.TestMonitoringNodeTabs = testMonitoringNodeTabs;
        }

        public List<TestMonitoringNodesModel> TestMonitoringNodeTabs { get; }
    }
}
