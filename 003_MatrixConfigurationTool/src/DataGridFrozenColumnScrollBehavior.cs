/*
 * Keeps page-sized horizontal scrolls of a DataGrid in step with a frozen first column. Once the
 * grid loads, it hooks its inner ScrollViewer; when a horizontal move equals one viewport width,
 * the offset is moved back by that column's width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Fixes the first frozen column of a data grid from scrolling so it stays in place
    /// </summary>
    internal sealed class DataGridFrozenColumnScrollBehavior : Behavior<System.Windows.Controls.DataGrid>
    {
        /// <summary>
        /// Called when the behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
        }

        /// <summary>
        /// Called when the behavior is detaching.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
        }

        private static void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Hooking waits for Loaded because the ScrollViewer is found in the grid's visual
            // tree; if none is found, nothing is hooked.
            if (sender is System.Windows.Controls.DataGrid dataGrid && dataGrid.GetChildOfType<ScrollViewer>() is ScrollViewer sv)
            {
                sv.ScrollChanged += OnScrollChanged;
            }
        }

        private static void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer sv)
            {
                // The handler is static, so the grid is found by walking up from the ScrollViewer.
                DataGrid dataGrid = sv.FindVisualParent<DataGrid>();
                if (dataGrid == null)
                    return;

                if (!dataGrid.Columns[0].IsFrozen)
                {
                    return;
                }

                // Both values are truncated before comparing, so 600.4 and 600.9 both count as 600
                // and match.
                if ((int)e.HorizontalChange == (int)e.ViewportWidth)
                {
                    if (e.HorizontalChange > 0)
                    {
                        // For example, offset 600 with a 120-wide frozen column scrolls to 480.
                        sv.ScrollToHorizontalOffset(e.HorizontalOffset - dataGrid.Columns[0].ActualWidth);
                    }
                    else
                    {
                        sv.ScrollToHorizontalOffset(e.HorizontalOffset + dataGrid.Columns[0].ActualWidth);
                    }
                }
            }
        }
    }
}
