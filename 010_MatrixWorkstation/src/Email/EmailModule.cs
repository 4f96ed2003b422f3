/*
 * Sets up email sending, but only when the user's key permissions allow it. It builds the queue,
 * logger, configuration, message factory and transport. It then keeps the transport and two
 * subscriptions: one forwards events and one watches configuration changes. Without the permission
 * nothing is created and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Workstation.AdviseEvents;

namespace Matrix.Workstation.Email
{
	internal sealed class EmailModule : Common.IModule, IDisposable
	{
		public EmailModule(ModularizationModule modularization, DataModule data, AdviseEventModule adviseEvent)
		{
			Data = data;
			Modularization = modularization;
			AdviseEvent = adviseEvent;
		}

		private DataModule Data { get; }
		private ModularizationModule Modularization { get; }
		private AdviseEventModule AdviseEvent { get; }
		private IEnumerable<IDisposable> Disposables { get; set; }

		void Common.IModule.Initialize()
		{
			if (Data.KeyPermissions.CanEmail)
			{
				// The queue comes from application persistence, so an instance that is already
				// stored there is reused rather than replaced.
				var messageQueue = AppExecution.Current.Persistence.GetOrAdd(() => new EmailMessageQueue());
				var logger = new Logger(AdviseEvent.AdviseEventsRepository);
				var configuration = new Configuration(Data.WorkstationData, Data.MatrixDataCache);
				var emailMessageFactory = new EmailMessageFactory(Data.MatrixFileSystem, configuration);
				var transport = new Transport(logger, messageQueue, Data.MatrixDataCache, Data.MatrixFileSystem, Data.WorkstationData);

				// The transport is configured before event forwarding is subscribed.
				transport.Configure(configuration);

				Disposables = new IDisposable[]
				{
					transport
					, EventMonitor.ForwardEvents(Modularization.EventAggregator, transport, configuration, emailMessageFactory)
					, Configuration.MonitorChanges(Data.WorkstationData, transport, configuration)
				};

				Configuration.Verify(configuration, logger);
			}
		}

        public void Dispose()
		{
            // Disposes in reverse order, so the configuration monitor and the event forwarder stop
            // before the transport they feed is disposed.
            Disposables?.Reverse().ForEach(disposable => disposable.Dispose());
        }
	}
}
