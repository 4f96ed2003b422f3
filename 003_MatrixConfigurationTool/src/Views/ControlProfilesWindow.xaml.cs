/*
 * Shows the control profiles editor; the view model becomes the DataContext before
 * InitializeComponent builds the XAML-defined controls and bindings.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class ControlProfilesWindow
    {
        internal ControlProfilesWindow(ControlProfilesViewModel  viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
