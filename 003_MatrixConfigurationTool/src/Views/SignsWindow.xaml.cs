/*
 * A window that binds itself to the given signs view model before building its markup.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;


namespace Matrix.ConfigurationTool.Views {
	public sealed partial class SignsWindow: Window {
		internal SignsWindow( SignsViewModel viewModel ) {
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
