/*
 * Menu item that opens the "Secure Windows.rtf" document from the applications directory through
 * the process abstraction. It is shown only to users who may configure the system.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Common;
    using Matrix.Common.Ui;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class SecureWindowsMenuItem : MenuItemViewModel
    {
        public SecureWindowsMenuItem(IMatrixFileSystem fileSystem, IProcess process, IUserLoginService userLoginService)
            : base(Translate("Secure Windows", 5890))
        {
            this.FileSystem = fileSystem;
            this.Process = process;
            this.UserLoginService = userLoginService;
            // Visibility is re-evaluated on each user change from the service's current user.
            this.UserLoginService.UserChanged.Subscribe(user => this.IsVisible = this.UserLoginService.User.Permissions.CanConfigureSystem);
        }

        private IUserLoginService UserLoginService { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IProcess Process { get; }

        protected override void Execute()
        {
            // The path is relative to the applications directory. If the file does not exist,
            // Execute does nothing and shows no message.
            var filePath = this.FileSystem.CreatePath(this.FileSystem.Applications.Directory, "Secure Windows\\Secure Windows.rtf");
            if (this.FileSystem.FileExists(filePath))
            {
                this.Process.Start(filePath);
            }
        }
    }
}
