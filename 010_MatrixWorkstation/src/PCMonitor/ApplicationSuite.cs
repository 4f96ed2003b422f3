/*
 * Starts the suite's licensed applications, reports whether any other suite executable is running,
 * and offers a helper that starts the suite once the hardware key becomes valid. IsRunning scans
 * the applications directory and its subfolders for executables and asks the process abstraction
 * about each one. Start tries every AppType value in turn. AutoStart polls the key state every
 * 1000 ms and disposes its own poll after the first successful start.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.Linq;
    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Common.Ui;

    internal sealed class ApplicationSuite : IApplicationSuite
    {
        public ApplicationSuite(IMatrixFileSystem fileSystem, IHardwareKey key, IProcess process)
            => (this.FileSystem, this.Key, this.Process) = (fileSystem, key, process);

        private IMatrixFileSystem FileSystem { get; }

        private IHardwareKey Key { get; }

        private IProcess Process { get; }

        public bool IsRunning
        {
            get
            {
                var exeName = this.FileSystem.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath);
                // Names are compared in upper case, so case does not matter. For example, a host
                // executable "Monitor" excludes "MONITOR" and "MONITOR.VSHOST" from the check.
                var allowedFiles = new[] { exeName.ToUpperInvariant(), (exeName + ".VSHOST").ToUpperInvariant(), "LDCTIMESERVICE" };
                return this.FileSystem.GetFiles(this.FileSystem.Applications.Directory, "*.exe", true).Any(
                    file => !(this.FileSystem.GetFileNameWithoutExtension(file)?.ToUpperInvariant()).In(allowedFiles) && this.Process.IsProcessRunning(file));
            }
        }

        public void Start()
        {
            foreach (AppType appType in Enum.GetValues(typeof(AppType)))
            {
                var app = new MatrixApplication(appType);
                // An application is launched only if the key licenses its type and it is marked to
                // run at startup. If its name is empty or its file is missing, it is skipped
                // without a message.
                if (this.Key.IsValidAppType(appType) && app.CanRunAtStartup)
                {
                    string exeName = app.ExeName;
                    if (!string.IsNullOrEmpty(exeName))
                    {
                        var path = this.FileSystem.Applications.GetApplicationFile(appType, exeName);
                        if (this.FileSystem.FileExists(path))
                        {
                            this.Process.Start(path);
                        }
                    }
                }
            }
        }

        public static IDisposable AutoStart(IApplicationSuite applicationSuite, IHardwareKey key)
        {
            IDisposable poll = Disposable.Empty;
            // The lambda captures the variable poll, not its value. Dispose therefore acts on
            // whatever poll holds when the callback runs: Disposable.Empty until TaskHelpers.Poll
            // returns, and the returned poll after that.
            poll = TaskHelpers.Poll(
                () =>
                {
                    if (key.State == KeyEnumState.KEYST_VALID)
                    {
                        applicationSuite.Start();
                        poll.Dispose();
                    }
                },
                1000);
            return poll;
        }
    }
}
