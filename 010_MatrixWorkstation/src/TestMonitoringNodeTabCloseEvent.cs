namespace Matrix.Workstation
{
    using Matrix.Workstation.ViewModels;

    /// <summary>
    /// Event payload carrying the node tab that is being closed.
    /// </summary>
    internal sealed class TestMonitoringNodeTabCloseEvent
    {
        internal TestMonitoringNodeTabCloseEvent(TestMonitoringNodesModel closingNodeTab)
        {
            ClosingNodeTab = closingNodeTab;
        }

        public TestMonitoringNodesModel ClosingNodeTab { get; }
    }
}
