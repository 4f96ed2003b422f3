using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class SmokeControlZoneLinkToOperationWindow
    {
        internal SmokeControlZoneLinkToOperationWindow(SmokeControlZoneLinkToOperationWindowViewModel viewModel)
        {
            // The DataContext is set before the XAML loads, so the bindings can resolve.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
