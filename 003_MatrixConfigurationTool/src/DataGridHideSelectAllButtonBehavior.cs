/*
 * Hides the DataGrid's top-left select-all button by waiting for the grid to load, then walking
 * its visual tree down to that button and setting it Hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// This class is used to hide select all button in DataGrid.
    /// </summary>
    internal sealed class DataGridHideSelectAllButtonBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            // Loaded is used because the template's visual children exist by the time it fires.
            base.AssociatedObject.Loaded += OnLoaded;
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                Button selectAllButton = GetSelectAllButton(dataGrid);
                selectAllButton.Visibility = Visibility.Hidden;
            }
        }

        private static Button GetSelectAllButton(DataGrid dataGrid)
        {
            // Takes the first child at each level, expecting Border, ScrollViewer, Grid, then
            // Button; any other template makes a cast throw.
            Visual child = (Border)VisualTreeHelper.GetChild(dataGrid, 0);
            child = (ScrollViewer)VisualTreeHelper.GetChild(child, 0);
            child = (Grid)VisualTreeHelper.GetChild(child, 0);
            child = (Button)VisualTreeHelper.GetChild(child, 0);
            return (Button)child;
        }
    }
}
