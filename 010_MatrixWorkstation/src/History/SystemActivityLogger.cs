/*
 * Writes one startup entry to the system log, with different text for a normal start and for
 * loading an imported configuration. It then subscribes to user events. A login is logged with the
 * user's name. A null user or the default user is logged as a log-off, and a failed attempt is
 * logged with the name that was tried. The handlers are subscribed through SubscribeUi.
 */
namespace Matrix.Workstation.History {
    using System.Reactive.Linq;
    using Common;
    using Common.Db;
    using Workstation;
    using Workstation.Client;
    using Workstation.Users;


    internal static class SystemActivityLogger {
        public static void Run(SystemLogger systemLogger, IEventAggregator eventAggregator, bool isImport)
        {
            if (!isImport) {
                systemLogger.Log(TranslatorExtensions.Translate("Software is being Initialized", 1699));
            }
            else {
                systemLogger.Log(TranslatorExtensions.Translate("Loading new system configuration. Reconnecting to network.", 6829));
            }

            ObservablePrismExtensions.SubscribeUi(eventAggregator.GetEvent<UserChangedEvent>().Select(e => e.User), user =>
                systemLogger.Log(user == null || user.Id == DbUser.DefaultUserID ? TranslatorExtensions.Translate("User logged off", 10936) : TranslatorExtensions.Translate("User %1 logged in", 6006, user.NameFml)));

            ObservablePrismExtensions.SubscribeUi(eventAggregator.GetEvent<UserChangeFailedEvent>().Select(e => e.Username), userName => systemLogger.Log(TranslatorExtensions.Translate("User %1 failed login attempt", 11050, userName)));
        }
    }
}
