/*
 * Code-behind that loads the smoke control device status XAML and binds the given view model.
 */
using System.Windows.Controls;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
	public sealed partial class SmokeControlDeviceStatus
	{
			internal SmokeControlDeviceStatus(SmokeControlDeviceStatusViewModel viewModel)
			{
				InitializeComponent();
				DataContext = viewModel;
			}
		}
}
