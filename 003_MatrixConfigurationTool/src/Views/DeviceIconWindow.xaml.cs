using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class DeviceIconWindow
    {
        internal DeviceIconWindow(DeviceIconWindowViewModel viewModel)
        {
            // The view model is set first, so bindings resolve while the XAML loads.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
