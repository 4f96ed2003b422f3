/*
 * Supplies the floorplan content pane for docking and attaches its overview pane before returning
 * it.
 */
using System;

using Infragistics.Windows.DockManager;

using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class FloorplanContentPaneFactory : IContentPaneFactory
    {
        public FloorplanContentPaneFactory(Lazy<FloorplanPane> floorplanPane, Lazy<OverviewPane> overviewPane)
        {
            FloorplanPane = floorplanPane;
            OverviewPane = overviewPane;
        }

        private Lazy<FloorplanPane> FloorplanPane { get; }

        private Lazy<OverviewPane> OverviewPane { get; }

        /// <summary>
        /// The key is ignored and both panes come from Lazy instances, so every call returns the
        /// same floorplan pane object and re-attaches the same overview.
        /// </summary>
        public ContentPane Create(string key)
        {
            // Create a floorplan pane and it's requisite overview pane.
            var floorplanPane = FloorplanPane.Value;
            floorplanPane.SetOverview(OverviewPane.Value);

            return floorplanPane;
        }
    }
}
