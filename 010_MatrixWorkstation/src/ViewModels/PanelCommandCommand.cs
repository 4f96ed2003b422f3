/*
 * Panel menu entry that sends a device command. It asks for confirmation first when the command
 * requires it. It can execute only when the command reports control, user permission and key
 * permission, all three together.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Commands;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class PanelCommandCommand : NamedCommand
    {
        public PanelCommandCommand(string name, ClientCommand command, IPromptDialog promptDialog, DeviceCommandExecutor deviceCommandExecutor)
            : base(name)
        {
            Command = command;
            PromptDialog = promptDialog;
            DeviceCommandExecutor = deviceCommandExecutor;
        }

        private ClientCommand Command { get; }
        private DeviceCommandExecutor DeviceCommandExecutor { get; }
        private IPromptDialog PromptDialog { get; }

        public override void Execute(object parameter)
        {
            if (Command.HasConfirmation)
            {
                // Cancelling the prompt ends the action without sending anything.
                if (!PromptDialog.OpenPrompt("Are you sure you want to execute the %1 command?".Translate(Command.Name), Command.Name))
                {
                    return;
                }
            }

            // The action and target from the command are passed on unchanged.
            DeviceCommandExecutor.Execute(Command.Action, Command.Target, false);
        }

        public override bool CanExecute(object parameter)
        {
            return Command.HasControl && Command.HasUserPermissions && Command.HasKeyPermissions;
        }
    }
}
