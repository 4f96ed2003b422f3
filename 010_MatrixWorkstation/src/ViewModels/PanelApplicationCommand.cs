/*
 * Panel menu entry that opens an application view instead of sending a command. Only two
 * application names are recognised, compared without regard to case: one opens the explorer pane
 * and selects the command's target, and the other opens a pane keyed by the device's node. The
 * creator fixes the enabled state through the command's own flags.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Workstation.Commands;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class PanelApplicationCommand : INamedCommand
    {
        public PanelApplicationCommand(string name, ClientCommand command, ModularView modularView, IDevice device, NfnExplorerPaneViewModel nfnExplorerPaneViewModel)
        {
            Name = name;
            Command = command;
            ModularView = modularView;
            Device = device;
            NfnExplorerPaneViewModel = nfnExplorerPaneViewModel;
        }

        /// <summary>
        /// Added handlers are discarded, so nothing ever tells the UI to query CanExecute again.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        private ClientCommand Command { get; }
        public string Name { get; }
        private ModularView ModularView { get; }
        private NfnExplorerPaneViewModel NfnExplorerPaneViewModel { get; }
        private IDevice Device { get; }

        public bool CanExecute(object parameter)
        {
            // The application name must not be null here. The factory only builds this command
            // when the name is non-empty.
            return Command.HasControl && Command.HasUserPermissions && Command.ApplicationName.ToUpperInvariant().In("NFNEX", "SKNION");
        }

        public void Execute(object parameter)
        {
            switch (Command.ApplicationName.ToUpperInvariant())
            {
                case "NFNEX":
                {
                    ModularView.AddOrShow("NfnExplorer");
                    // The pane is shown before the target is selected in it.
                    NfnExplorerPaneViewModel.SelectDevice(Command.Target, false);
                }
                break;

                case "SKNION":
                {
                    // Each node has its own pane key, so different nodes open separate panes.
                    ModularView.AddOrShow($"IxdaRenExplorer_{Device.Node.Key}");
                }
                break;
            }
        }

        public Task ExecuteAsync(object parameter)
        {
            return null;
        }
    }
}
