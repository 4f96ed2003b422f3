/*
 * Menu entry for one preset operator response. On execution it writes that response text into the
 * system log for the device. The menu label doubles as the logged message, and the enabled flag is
 * fixed at construction.
 */
using Matrix.Common.Db;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class UserResponseCommand : NamedCommand
    {
        public UserResponseCommand(string name, IDevice device, bool enabled, SystemLogger systemLogger)
            : base(name)
        {
            Device = device;
            Enabled = enabled;
            SystemLogger = systemLogger;
            // The logged text is the display name, so renaming the entry changes what is recorded.
            Message = name;
        }
        private SystemLogger SystemLogger { get; }
        private IDevice Device { get; }
        private bool Enabled { get; }
        private string Message { get; }

        public override void Execute(object p)
        {
            SystemLogger.Log(Message, Device);
        }

        public override bool CanExecute(object parameter)
        {
            return Enabled;
        }
    }
}
