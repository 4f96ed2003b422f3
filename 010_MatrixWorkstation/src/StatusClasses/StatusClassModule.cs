using System;
using Matrix.Common;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.StatusClasses
{
    /// <summary> A status class module. </summary>
    /// <seealso cref="T:Matrix.Common.IModule"/>
    /// <seealso cref="T:System.IDisposable"/>
    internal sealed class StatusClassModule : IModule, IDisposable
    {
        // This monitor instance is stored to prevent garbage collection and a need to make the event aggregator a weak reference.
        private StatusClassMonitor StatusClassMonitor { get; set; }

        /// <summary> Initializes a new instance of the <see cref="StatusClassModule" /> class. </summary>
        /// <param name="modularization"> The modularization module. </param>
        /// <param name="data">           The long-lived data module. </param>
        /// <param name="user">           The user module. </param>
        /// <param name="adviseEvent">    The advise event module. </param>
        /// <param name="eventList">      The event list module. </param>
        public StatusClassModule(
            ModularizationModule modularization,
            DataModule data,
            UserModule user,
            AdviseEventModule adviseEvent,
            EventListModule eventList)
        {
            Modularization = modularization;
            Data = data;
            User = user;
            AdviseEvent = adviseEvent;
            EventList = eventList;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private UserModule User { get; }

        private AdviseEventModule AdviseEvent { get; }

        private EventListModule EventList { get; }

        /// <inheritdoc />
        void IModule.Initialize()
        {
            // Created first because the view model below depends on it.
            this.StatusClassMonitor = new StatusClassMonitor(Data.MatrixDataCache, Modularization.EventAggregator, AdviseEvent.AdviseEventsRepository);

            var viewPermission = new StatusClassViewPermission(User.UserLoginService);

            Modularization.ViewModelLocator.Register(
                new StatusClassesViewModel(StatusClassMonitor, Modularization.ModularView, viewPermission));
            
            Modularization.ViewModelLocator.Register(
                new BackgroundActivationsMenuItem(Modularization.ModularView, Data.MatrixDataCache, User.UserLoginService));

            var statusClassEventsContentPaneFactory = new StatusClassEventsContentPaneFactory(
                Data.MatrixDataCache,
                EventList.EventListPaneFactory,
                viewPermission,
                Modularization.EventAggregator);

            // The "{0}" placeholder becomes the status class id, which the factory reads after the
            // underscore.
            Modularization.ContentPaneCatalog.Add("StatusClassEvents_{0}", statusClassEventsContentPaneFactory);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Null when Initialize never ran.
            this.StatusClassMonitor?.Dispose();
        }
    }
}
