/*
 * Menu entry for a free-text operator response. It prompts for one line of text and writes it into
 * the system log for the device. Empty or whitespace-only input writes nothing. Its enabled flag
 * can be changed after construction.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class UserResponseCustomCommand : NamedCommand
    {
        public UserResponseCustomCommand(string name, ITextInputDialog textInputDialog, IDevice device, bool enabled, SystemLogger systemLogger)
            : base(name)
        {
            Device = device;
            Enabled = enabled;
            SystemLogger = systemLogger;
            TextInputDialog = textInputDialog;
        }

        private IDevice Device { get; }
        public bool Enabled { get; set; }
        private ITextInputDialog TextInputDialog { get; }
        private SystemLogger SystemLogger { get; }

        public override void Execute(object p)
        {
            // The prompt starts with an empty value, and its numeric argument is passed through as
            // given.
            var message = TextInputDialog.OpenTextInputPrompt("Enter User Response".Translate(), "Enter a line to be added to History for this device:".Translate(), string.Empty, string.Empty, 255, false);
            // Only text with at least one visible character is logged.
            if (!string.IsNullOrWhiteSpace(message))
            {
                SystemLogger.Log(message, Device);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return Enabled;
        }
    }
}
