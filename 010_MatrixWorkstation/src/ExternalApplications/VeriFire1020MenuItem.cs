using System;
using System.Reactive.Linq;

using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using static Matrix.Common.TranslatorExtensions;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> The VeriFire 1020 menu item. </summary>
    internal sealed class VeriFire1020MenuItem : ExternalApplicationMenuItem
    {
        /// <summary> Initializes a new instance of the <see cref="VeriFire1020MenuItem" /> class. </summary>
        /// <param name="fileSystem"> The file system. </param>
        /// <param name="processManager"> The process manager. </param>
        /// <param name="userLoginService"> The user login service. </param>
        public VeriFire1020MenuItem(
            IMatrixFileSystem fileSystem,
            ProcessManager processManager,
            IUserLoginService userLoginService)
            : base(TranslateUi("Open VeriFire 1020", 4683), fileSystem, processManager)
        {
            // Set before IsConfigured, which checks that this file exists.
            FilePath = fileSystem.Pc.VeriFire1020File;
            UserLoginService = userLoginService;
            // Checked once at construction; a file installed later stays hidden until restart.
            IsConfigured = fileSystem.FileExists(FilePath);

            UserLoginService.UserChanged.Subscribe(_ => UpdateIsVisible());
            UpdateIsVisible();
        }

        private IUserLoginService UserLoginService { get; }

        private bool IsConfigured { get; }

        private void UpdateIsVisible()
        {
            // Shown only when the tool is installed and the user may configure the system.
            IsVisible = IsConfigured && UserLoginService.User.Permissions.CanConfigureSystem;
        }
    }
}
