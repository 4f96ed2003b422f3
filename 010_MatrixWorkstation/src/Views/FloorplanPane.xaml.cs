/*
 * Hosts a floorplan view model in a dockable pane and hands it, with the pane's floorplan control,
 * to a FloorplanControlViewBase that it loads at construction.
 */
using Infragistics.Windows.DockManager;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    sealed partial class FloorplanPane
    {
        internal FloorplanPane(FloorplanViewModel viewModel)
        {
            // This must come first: the FloorplanControl element is created here, and the view
            // base needs it.
            InitializeComponent();
            DataContext = viewModel;

            ViewBase = new FloorplanControlViewBase(viewModel, FloorplanControl);
            ViewBase.Load();
        }

        private FloorplanControlViewBase ViewBase { get; }

        public void SetOverview(OverviewPane value)
        {
            FloorplanControl.Overview = value;
        }
    }
}
