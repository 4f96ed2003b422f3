/*
 * Window for choosing an import source. The view model becomes the DataContext before
 * InitializeComponent runs.
 */
using System.Windows;

namespace Matrix.Workstation.DataImport
{
    using System.Windows;

    using Infragistics.Windows.Editors;

    public sealed partial class SystemImportWindow : Window
    {
        internal SystemImportWindow(SystemImportWindowViewModel viewModel)
        {
            DataContext = viewModel;

            this.InitializeComponent();
        }
    }
}
