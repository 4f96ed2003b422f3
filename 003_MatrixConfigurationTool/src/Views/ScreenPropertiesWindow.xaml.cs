/*
 * Shows a screen's properties, hands the floorplan control to the view model once the window
 * loads, and deletes a property through each row's button.
 */
using System.Windows;
using Matrix.ConfigurationTool.ViewModels;


namespace Matrix.ConfigurationTool.Views {
	public sealed partial class ScreenPropertiesWindow: Window {
		internal ScreenPropertiesWindow( ScreenPropertiesWindowViewModel viewModel ) {
			DataContext = viewModel;
			// Deferred to Loaded so that FloorplanControl, created by InitializeComponent, already
			// exists.
			Loaded += ( sender, e ) => viewModel.Item.SetFloorplan( FloorplanControl );

			InitializeComponent();
		}

		private void OnDeletePropertyButtonClick( object sender, RoutedEventArgs e ) {
			var viewModel = (ScreenPropertiesWindowViewModel)DataContext;

			var row = ((FrameworkElement)sender).FindVisualParent<System.Windows.Controls.DataGridRow>();

			viewModel.Item.DeletePropertyCommand.Execute( row.Item );
		}
	}
}
