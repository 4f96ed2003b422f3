/*
 * Holds the bindable status class tiles in the monitor's enumeration order and keeps them current.
 * The constructor subscribes to the monitor's Update event, then builds one view model per status
 * class and indexes them by id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.StatusClasses
{
    internal sealed class StatusClassesViewModel : ObservableCollection<StatusClassViewModel>
    {
        private Dictionary<int, StatusClassViewModel> StatusClassMap { get; set; } = new Dictionary<int, StatusClassViewModel>();

        public StatusClassesViewModel(IStatusClassMonitor statusClassMonitor, ModularView modularView, StatusClassViewPermission viewPermission)
        {
            StatusClassMonitor = statusClassMonitor;
            ModularView = modularView;
            ViewPermission = viewPermission;
            // Until Load builds the map, the map is empty, so any update that arrives earlier is
            // dropped.
            StatusClassMonitor.Update += OnUpdate;
            Load();
        }

        private IStatusClassMonitor StatusClassMonitor { get; }
        private ModularView ModularView { get; }
        private StatusClassViewPermission ViewPermission { get; }
        private void Load()
        {
            this.Clear();
            StatusClassMonitor.Select(s => new StatusClassViewModel(s, ModularView, ViewPermission)).ForEach(Add);
            // ToDictionary needs distinct ids. StatusClassMonitor provides them because its
            // classes come from a dictionary keyed by id.
            StatusClassMap = this.ToDictionary(s => s.Id);
        }

        private void OnUpdate(object sender, StatusClassMonitor.StatusClass e)
        {
            // Only the count and the unacknowledged flag change; updates for unknown ids are
            // ignored.
            var statusClass = StatusClassMap.GetValueOrDefault(e.Id);
            if (statusClass != null)
            {
                statusClass.EventCount = e.EventCount;
                statusClass.HasUnacknowledgedEvents = e.HasUnacknowledgedEvents;
            }
        }
    }
}
