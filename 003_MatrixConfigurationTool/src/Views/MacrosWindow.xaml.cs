/*
 * Shows the macros grid and starts editing a template-column cell as soon as the left mouse button
 * goes down on it.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Matrix.ConfigurationTool.Views {
	public sealed partial class MacrosWindow: Window {
		internal MacrosWindow( MacrosViewModel viewModel ) {
			DataContext = viewModel;
			InitializeComponent();
		}

		private void Cell_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
			BeginEditing( sender as DataGridCell, e );
		}

		private static void BeginEditing( DataGridCell cell, RoutedEventArgs e ) {
			if(cell == null || cell.IsEditing || cell.IsReadOnly) {
				return;
			}

			var dataGrid = cell.FindVisualParent<DataGrid>();
			if(dataGrid == null) {
				return;
			}

			// Only template columns are handled; focus and row selection are set first so that
			// BeginEdit acts on this cell.
			if(cell.Column is DataGridTemplateColumn) {
				if(!cell.IsFocused) {
					cell.Focus();
				}

				cell.FindVisualParent<DataGridRow>().IsSelected = true;

				dataGrid.BeginEdit( e );
			}
		}
	}
}
