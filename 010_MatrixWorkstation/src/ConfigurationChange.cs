/*
 * Forces a Windows log-off when the system mode or the mass notification mode differs from the
 * values seen on the first call. The first call to Run only stores both values in static
 * properties. Each later call compares the current configuration with that stored baseline. On a
 * difference it may clear the saved layouts, then shows a countdown dialog and asks Windows to log
 * the user off. Finally it throws AppStartException, so the caller's startup path stops there.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Globalization;

    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Common.Interop.User32;
    using Matrix.Common.Ui;
    using Matrix.Common.Ui.ViewModels;
    using Matrix.Common.Ui.Views;

    internal static class ConfigurationChange
    {
        /// <summary>
        /// Static, so the baseline lasts for the life of the process; null until the first Run
        /// stores it.
        /// </summary>
        private static SystemModeEnum? StartupSystemMode { get; set; }

        private static MassNotificationMode? StartupMassNotificationMode { get; set; }

        public static void Run(ISystemConfiguration systemConfiguration, MatrixData matrixData, WorkstationData workstationData, Action logOff)
        {
            // A missing value marks the first call: the baseline is recorded and nothing is
            // compared.
            if (!StartupMassNotificationMode.HasValue || !StartupSystemMode.HasValue)
            {
                StartupSystemMode = systemConfiguration.SystemMode;
                StartupMassNotificationMode = matrixData.MassNotificationMode;
            }
            else
            {
                bool systemModeChanged = StartupSystemMode.Value != systemConfiguration.SystemMode;
                if (systemModeChanged)
                {
                    // Layouts are cleared only when TEST_MONITORING is the old or the new mode;
                    // e.g. PPCU to TEST_MONITORING clears them, while a change between two other
                    // modes keeps them.
                    if (SystemModeEnum.TEST_MONITORING.In(new Enum[] { StartupSystemMode.Value, systemConfiguration.SystemMode }))
                    {
                        workstationData.MultiLayoutXml = string.Empty;
                        workstationData.SingleLayoutXml = string.Empty;
                    }
                }

                // Either change alone is enough to require the log-off.
                if (systemModeChanged || StartupMassNotificationMode.Value != matrixData.MassNotificationMode)
                {
                    var logOffText = "Log Off Now";

                    // ShowDialog blocks until the countdown window closes; the message text is
                    // rebuilt from the time value the view model supplies, which fills the %1
                    // placeholder.
                    new CountdownWindow(
                        new CountdownWindowViewModel(
                            TranslatorExtensions.Translate("Workstation", 1955),
                            time =>
                                TranslatorExtensions.Translate(
                                    "The system mode has changed and this PC will need to log off for the changes to take effect.",
                                    6498) + " " + TranslatorExtensions.Translate(
                                    "The system will automatically restart in %1 seconds.",
                                    6496,
                                    time.ToString(CultureInfo.CurrentCulture)),
                            _ => TranslatorExtensions.Translate(logOffText, 6497))).ShowDialog();

                    // The log-off is requested after the dialog closes, flagged as a planned
                    // software maintenance shutdown.
                    NativeMethods.ExitWindowsEx(Constants.EWX_LOGOFF, (Constants.SHTDN_REASON_MAJOR_SOFTWARE | Constants.SHTDN_REASON_MINOR_MAINTENANCE | Constants.SHTDN_REASON_FLAG_PLANNED));

                    // Callers of Run must expect this exception after a change; it keeps startup
                    // from going on while Windows logs off.
                    throw new AppStartException();
                }
            }
        }
    }
}
