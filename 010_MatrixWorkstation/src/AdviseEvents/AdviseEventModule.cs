/*
 * Sets up the advise-event feature when the workstation initializes. It takes the event cache from
 * application persistence, wraps it in a repository, sends locally raised events to the history
 * writer, replays any stored data-import result as advise events, and registers a factory for the
 * advise-events content pane. The repository is also given to the login service when that service
 * is the concrete UserLoginService. Dispose ends the history subscription.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.DataImport;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEventModule : IModule, IDisposable
    {
        public AdviseEventModule(
            ModularizationModule modularization,
            HistoryModule history,
            UserModule user)
        {
            Modularization = modularization;
            History = history;
            User = user;
        }

        private ModularizationModule Modularization { get; }

        private HistoryModule History { get; }

        private UserModule User { get; }

        private IDisposable EventLogger { get; set; }

        public IAdviseEventsRepository AdviseEventsRepository { get; private set; }

        void IModule.Initialize()
        {
            var adviseEvents = AppExecution.Current.Persistence.GetOrAdd(() => new AdviseEventCache());
            AdviseEventsRepository = new AdviseEventsRepository(adviseEvents);
            // The history logger subscribes before the import result is replayed, so the import
            // events added on the next line pass through it to history.
            EventLogger = AdviseEventsRepository.EventReceived.LogLocalEvents(History.HistoryWriter.Write);
            AdviseEventsRepository.LogImportResult(AppExecution.Current.Persistence.Get<DataImportResult>());
            Modularization.ContentPaneCatalog.Add(
                "AdviseEvents",
                () =>
                {
                    AdviseEventsPane pane = new AdviseEventsPane(new AdviseEventsPaneViewModel(
                        AdviseEventsRepository,
                        Modularization.DialogService,
                        new EventListReportPrinter()));
                    Workstation.Views.ContentPaneEx.SetContentViewPermission(pane, new StatusClassViewPermission(User.UserLoginService));
                    return pane;
                });
            
            if (User.UserLoginService is UserLoginService userService)
            {
                userService.AdviseEventReporter = AdviseEventsRepository;
            }
        }

        public void Dispose()
        {
            EventLogger?.Dispose();
        }
    }
}
