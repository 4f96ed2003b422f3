/*
 * Backs the acknowledge command button: it mirrors the SystemAcknowledgeCommander's Mode into the
 * button's applicable and enabled state, refreshes that state whenever the commander raises
 * ModeChanged, and forwards a click to Acknowledge.
 */
using System.ComponentModel;
using System.Windows;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Commands
{
  internal sealed class AcknowledgeCommandViewModel : CommandButtonViewModel
  {
    public AcknowledgeCommandViewModel([NotNull] SystemAcknowledgeCommander acknowledgeCommander)
    {
      AcknowledgeCommander = acknowledgeCommander;
      AcknowledgeCommander.ModeChanged += (sender, e) => Application.Current.InvokeUiIdle(Update);
      // Runs once here so the button starts from the commander's current mode instead of waiting
      // for the first ModeChanged.
      Update();
    }

    private SystemAcknowledgeCommander AcknowledgeCommander { get; }

    public SystemAcknowledgeMode Mode => AcknowledgeCommander.Mode;

    protected override void Execute() => AcknowledgeCommander.Acknowledge();

    private void Update()
    {
      IsApplicable = AcknowledgeCommander.Mode != SystemAcknowledgeMode.None;
      // The button is disabled while the mode carries the Nothing flag, and enabled for any other
      // combination.
      IsEnabled = !AcknowledgeCommander.Mode.HasFlag(SystemAcknowledgeMode.Nothing);
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(Mode)));
    }
  }
}
