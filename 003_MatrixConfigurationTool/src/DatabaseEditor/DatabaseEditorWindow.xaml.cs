/*
 * Hosts the database editor grid and builds its right-click menus around the view model. Copy,
 * paste and the two filter commands all go through UpdateSelectionCommand, which makes the first
 * DataGrid in the window refresh its selected cells before the view model's command runs. Header
 * menus sort, hide and restore columns directly on the grid. Selection changes re-check whether
 * copy and paste are enabled.
 */
using Matrix.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;


namespace Matrix.ConfigurationTool.DatabaseEditor {
	public sealed partial class DatabaseEditorWindow: Window {
		internal DatabaseEditorWindow( DatabaseEditorViewModel viewModel ) {
			Owner = Application.Current.MainWindow;
			DataContext = viewModel;

			// Made before the window's bindings read them.
			CopyCommand = new DelegateCommand( Copy, CanCopy );
			// Paste uses the constructor argument directly, while the other commands read
			// ViewModel, which casts DataContext at the moment they run.
			PasteCommand = new DelegateCommand( () => UpdateSelectionCommand( viewModel.PasteCommand ), CanPaste );
			FilterByCommand = new DelegateCommand( () => UpdateSelectionCommand( ViewModel.FilterByCommand ) );
			FilterExcludingCommand = new DelegateCommand( () => UpdateSelectionCommand( ViewModel.FilterExcludingCommand ) );
			InitializeComponent();
		}

		private DatabaseEditorViewModel ViewModel
			=> (DatabaseEditorViewModel)DataContext;

		public DelegateCommand CopyCommand { get; }

		public DelegateCommand PasteCommand { get; }

		public ICommand FilterByCommand { get; }

		public ICommand FilterExcludingCommand { get; }

		/// <summary>
		/// Does nothing when no DataGrid is found in the visual tree, so the command is not
		/// executed without a grid.
		/// </summary>
		private void UpdateSelectionCommand( ICommand command ) {
			var dataGrid = this.FindVisualDescendents<DataGrid>().FirstOrDefault();
			if(dataGrid != null) {
				dataGrid.RefreshSelectedCells();
				command.Execute( null );
			}
		}

		/// <summary>
		/// Lets the grid scroll a cell into view only while the up or down arrow key is held; every
		/// other request is marked handled and has no effect.
		/// </summary>
		private void OnRequestBringIntoView( object sender, RequestBringIntoViewEventArgs e ) {
			if(Keyboard.IsKeyDown( Key.Down ) || Keyboard.IsKeyDown( Key.Up )) {
				return;
			}

			e.Handled = true;
		}

		private void OnDataGridContextMenuOpening( object sender, ContextMenuEventArgs e ) {
			var dataGrid = (DataGrid)sender;

			var contextMenu = dataGrid.ContextMenu;
			if(contextMenu == null || !dataGrid.CurrentCell.IsValid) {
				return;
			}

			// When the current cell is not among the selected cells, the selection is reduced to
			// that cell, so copy and the filters act on it.
			if(!dataGrid.SelectedCells.Contains( dataGrid.CurrentCell )) {
				dataGrid.SelectedCells.Clear();
				dataGrid.SelectedCells.Add( dataGrid.CurrentCell );
			}

			// The menu is rebuilt from scratch on each opening.
			contextMenu.Items.Clear();

			contextMenu.Items.Add( new MenuItem { Header = "Copy".Translate( 4415 ), Command = CopyCommand } );
			contextMenu.Items.Add( new MenuItem { Header = "Paste".Translate( 4454 ), Command = PasteCommand } );
			contextMenu.Items.Add( new Separator() );
			contextMenu.Items.Add( new MenuItem { Header = "Filter By Selection".Translate( 4654 ), Command = FilterByCommand } );
			contextMenu.Items.Add( new MenuItem { Header = "Filter Excluding Selection".Translate( 4653 ), Command = FilterExcludingCommand } );
			contextMenu.Items.Add( new MenuItem { Header = "Clear Filters".Translate( 6217 ), Command = ViewModel.ClearFilterCommand } );

			// Opening on the grid's ScrollViewer itself rather than on a cell suppresses the menu.
			if(e.OriginalSource.GetType() == typeof( ScrollViewer )) {
				e.Handled = true;
			}
		}

		private void OnHeaderContextMenuOpening( object sender, ContextMenuEventArgs e ) {
			var header = (DataGridColumnHeader)sender;

			var contextMenu = header.ContextMenu;
			if(contextMenu == null) {
				return;
			}

			contextMenu.Items.Clear();

			var dataGrid = header.FindVisualParent<DataGrid>();
			if(dataGrid == null) {
				return;
			}

			var column = header.Column;

			contextMenu.Items.Add( new MenuItem { Header = "Sort ASCending".Translate( 2884 ), Command = new DelegateCommand( () => Sort( dataGrid, column, System.ComponentModel.ListSortDirection.Ascending ) ) } );
			contextMenu.Items.Add( new MenuItem { Header = "Sort DESCending".Translate( 2885 ), Command = new DelegateCommand( () => Sort( dataGrid, column, System.ComponentModel.ListSortDirection.Descending ) ) } );

			// Hide is disabled while only one column is visible, so this menu cannot hide the last
			// visible column.
			contextMenu.Items.Add( new MenuItem { Header = "Hide".Translate( 6215 ), Command = new DelegateCommand( () => column.Visibility = Visibility.Collapsed, () => dataGrid.Columns.Count( c => c.Visibility == Visibility.Visible ) > 1 ) } );
			contextMenu.Items.Add( new Separator() );
			contextMenu.Items.Add( new MenuItem { Header = "Clear Filters".Translate( 6217 ), Command = ViewModel.ClearFilterCommand } );
			contextMenu.Items.Add( new MenuItem { Header = "Show All".Translate( 6216 ), Command = new DelegateCommand( () => dataGrid.Columns.ForEach( c => c.Visibility = Visibility.Visible ), () => dataGrid.Columns.Any( c => c.Visibility != Visibility.Visible ) ) } );
		}

		private static void Sort( DataGrid dataGrid, DataGridColumn column, System.ComponentModel.ListSortDirection sortDirection ) {
			var view = CollectionViewSource.GetDefaultView( dataGrid.ItemsSource );
			var sortDescription = new System.ComponentModel.SortDescription( column.SortMemberPath, sortDirection );
			// A single existing sort is replaced in place; otherwise all sorts are cleared first,
			// so afterwards the view holds exactly this one sort description.
			if(view.SortDescriptions.Count == 1) {
				view.SortDescriptions[ 0 ] = sortDescription;
			}
			else {
				view.SortDescriptions.Clear();
				view.SortDescriptions.Add( sortDescription );
			}
		}

		private void Copy() {
			UpdateSelectionCommand( ViewModel.CopyCommand );
			// A copy can make paste available, so its enabled state is checked again.
			PasteCommand.RaiseCanExecuteChanged();
		}

		private bool CanPaste() {
			return ViewModel.CanPaste && (this.FindVisualDescendents<DataGrid>().FirstOrDefault()?.SelectedCells?.Count ?? 0) > 0;
		}

		private bool CanCopy() {
			return (this.FindVisualDescendents<DataGrid>().FirstOrDefault()?.SelectedCells?.Count ?? 0) > 0;
		}

		private void OnDataGridSelectedCellsChanged( object sender, SelectedCellsChangedEventArgs e ) {
			CopyCommand.RaiseCanExecuteChanged();
			PasteCommand.RaiseCanExecuteChanged();
		}
	}
}
