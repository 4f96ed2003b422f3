/*
 * Docking pane whose constructor sets the given view model as DataContext before
 * InitializeComponent loads the XAML content.
 */
using Infragistics.Windows.DockManager;

using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for SecurityLogPane.xaml
    /// </summary>
    public sealed partial class SecurityLogPane : ContentPane
    {
        internal SecurityLogPane(SecurityLogViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
