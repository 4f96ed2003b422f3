/*
 * Holds the state of a popup that shows a device's monitored events one at a time. Previous and
 * next commands wrap around the list, and a close command raises Closed. The constructor records
 * the device's description, type and key, wraps each monitored event, and selects the focus event
 * or else the first event. UpdateEvent swaps in the entry for a changed event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Matrix.Common;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class DevicePopupWindowViewModel : BindableBase
    {
        /// <summary>
        /// The potential positions of the popup in relation to the 
        /// device.
        /// </summary>
        public enum Position
        {
            Left,
            Top,
            Right,
            Bottom
        }

        public event EventHandler Closed;

        private WorkstationData WorkstationData { get; }

        public DevicePopupWindowViewModel(IDevice device, IEvent focusEvent, Rect rectangle, WorkstationData workstationData, Color normalColor, Position[] positions = null)
        {
            Rectangle = rectangle;
            WorkstationData = workstationData;
            // When the device has a smoke control device, NormalColor keeps the default Color
            // value.
            if (device?.SmokeControlDevice == null)
            {
                NormalColor = normalColor;
            }
            
            // With no preference given, placement tries Bottom first and then Top.
            PositionPreference = positions ?? new[] { Position.Bottom, Position.Top };

            Description = device.ToString(WorkstationData.DeviceLabelFormat);
            Type = device.DeviceType.Description.Translate(device.DeviceType.NumDescription);
            DeviceKey = device.Key;

            foreach (var e in device.Events.Where(e => e.IsMonitored))
            {
                Events.Add(new DeviceDetailsEventViewModel(e));
                if (e.Key == focusEvent?.Key)
                {
                    // Events.Last() is the wrapper just added for this event, so the selection
                    // follows the focus event's key.
                    SelectedEvent = Events.Last();
                }
            }

            if (SelectedEvent == null)
            {
                SelectedEvent = Events.FirstOrDefault();
            }

            PreviousEventCommand = new DelegateCommand(PreviousEvent);
            NextEventCommand = new DelegateCommand(NextEvent);
            CloseCommand = new DelegateCommand(() =>
            {
                Closed?.Invoke(this, EventArgs.Empty);
            });
        }

        public string DeviceKey { get; }

        public string Description { get; }

        public string Type { get; }

        public Color NormalColor { get; }

        public ObservableCollection<DeviceDetailsEventViewModel> Events { get; } = new ObservableCollection<DeviceDetailsEventViewModel>();

        public DeviceDetailsEventViewModel SelectedEvent
        {
            get => _selectedEvent;
            set => SetProperty(ref _selectedEvent, value);
        }

        private DeviceDetailsEventViewModel _selectedEvent;

        /// <summary>
        /// The index is one-based for display, so the third event shows 3. With nothing selected,
        /// IndexOf returns -1, which gives 0.
        /// </summary>
        public int SelectedEventIndex => Events.IndexOf(SelectedEvent) + 1;

        public Rect Rectangle { get; }

        public Position[] PositionPreference { get; }

        public ICommand PreviousEventCommand { get; }

        public ICommand NextEventCommand { get; }

        public ICommand CloseCommand { get; }

        public void UpdateEvent(IEvent @event)
        {
            // An updated event is removed and added back at the end, so its position moves. A
            // deleted or unmonitored event just drops out of the list.
            var detailEvent = Events.FirstOrDefault(e => e.Key == @event.Key);
            if (detailEvent != null)
            {
                Events.Remove(detailEvent);
            }

            if (!@event.IsDeleted && @event.IsMonitored)
            {
                Events.Add(new DeviceDetailsEventViewModel(@event));
            }

            // If the selected entry was replaced or dropped, the selection falls back to the first
            // entry, or to null when the list is empty.
            if (!Events.Contains(SelectedEvent))
            {
                SelectedEvent = Events.FirstOrDefault();
            }

            // This is raised even when SelectedEvent did not change, because a remove and add can
            // shift its position.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedEventIndex)));
        }

        private void PreviousEvent()
        {
            if (Events.Count == 0)
            {
                return;
            }
            // With three events, index 0 steps to -1 and wraps to 2. With no selection, IndexOf
            // gives -1, the step gives -2, and that also wraps to the last event.
            var index = Events.IndexOf(SelectedEvent) - 1;
            if (index < 0)
            {
                index = Events.Count - 1;
            }
            SelectedEvent = Events[index];
            // SetProperty only raises SelectedEvent, so the derived index is raised here.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedEventIndex)));
        }

        private void NextEvent()
        {
            if (Events.Count == 0)
            {
                return;
            }
            // With three events, index 2 steps to 3 and wraps to 0. With no selection, -1 + 1
            // selects the first event.
            var index = Events.IndexOf(SelectedEvent) + 1;
            if (index >= Events.Count)
            {
                index = 0;
            }
            SelectedEvent = Events[index];
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedEventIndex)));
        }
    }

    /// <summary>
    /// Copies an event's key, status text, colour and time when it is built. A later change to the
    /// event needs a new instance, which UpdateEvent creates.
    /// </summary>
    internal sealed class DeviceDetailsEventViewModel : BindableBase
    {
        public DeviceDetailsEventViewModel(IEvent e)
        {
            Key = e.Key;
            Status = e.GetDetailedEventStatus();
            EventColor = e.StatusClass.Color.ToColor();
            Time = e.Time;
        }

        public string Key { get; }

        public string Status { get; }

        public Color EventColor { get; }

        public DateTime Time { get; }
    }
}
