/*
 * Pane that binds to its view model, which is set as the data context before the components are
 * initialized.
 */
using Matrix.Workstation.ViewModels;
using System.Windows.Media.Animation;

namespace Matrix.Workstation.Views
{
  public sealed partial class SmokeControlPane
  {
    internal SmokeControlPane(SmokeControlPaneViewModel viewModel)
    {
      DataContext = viewModel;
      InitializeComponent();
    }
  }
}
