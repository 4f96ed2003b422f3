using System.CodeDom.Compiler;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    internal sealed class FloorplanControlViewBase
    {
        public FloorplanControlViewBase(FloorplanViewModelBase viewModel, FloorplanControl floorplanControl)
        {
            ViewModel = viewModel;
            FloorplanControl = floorplanControl;
        }

        public FloorplanViewModelBase ViewModel { get; }
        public FloorplanControl FloorplanControl { get; }

        public void Load()
        {
            ViewModel.FloorplanZoomIcon += (sender, e) => FloorplanControl.ZoomIconCommand.Execute(e);
        }
    }
}
