/*
 * User control that takes a SmokeControlOperationsWidgetViewModel as DataContext, which is set
 * before InitializeComponent builds the XAML content.
 */
using System.Windows.Controls;

using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for SmokeControlOperationsWidget.xaml
    /// </summary>
    public sealed partial class SmokeControlOperationsWidget : UserControl
    {
        internal SmokeControlOperationsWidget(SmokeControlOperationsWidgetViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }

    }
}
