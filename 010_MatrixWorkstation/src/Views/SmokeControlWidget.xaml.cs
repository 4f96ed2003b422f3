/*
 * User control whose constructor sets a SmokeControlWidgetViewModel as DataContext and then builds
 * its XAML content.
 */
using System.Windows.Controls;

using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for SmokeControlWidget.xaml
    /// </summary>
    public sealed partial class SmokeControlWidget : UserControl
    {
        internal SmokeControlWidget(SmokeControlWidgetViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
