/*
 * Code-behind that takes its view model as DataContext and closes the window when the view model
 * raises Exit, which happens on either a choice or a cancel.
 */
using JetBrains.Annotations;

namespace Matrix.Workstation.Commands
{
  /// <summary>
  ///   Interaction logic for MacroCommandSelectionWindow.xaml
  /// </summary>
  [UsedImplicitly]
  public sealed partial class MacroCommandSelectionWindow
  {
    internal MacroCommandSelectionWindow([NotNull] MacroCommandSelectionWindowViewModel viewModel)
    {
      DataContext = viewModel;
      viewModel.Exit += (sender, args) => Close();
      InitializeComponent();
    }
  }
}
