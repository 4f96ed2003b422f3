namespace Matrix.Workstation.TextPaging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Matrix.Common;
    using Matrix.Workstation.AdviseEvents;

    /// <summary> A text paging module. </summary>
    /// <seealso cref="T:Matrix.Common.IModule"/>
    /// <seealso cref="T:System.IDisposable"/>
    internal sealed class TextPagingModule : IModule, IDisposable
    {
        /// <summary> Initializes a new instance of the <see cref="TextPagingModule" /> class. </summary>
        /// <param name="modularization"> The modularization module. </param>
        /// <param name="data">           The long-lived data module. </param>
        /// <param name="adviseEvent">    The advise event module. </param>
        public TextPagingModule(ModularizationModule modularization, DataModule data, AdviseEventModule adviseEvent)
        {
            Modularization = modularization;
            Data = data;
            AdviseEvent = adviseEvent;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private AdviseEventModule AdviseEvent { get; }

        private IEnumerable<IDisposable> Disposables { get; set; }

        /// <inheritdoc />
        void IModule.Initialize()
        {
            // Without the text paging key permission, nothing is created and Dispose has nothing
            // to release.
            if (Data.KeyPermissions.CanTextPage)
            {
                // The server is kept across module lifetimes through persistence, so it is not
                // disposed here.
                TapPagerServer server =
                    AppExecution.Current.Persistence.GetOrAdd(() => TapPagerServer.Instance);

                var logger = new Logger(AdviseEvent.AdviseEventsRepository);
                var configuration = new Configuration(Data.WorkstationData, Data.MatrixDataCache);

                // Configure runs before events are forwarded, so the first send finds the server
                // configured.
                var transport = new Transport(logger, server);
                transport.Configure(configuration);

                // Disposed in reverse: the subscriptions first, then the transport they use.
                Disposables = new IDisposable[]
                {
                    transport,
                    EventMonitor.ForwardEvents(Modularization.EventAggregator.GetEvent<EventUpdateEvent>(), transport, configuration),
                    Configuration.MonitorChanges(Data.WorkstationData, transport, configuration)
                };

                // Only logs a warning; pages beyond the limit are cut off by Take in EventMonitor.
                Configuration.Verify(configuration, logger);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Disposables?.Reverse().ForEach(d => d.Dispose());
        }
    }
}
