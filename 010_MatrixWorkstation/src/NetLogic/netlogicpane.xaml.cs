using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    /// Interaction logic for NetLogicPane.xaml
    /// </summary>
    public sealed partial class NetLogicPane
    {
        /// <summary>
        /// The view model is assigned before InitializeComponent, so bindings resolve against it
        /// from the first layout.
        /// </summary>
        internal NetLogicPane(NetLogicPaneViewModel viewModel)
        {
            // Sets the view model on the DataContext for data binding.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void Cell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BeginEditing(sender as DataGridCell, e);
        }

        private void Cell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            BeginEditing(sender as DataGridCell, e);
        }

        /// <summary>
        /// Lets a single click or keystroke open a cell for editing instead of needing a separate
        /// focus click first.
        /// </summary>
        private static void BeginEditing(DataGridCell cell, RoutedEventArgs e)
        {
            // Nothing to do if already editing or non-editable
            if (cell == null || cell.IsEditing || cell.IsReadOnly)
            {
                return;
            }

            // Get the grid that holds the cell
            var dataGrid = cell.FindVisualParent<DataGrid>();

            // Nothing to do if the cell is not inside a grid
            if (dataGrid == null)
            {
                return;
            }

            // Special handling for cells with template
            if (cell.Column is DataGridTemplateColumn)
            {
                // The cell must hold focus before BeginEdit, or the grid does not treat it as the
                // current cell and starts no edit.
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }

                var row = cell.FindVisualParent<DataGridRow>();
                // Selecting the row keeps the grid's current item in line with the cell being
                // edited.
                row.IsSelected = true;

                // Start the editing
                dataGrid.BeginEdit(e);
            }
            // Special handling for checkbox columns
            else if (cell.Content is CheckBox)
            {
                // Checkbox cells only get focus and row selection here, so the click itself
                // toggles the box without a separate edit step.
                cell.Focus();
                var row = cell.FindVisualParent<DataGridRow>();
                row.IsSelected = true;
            }
        }

        /// <summary>
        /// Opens the drop-down as soon as the editing combo box appears, so choosing a value takes
        /// one click.
        /// </summary>
        private void CellEditingComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ((ComboBox)sender).IsDropDownOpen = true;
        }
    }
}
