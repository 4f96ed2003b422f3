/*
 * Editor window whose DataContext is a generic EditorViewModel wrapping a DvcInputViewModel, set
 * before the XAML loads.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class DvcInputWindow
    {
        internal DvcInputWindow(EditorViewModel<DvcInputViewModel>  viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
