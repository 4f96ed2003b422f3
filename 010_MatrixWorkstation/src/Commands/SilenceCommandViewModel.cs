/*
 * Backs the silence command button from SystemSilenceCommander's Mode. The button is applicable
 * unless the mode is None and enabled only for modes whose value is above Nothing. ModeChanged
 * keeps it current, and a click calls Silence.
 */
using System.ComponentModel;
using System.Windows;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Commands
{
  internal sealed class SilenceCommandViewModel : CommandButtonViewModel
  {
    public SilenceCommandViewModel([NotNull] SystemSilenceCommander silenceCommander)
    {
      SilenceCommander = silenceCommander;
      SilenceCommander.ModeChanged += (sender, e) => Application.Current.InvokeUiIdle(Update);
      Update();
    }

    private SystemSilenceCommander SilenceCommander { get; }

    /// <summary>
    /// Mode is computed from the commander, so Update raises its change notification by hand.
    /// </summary>
    public SystemSilenceMode Mode => SilenceCommander.Mode;

    protected override void Execute() => SilenceCommander.Silence();

    private void Update()
    {
      IsApplicable = SilenceCommander.Mode != SystemSilenceMode.None;
      IsEnabled = SilenceCommander.Mode > SystemSilenceMode.Nothing;
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(Mode)));
    }
  }
}
