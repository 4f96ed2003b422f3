/*
 * Handles expiry of the unacknowledged-event timer for a user with local control. It reports an
 * advise event and logs the user out unless test monitoring is active. When UL control is
 * permitted, it then runs the macro whose name is configured.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.AdviseEvents;
using System.Linq;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Commands
{
    /// <summary>
    /// Holds the services needed for the timeout, and Execute is called with the timer
    /// configuration that names the macro.
    /// </summary>
    internal class UnacknowledgedEventTimeOutAction
    {
        public UnacknowledgedEventTimeOutAction(
            MacroExecuter macroExecuter,
            IMatrixDataCache matrixDataCache,
            KeyPermissions keyPermissions,
            IUserLoginService userLoginService,
            IAdviseEventReporter adviseEventReporter
            )
        {
            MacroExecuter = macroExecuter;
            MatrixDataCache = matrixDataCache;
            KeyPermissions = keyPermissions;
            UserLoginService = userLoginService;
            AdviseEventReporter = adviseEventReporter;
        }
        private MacroExecuter MacroExecuter { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private KeyPermissions KeyPermissions { get; }
        private IUserLoginService UserLoginService { get; }
        private IAdviseEventReporter AdviseEventReporter { get; }

        // [FYI] We should logout the user first and then exceute the macro.
        public void Execute(UnacknowledgedEventTimerConfiguration configuration)
        {
            // A user without local control gets no advise event, no logout and no macro.
            if (!UserLoginService.User.Permissions.HasLocalControl)
            {
                return;
            }

            AdviseEventReporter.Add(new AdviseEvent(@"Unacked Event Timeout".Translate(), @"Unacked".Translate()));

            // During test monitoring the user stays logged in, and a second advise event records
            // the reason.
            if (MatrixDataCache != null && MatrixDataCache.IsTestMonitoringActive)
            {
                AdviseEventReporter.Add(new AdviseEvent(MLStrings.TestMonitoringInProgressCannotLogoutOnUnackedTimeout,@"Unacked".Translate()));
            }
            else
            {
                UserLoginService.LogOut();
            }

            // Finds the macro by exact name, and a missing macro or one with a multi-function
            // action is not run.
            if (KeyPermissions.CanUlControl)
            {
                var macro = MatrixDataCache.Macros.FirstOrDefault(m => m.Name == configuration.Macro);
                if (macro != null && macro.MultiFunctionAction == DbMacroMultiFunctionActionEnum.None)
                {
                    MacroExecuter.Execute(macro, @"Unacked Event Timeout".Translate(), true);
                }
            }
        }
    }
}
