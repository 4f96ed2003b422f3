/*
 * Backs the reset command button from SystemResetCommander's Mode. The button is applicable unless
 * the mode is None and enabled only for modes ordered above Nothing. Each ModeChanged refreshes
 * it, and a click calls Reset.
 */
using System.ComponentModel;
using System.Windows;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Commands
{
  internal sealed class ResetCommandViewModel : CommandButtonViewModel
  {
    public ResetCommandViewModel([NotNull] SystemResetCommander resetCommander)
    {
      ResetCommander = resetCommander;
      ResetCommander.ModeChanged += (sender, e) => Application.Current.InvokeUiIdle(Update);
      Update();
    }

    private SystemResetCommander ResetCommander { get; }

    public SystemResetMode Mode => ResetCommander.Mode;

    protected override void Execute() => ResetCommander.Reset();

    private void Update()
    {
      IsApplicable = ResetCommander.Mode != SystemResetMode.None;
      // This relies on the numeric order of SystemResetMode values, not on flag tests.
      IsEnabled = ResetCommander.Mode > SystemResetMode.Nothing;
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(Mode)));
    }
  }
}
