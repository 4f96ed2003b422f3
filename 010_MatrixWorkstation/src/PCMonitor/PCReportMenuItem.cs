/*
 * Menu item that generates the local machine report on a background thread, writes it to the
 * suite's report file and then tells the user where it was saved. A static flag skips clicks while
 * a generation is running. Failures are logged, not shown.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.Threading;
    using Matrix.Common;
    using Matrix.Common.Ui;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class PCReportMenuItem : MenuItemViewModel
    {
        /// <summary>
        /// The flag is static, so it is shared by every instance of this menu item.
        /// </summary>
        private static bool _isExecuting;

        public PCReportMenuItem(IMatrixFileSystem fileSystem, IPCReportGenerator pcReportGenerator, IMessageDialog messageDialog, IDispatcher dispatcher)
            : base(Translate("Generate Local Machine Report", 8377))
        {
            this.FileSystem = fileSystem;
            this.PcReportGenerator = pcReportGenerator;
            this.MessageDialog = messageDialog;
            this.Dispatcher = dispatcher;
        }

        private IMatrixFileSystem FileSystem { get; }

        private IMessageDialog MessageDialog { get; }

        private IPCReportGenerator PcReportGenerator { get; }

        private IDispatcher Dispatcher { get; }

        protected override void Execute()
        {
            // The flag is set only once the new thread runs. For starts that come close together,
            // the lock below is what makes generations run one after another.
            if (_isExecuting)
            {
                return;
            }

            new Thread(() =>
            {
                _isExecuting = true;
                try
                {
                    lock (this.PcReportGenerator)
                    {
                        var pcReport = this.PcReportGenerator.Generate();
                        this.FileSystem.WriteText(this.FileSystem.Matrix.PcReportFile, pcReport);

                        // The message is posted through the dispatcher because this code runs on
                        // the background thread, not the UI thread.
                        this.Dispatcher.InvokeUiIdle(() => this.MessageDialog.OpenMessage(Translate("Local Machine Report has been saved to %1", 8376, new[] { this.FileSystem.Matrix.PcReportFile })));
                    }
                }
                catch (Exception exception)
                {
                    LoggerProvider.Current.Log(exception);
                }
                finally
                {
                    // The flag is cleared in finally, so a failed generation does not block later
                    // clicks.
                    _isExecuting = false;
                }
            })
            .Start();
        }
    }
}
