using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;

using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using static Matrix.Common.TranslatorExtensions;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> The VeriFire Tools menu item. </summary>
    internal sealed class VeriFireToolsMenuItem : ExternalApplicationMenuItem
    {
        /// <summary>
        /// Starts signalled; it allows only one focusing attempt at a time, and WaitOne(0) takes
        /// the slot.
        /// </summary>
        private AutoResetEvent FocusWaitEvent { get; } = new AutoResetEvent(true);

        /// <summary> Initializes a new instance of the <see cref="VeriFireToolsMenuItem" /> class. </summary>
        /// <param name="fileSystem"> The file system. </param>
        /// <param name="processManager"> The process manager. </param>
        /// <param name="userLoginService"> The user login service. </param>
        public VeriFireToolsMenuItem(
            IMatrixFileSystem fileSystem,
            ProcessManager processManager,
            IUserLoginService userLoginService)
            : base(TranslateUi("Open VeriFire Tools", 4684), fileSystem, processManager)
        {
            UserLoginService = userLoginService;

            FilePath = fileSystem.Pc.VeriFireToolsFile;
            IsConfigured = fileSystem.FileExists(FilePath);

            UserLoginService.UserChanged.Subscribe(_ => UpdateIsVisible());
            UpdateIsVisible();
        }

        private IUserLoginService UserLoginService { get; }

        private IDisposable VeriFireWindowPoller { get; set; }

        private bool IsConfigured { get; }

        private void UpdateIsVisible()
        {
            IsVisible = IsConfigured && UserLoginService.User.Permissions.CanConfigureSystem;
        }

        // VeriFire Tools (vft) elects to pop up a message swap after launch and this will have focus.
        // Try to foreground VeriFire Tools by searching for the foreground window every second.
        // Give up after 25 seconds in case vft doesn't have a window (exits due to errors).
        protected override void ShowWindow()
        {
            string processName = Path.GetFileName(FilePath);

            // A second click while a focusing attempt is running does not start another poller.
            if (processName != null && FocusWaitEvent.WaitOne(0))
            {
                // Ensures EndFocusing runs only once, whether the poller or the timeout gets there
                // first.
                var focusedEvent = new AutoResetEvent(true);

                VeriFireWindowPoller = TaskHelpers.Poll(
                    () =>
                    {
                        // process may look for it's main window for a while on startup.
                        if (ProcessManager.Show(processName))
                        {
                            if (focusedEvent.WaitOne(0))
                            {
                                EndFocusing();
                            }
                        }
                    }, 1000);

                // Timeout: 25000 ms, roughly 25 polls at one per second, after which polling stops
                // even if no window appeared.
                TaskHelpers.Delay(
                    () =>
                    {
                        if (focusedEvent.WaitOne(0))
                        {
                            EndFocusing();
                        }
                    }, 25000);
            }
        }

        /// <summary>
        /// Stops polling and frees the slot for the next launch.
        /// </summary>
        private void EndFocusing()
        {
            VeriFireWindowPoller?.Dispose();
            FocusWaitEvent.Set();
        }
    }
}
