/*
 * Adds the test monitoring configuration menu entry, which opens the pane registered as
 * "TestMonitorConfig". Access to the entry is governed by the view permission handed to the
 * PermissionMenuItem base.
 */
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    sealed class TestMonitoringConfigurationMenuItem : PermissionMenuItem
    {
        public TestMonitoringConfigurationMenuItem(ModularView modularView, TestMonitoringConfigurationViewPermission viewPermission)
            : base(Common.MLStrings.TestMonitoringConfiguration, viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow("TestMonitorConfig");
        }
    }
}
