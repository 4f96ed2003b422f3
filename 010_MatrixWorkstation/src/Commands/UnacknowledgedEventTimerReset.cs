/*
 * Links an unacknowledged-event timer to operator activity, so that each acknowledgement sent and
 * each user change resets it until the returned handle is disposed.
 */
using System;
using System.Reactive.Linq;
using Matrix.Common;

namespace Matrix.Workstation.Commands
{
    internal static class UnacknowledgedEventTimerReset
    {
        public static IDisposable AutoReset(this UnacknowledgedEventTimer timer, SystemAcknowledgeCommander systemAcknowledgeCommander, Users.IUserLoginService userLoginService)
        {
            IDisposable[] subscriptions =
            {
                Observable.FromEventPattern(
                        handler => systemAcknowledgeCommander.AcknowledgeSent += handler,
                        handler => systemAcknowledgeCommander.AcknowledgeSent -= handler)
                    .Subscribe(_ => timer.Reset()),
                userLoginService.UserChanged.Subscribe(_ => timer.Reset())
            };

            // Disposing the returned handle ends both subscriptions together.
            return Disposable.Create(() => subscriptions.ForEach(s => s.Dispose()));
        }
    }
}
