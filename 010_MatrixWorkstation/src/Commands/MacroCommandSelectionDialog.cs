/*
 * Shows the macro command choice window modally and returns the chosen command name, or null when
 * the user cancels or closes the window.
 */
using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.Workstation.Commands
{
  internal sealed class MacroCommandSelectionDialog
  {
    public string GetCommand([NotNull] Macro macro)
    {
      var viewModel = new MacroCommandSelectionWindowViewModel(macro);
      var window = new MacroCommandSelectionWindow(viewModel);
      window.ShowDialog();

      return viewModel.CommandName;
    }
  }
}
