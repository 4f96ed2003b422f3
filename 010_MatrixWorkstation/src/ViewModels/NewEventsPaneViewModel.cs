/*
 * Supplies the new-events pane, which shows the unacknowledged list from MainEventListService and
 * stores its column orders and widths in the new-events fields of WorkstationData, apart from the
 * acknowledged pane's layout.
 */
using System.Collections.Generic;
using System.Linq;

using Prism.Events;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NewEventsPaneViewModel : EventsPaneViewModel
    {
        public NewEventsPaneViewModel(MainEventListService monitoredEventService,
                                      DeviceContextMenuViewModelFactory menuFactory,
                                      IEventAggregator eventAggregator,
                                      WorkstationData workstationData,
                                      IMatrixDataCache matrixDataCache,
                                      ViewPermission viewPermission)
            : base(monitoredEventService, menuFactory, eventAggregator, workstationData, matrixDataCache, viewPermission)
        {
        }

        /// <summary>
        /// New events are the unacknowledged ones, so this value picks that list for the base pane.
        /// </summary>
        protected override MainEventListService.ListType ListType => MainEventListService.ListType.Unacknowledged;

        protected override IList<int> ColumnOrders
        {
            get
            {
                return WorkstationData.NewEventsColumnOrders.ToList();
            }

            set
            {
                WorkstationData.NewEventsColumnOrders = value;
            }
        }

        protected override IList<int> ColumnWidths
        {
            get
            {
                // Returns a copy made by ToList, so edits reach WorkstationData only when the
                // whole list is set back.
                return WorkstationData.NewEventsColumnWidths.ToList();
            }

            set
            {
                WorkstationData.NewEventsColumnWidths = value;
            }
        }
    }
}
