/*
 * Ends the workstation session: Shutdown writes the user's exit to the system log, logs the user
 * out and stops the application. It also runs when the Windows session ends. It refuses while test
 * monitoring is active and carries out the exit steps at most once.
 */
using Matrix.Common;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Microsoft.Win32;

namespace Matrix.Workstation
{
    internal sealed class ShutdownService
    {
        public ShutdownService(IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, IUserLoginService userLoginService, AppExecution appExecution, SystemLogger systemLogger)
        {
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            UserLoginService = userLoginService;
            AppExecution = appExecution;
            SystemLogger = systemLogger;

            // A Windows logoff or system shutdown goes through the same Shutdown path, including
            // the test-monitoring refusal.
            SystemEvents.SessionEnding += (s, e1) => Shutdown();
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private bool IsShutdown { get; set; }
        private IEventAggregator EventAggregator { get; }
        private AppExecution AppExecution { get; }
        private IUserLoginService UserLoginService { get; }
        private SystemLogger SystemLogger { get; }

        public void Shutdown()
        {
            // While test monitoring is active a message is shown and nothing stops; this check
            // comes before the IsShutdown flag is set, so a refused call does not block a later
            // one.
            if (MatrixDataCache != null)
            {
                if (MatrixDataCache.IsTestMonitoringActive)
                {
                    new DialogService().OpenMessage(MLStrings.TestMonitoringInProgressCannotExit, "");
                    return;
                }
            }

            // The lock makes the check and the set one step, so only the first of several
            // concurrent or repeated calls goes on to log out and stop.
            lock (this)
            {
                if (IsShutdown) return;

                IsShutdown = true;
            }

            // %1 in the log text is replaced with the user's name; with no user, Replace receives
            // null and simply removes the placeholder.
            SystemLogger.Log(MLStrings.UserExitingSoftwareLogMessage.Replace("%1", UserLoginService.User?.NameFml));
            UserLoginService.LogOut();
            AppExecution.Stop(true);
        }

        /// <summary>
        /// Logs the user out without the test-monitoring check, the exit log entry or stopping the
        /// application.
        /// </summary>
        public void ImmediateLogOut()
        {
            UserLoginService.LogOut();
        }
    }
}
