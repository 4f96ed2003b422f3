/*
 * Information label window whose per-row delete buttons act on DataGrid items, plus a converter
 * that reports whether a bound integer is odd.
 */
using System;
using Matrix.ConfigurationTool.ViewModels;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class InformationLabelWindow
    {
        internal InformationLabelWindow(InformationLabelWindowViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnDeletePropertyButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (InformationLabelWindowViewModel)DataContext;
            // Walks up the visual tree from the clicked button to its DataGridRow, so the row's
            // bound item is what DeletePropertyCommand receives.
            var row = ((FrameworkElement)sender).FindVisualParent<DataGridRow>();
            viewModel.Item.DeletePropertyCommand.Execute(row.Item);
        }
    }

    internal sealed class IsOddConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int values give false; C# % keeps the sign, so a negative odd number such as -3
            // gives -1 and also yields false.
            return value is int i && i % 2 == 1;
        }
    }
}
