/*
 * Menu entry gated by the test monitoring window permission; choosing it opens the test monitoring
 * pane or brings it forward.
 */
namespace Matrix.Workstation
{
    using Matrix.Common;
    using Matrix.Common.Ui;
    using Matrix.Workstation.Views;

    internal sealed class TestMonitoringMenuItem : PermissionMenuItem
    {
        public TestMonitoringMenuItem(ModularView modularView, TestMonitoringWindowViewPermission viewPermission)
            : base(MLStrings.TestMonitoring, viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            // The key must match the one TestMonitoringModule registers in the content pane
            // catalog.
            this.ModularView.AddOrShow("TestMonitoring");
        }
    }
}
