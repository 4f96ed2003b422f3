using System.ComponentModel;
using System.IO;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> An external application menu item. </summary>
    internal abstract class ExternalApplicationMenuItem : MenuItemViewModel
    {
        /// <summary> Initializes a new instance of the <see cref="ExternalApplicationMenuItem" /> class. </summary>
        /// <param name="name">        The name of the menu item. </param>
        /// <param name="fileSystem">  The file system. </param>
        /// <param name="processManager"> The process manager. </param>
        protected ExternalApplicationMenuItem(
            string name,
            IMatrixFileSystem fileSystem,
            ProcessManager processManager)
            : base(name)
        {
            FileSystem = fileSystem;
            ProcessManager = processManager;
        }

        /// <summary> Gets the process manager. </summary>
        /// <value> The process manager. </value>
        protected ProcessManager ProcessManager { get; }

        /// <summary> Gets the file system. </summary>
        /// <value> The file system. </value>
        protected IMatrixFileSystem FileSystem { get; }

        /// <summary> Gets the application file path. </summary>
        /// <value> The application file path. </value>
        protected string FilePath { get; set; }

        /// <summary> Gets the command line arguments. </summary>
        /// <value> The command line arguments. </value>
        protected string Arguments { get; set; }

        /// <summary> Gets the name of the process. </summary>
        /// <value> The name of the process. </value>
        protected string ProcessName => Path.GetFileName(FilePath);

        /// <inheritdoc />
        protected override void Execute()
        {
            // A missing executable makes the click a silent no-op.
            if (FileSystem.FileExists(FilePath))
            {
                // A running instance is brought forward instead of starting a second copy.
                if (ProcessManager.IsRunning(ProcessName))
                {
                    ProcessManager.Show(Path.GetFileName(FilePath));
                }
                else
                {
                    try
                    {
                        ProcessManager.Start(FilePath, Arguments);
                    }
                    catch (Win32Exception exception) when (!string.IsNullOrEmpty(exception.Message))
                    {
                        new DialogService().OpenMessage(exception.Message);
                    }

                    // Runs even when the start failed, so overrides must tolerate a process that
                    // never appears.
                    ShowWindow();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses that need extra work to bring the started window forward; does
        /// nothing by default.
        /// </summary>
        protected virtual void ShowWindow()
        {
        }
    }
}
