using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class MacroButtonWindow
    {
        internal MacroButtonWindow(MacroButtonWindowViewModel viewModel)
        {
            // The view model is set before InitializeComponent, so the XAML bindings find it.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
