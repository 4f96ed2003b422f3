/*
 * Supplies the acknowledged-events pane, a version of the shared events pane that shows the
 * acknowledged list from MainEventListService and keeps its column layout in the
 * acknowledged-events fields of WorkstationData. The constructor only passes its services to the
 * base class, so the overrides below are all that set it apart from the new-events pane.
 */
using System.Collections.Generic;
using System.Linq;

using Prism.Events;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class AcknowledgedEventsPaneViewModel : EventsPaneViewModel
    {
        public AcknowledgedEventsPaneViewModel(MainEventListService monitoredEventService,
                                               DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
                                               IEventAggregator eventAggregator,
                                               WorkstationData workstationData,
                                               IMatrixDataCache matrixDataCache,
                                               ViewPermission viewPermission)
          : base(monitoredEventService, deviceContextMenuViewModelFactory, eventAggregator, workstationData, matrixDataCache, viewPermission)
        {
        }

        /// <summary>
        /// Selects which of the service's lists the base pane shows.
        /// </summary>
        protected override MainEventListService.ListType ListType => MainEventListService.ListType.Acknowledged;

        protected override IList<int> ColumnOrders
        {
            get
            {
                // ToList builds a new list, so changes to the returned list leave WorkstationData
                // unchanged until a list is assigned back through the setter.
                return WorkstationData.AcknoweldgedEventsColumnOrders.ToList();
            }

            set
            {
                WorkstationData.AcknoweldgedEventsColumnOrders = value;
            }
        }

        protected override IList<int> ColumnWidths
        {
            get
            {
                return WorkstationData.AcknoweldgedEventsColumnWidths.ToList();
            }

            set
            {
                WorkstationData.AcknoweldgedEventsColumnWidths = value;
            }
        }
    }
}
