using System;
using System.Reactive.Linq;

using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using static Matrix.Common.TranslatorExtensions;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> The system configuration menu item. </summary>
    internal sealed class ConfigurationToolMenuItem : ExternalApplicationMenuItem
    {
        /// <summary> Initializes a new instance of the <see cref="ConfigurationToolMenuItem" /> class. </summary>
        /// <param name="fileSystem"> The file system. </param>
        /// <param name="processManager"> The process manager. </param>
        /// <param name="userLoginService"> The user login service. </param>
        public ConfigurationToolMenuItem(
            IMatrixFileSystem fileSystem,
            ProcessManager processManager,
            IUserLoginService userLoginService)
            : base(TranslateUi("Launch Configuration Tool", 6128), fileSystem, processManager)
        {
            // Assigned before the subscription below, because UpdateIsVisible reads it.
            UserLoginService = userLoginService;

            var app = new MatrixApplication(AppType.SysLdrCfg);

            // The tool is located from its application registration rather than from a configured
            // path.
            FilePath = Matrix.Common.FileSystem.CombinePaths(app.ApplicationPath, app.ExeName);
            // Quoted so that a database path containing spaces stays a single argument.
            Arguments = $@"""{FileSystem.LiveSystem.MatrixDbFile}""";

            // Visibility follows the logged-in user; it is also set once now because the
            // subscription does not run for the current user.
            UserLoginService.UserChanged.Subscribe(_ => UpdateIsVisible());
            UpdateIsVisible();
        }

        private IUserLoginService UserLoginService { get; }

        /// <summary>
        /// Unlike the VeriFire items, this one is not hidden when the executable is missing;
        /// Execute then does nothing.
        /// </summary>
        private void UpdateIsVisible()
        {
            IsVisible = UserLoginService.User.Permissions.CanConfigureSystem;
        }
    }
}
