/*
 * Code-behind that loads the smoke control operation states XAML and binds the given view model.
 */
using System.Windows.Controls;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
	public sealed partial class SmokeControlOperationStates : UserControl
	{
		internal SmokeControlOperationStates(SmokeControlOperationStatesViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
