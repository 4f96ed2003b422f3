/*
 * Summarises one event for display: status class, colour, status text and device label. It
 * refreshes on the UI through SubscribeUi whenever the highest priority event changes, and falls
 * back to the first monitored event when the update carries none. The device label also refreshes
 * when the label format changes. ShowDeviceCommand publishes DeviceFocusChangedEvent for the
 * event's device, and Context builds a context menu for the current event.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using Prism.Mvvm;
using Matrix.Common;
using System;
using System.Windows.Threading;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class TopEventViewModel : BindableBase
	{
		private bool _hasEvent;
		private bool _isUnacknowledgedOffnormal;
		private string _statusClass;
		private Color _statusClassColor;
		private string _eventStatus;
		private string _device;

		public TopEventViewModel(IEventAggregator eventAggregator, WorkstationData workstationData, MainEventListService mainEventListService, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory)
		{
			EventAggregator = eventAggregator;
			WorkstationData = workstationData;
			MainEventListService = mainEventListService;
			DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;

			EventAggregator.GetEvent<HighestPriorityEventUpdateEvent>().SubscribeUi(OnHighestPriorityEventChange);

			ShowDeviceCommand = new DelegateCommand(ShowDevice);

			WorkstationData.DeviceLabelFormatChanged += OnEventLabelChanged;
		}

		private IEventAggregator EventAggregator { get; }

		private WorkstationData WorkstationData { get; }

		private MainEventListService MainEventListService { get; }

		/// <summary>
		/// The single source for every displayed property and for Context.
		/// </summary>
		private IEvent Event { get; set; }

		private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

		public bool HasEvent
		{
			get { return _hasEvent; }
			private set { SetProperty(ref _hasEvent, value); }
		}

		public bool IsUnacknowledgedOffnormal
		{
			get { return _isUnacknowledgedOffnormal; }
			private set { SetProperty(ref _isUnacknowledgedOffnormal, value); }
		}

		public string StatusClass
		{
			get { return _statusClass; }
			private set { SetProperty(ref _statusClass, value); }
		}

		public Color StatusClassColor
		{
			get { return _statusClassColor; }
			private set { SetProperty(ref _statusClassColor, value); }
		}

		public string EventStatus
		{
			get { return _eventStatus; }
			private set { SetProperty(ref _eventStatus, value); }
		}

		public string Device
		{
			get { return _device; }
			private set { SetProperty(ref _device, value); }
		}

		public ICommand ShowDeviceCommand { get; }

		/// <summary>
		/// Create runs on every read, so each read returns a new menu view model for the current
		/// event.
		/// </summary>
		public IDeviceContextMenuViewModel Context => DeviceContextMenuViewModelFactory.Create(Event?.Device, Event, null);

		private void ShowDevice()
		{
			if (Event?.Device != null)
			{
				EventAggregator.Publish(new DeviceFocusChangedEvent(Event.Device));
			}
		}

		private void OnEventLabelChanged(object sender, System.EventArgs e)
		{
			// A null Event gives a null label.
			Device = Event?.Device.ToString(WorkstationData.DeviceLabelFormat);
		}

		private void OnHighestPriorityEventChange(HighestPriorityEventUpdateEvent e)
		{
			Event = e.Event ?? MainEventListService.MonitoredEvents.FirstOrDefault();

			HasEvent = Event != null;

			// IsUnacknowledgedOffnormal is recomputed only when an event exists, so it keeps its
			// last value when Event becomes null, while HasEvent turns false.
			if (Event != null)
			{
				IsUnacknowledgedOffnormal = !Event.IsClientAcknowledged && Event.IsOffnormal;
			}

			StatusClass = Event?.StatusClass.EnglishName;
			StatusClassColor = Event?.StatusClass.Color.ToColor() ?? Colors.Transparent;
			EventStatus = Event?.ToDisplayString();
			Device = Event?.Device.ToString(WorkstationData.DeviceLabelFormat);

			// Context has no backing field, so the change is raised by hand and bindings read a
			// menu for the new event.
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Context)));
		}
	}
}
