using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class SmokeControlIconWindow
    {
        internal SmokeControlIconWindow(SmokeControlIconWindowViewModel viewModel)
        {
            // The view model is assigned before InitializeComponent, so bindings find it at load.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
