/*
 * Pane that displays its view model, which is assigned as the data context before
 * InitializeComponent.
 */
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
  public sealed partial class SilencedPanelsPane
  {
    internal SilencedPanelsPane(SilencedPanelsPaneViewModel viewModel)
    {
      DataContext = viewModel;
      InitializeComponent();
    }
  }
}
