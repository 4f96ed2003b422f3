/*
 * Hosts the chemicals editor, with the view model set as DataContext before InitializeComponent
 * loads the XAML and its bindings.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class ChemicalsWindow
    {
        internal ChemicalsWindow(ChemicalsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
