/*
 * Logs the user out automatically after inactivity. It builds an InactivityMonitor from the
 * workstation's timeout, rebuilds it whenever that timeout changes, and stops the current one on
 * Dispose.
 */
using System;
using System.Reactive.Linq;

namespace Matrix.Workstation.Users
{
    using Common;

    internal sealed class UserActivityService : IDisposable
    {
        public UserActivityService(IUserLoginService userLoginService, WorkstationData workstationData)
        {
            UserLoginService = userLoginService;
            WorkstationData = workstationData;
            MonitorInactivity();
            WorkstationData.InactivityTimeoutChanged += (sender, e) =>
            {
                // The old monitor is disposed before the replacement is made, so only one can
                // fire.
                InactivityMonitor?.Dispose();
                MonitorInactivity();
            };
        }

        private IUserLoginService UserLoginService { get; }

        private WorkstationData WorkstationData { get; }

        private IDisposable InactivityMonitor { get; set; }

        public void Dispose()
        {
            InactivityMonitor?.Dispose();
        }

        private void MonitorInactivity()
        {
            InactivityMonitor = MonitorInactivity(WorkstationData.InactiveTimeout, UserLoginService.LogOutAutomactically);
        }

        private static IDisposable MonitorInactivity(int timeoutSeconds, Action timeoutAction)
        {
            if (timeoutSeconds > 0)
            {
                // The setting is multiplied by 60000, so a value of 5 gives 300000.
                var inactivityMonitor = new InactivityMonitor(timeoutSeconds * 60000, 1000);
                inactivityMonitor.Inactivity += (sender, e) => timeoutAction();

                return inactivityMonitor;
            }

            // A zero or negative timeout disables monitoring. Disposable.Empty keeps later Dispose
            // calls free of null checks.
            return Disposable.Empty;
        }
    }
}
