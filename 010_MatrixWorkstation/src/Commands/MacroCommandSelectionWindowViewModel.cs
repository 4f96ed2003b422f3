/*
 * Offers the two commands of a multi-function macro as a pair of translated names, chosen by the
 * macro's MultiFunctionAction. Selecting one stores that name in CommandName and raises Exit.
 * Cancel raises Exit alone, leaving CommandName null.
 */
using System;
using System.Windows.Input;
using Matrix.Common;
using Prism.Commands;
using Prism.Mvvm;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.Workstation.Commands
{
  internal sealed class MacroCommandSelectionWindowViewModel : BindableBase
  {
    public MacroCommandSelectionWindowViewModel(Macro macro)
    {
      MacroName = macro.Name;
      // Actions outside these three cases leave both names null, so either select button would
      // then store null, exactly as cancel does.
      switch (macro.MultiFunctionAction)
      {
        case DbMacroMultiFunctionActionEnum.ActDeact:
          Command1Name = TranslatorExtensions.Translate("Activate", 2958);
          Command2Name = TranslatorExtensions.Translate("Deactivate", 791);

          break;
        case DbMacroMultiFunctionActionEnum.EnDis:
          Command1Name = TranslatorExtensions.Translate("Enable Point", 4205);
          Command2Name = TranslatorExtensions.Translate("Disable Point", 4206);

          break;
        case DbMacroMultiFunctionActionEnum.EnIfNADis:
          Command1Name = TranslatorExtensions.Translate("Enable Point If Not Active", 11061);
          Command2Name = TranslatorExtensions.Translate("Disable Point", 4206);

          break;
      }

      // The stored name is the translated display text, and MacroExecuter matches it against
      // plugin menu item names, so commands are found only where it equals an item's Name.
      SelectCommand1Command = new DelegateCommand(() => SelectCommand(Command1Name));
      SelectCommand2Command = new DelegateCommand(() => SelectCommand(Command2Name));
      CancelCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
    }

    public event EventHandler Exit;

    public string MacroName { get; }

    public string Command1Name { get; }
    public string Command2Name { get; }

    public ICommand SelectCommand1Command { get; }

    public ICommand SelectCommand2Command { get; }

    public ICommand CancelCommand { get; }

    public string CommandName { get; private set; }

    private void SelectCommand(string commandName)
    {
      CommandName = commandName;
      Exit?.Invoke(this, EventArgs.Empty);
    }
  }
}
