/*
 * Tracks smoke control fans, dampers and operation points for the selected building and shows each
 * one's open or closed state plus the state of its switch devices. Load subscribes to
 * building-selected, widget-click and event-update events. A building selection fills floorIdMap
 * and SmokeControlDevices on a worker thread. A widget click clears the list and then either adds
 * the clicked device or, for an operation clicked for activation, opens a three-minute window in
 * which incoming events may add new rows. Event updates refresh rows already listed, and add rows
 * only while that window is open, with floorIdMap deciding which floors count.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class SmokeControlOperationStatesViewModel : BindableBase
	{
		private string _floorDetailsVisibility;
		private string _deviceTabVisibility;
		private string _operationTabVisibility;
		/// <summary>
		/// Set true only when an operation widget is clicked for activation, and cleared by the
		/// next click or by the timer. It is passed as canAddNewDevice for event updates, so events
		/// add new rows only while it is true.
		/// </summary>
		private bool IsZoneActivated;
		private bool _IsControlTabActive;
		/// <summary>
		/// One-shot timer, since AutoReset is false. Its Elapsed handler clears IsZoneActivated,
		/// which closes the activation window.
		/// </summary>
		private System.Timers.Timer ScoOperationTimer = new Timer();
		/// <summary>
		/// Floors of the current building keyed by floor Id. It is replaced on each building load
		/// and is used both to filter devices and to look up a floor's Description.
		/// </summary>
		private Dictionary<int, FloorMapping> floorIdMap = new Dictionary<int, FloorMapping>();
		/// <summary>
		/// Starts false, so widget clicks are ignored until a building has been loaded at least
		/// once. It is also false while LoadDevices runs.
		/// </summary>
		private bool IsLoaded;
		private IEnumerable<IDevice> _smokeControlDevices;

		public SmokeControlOperationStatesViewModel(IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, SmokeControlViewPermission viewPermission, WorkstationData workstationData, Users.UserModule user)
		{
			User = user;
			MatrixDataCache = matrixDataCache;
			Permissions = viewPermission;
			EventAggregator = eventAggregator;
			WorkstationData = workstationData;
			ExpandedCommand = new DelegateCommand(Expand);
			CollapsedCommand = new DelegateCommand(Collapse);
			// Load runs at the end of the constructor and overwrites this value with "Visible".
			FloorDetailsVisibility = "VisibleWhenSelected";
			SmokeDevices = new ObservableCollection<SmokeDevice>();
			ScoOperationTimer.Elapsed += OnTimeout;
			ScoOperationTimer.Interval = 180000; //3mins
			ScoOperationTimer.AutoReset = false;
			Load();
		}

		private Users.UserModule User { get; }

		private IEventAggregator EventAggregator { get; set; }
		private IMatrixDataCache MatrixDataCache { get; set; }
		private WorkstationData WorkstationData { get; }

		private SmokeControlViewPermission Permissions { get; }

		public IEnumerable<IDevice> SmokeControlDevices
		{
			get
			{
				return _smokeControlDevices;
			}
			set
			{
				SetProperty(ref _smokeControlDevices, value);
			}
		}

		public string FloorDetailsVisibility
		{
			get
			{
				return _floorDetailsVisibility;
			}

			set
			{
				SetProperty(ref _floorDetailsVisibility, value);
				// Raises a second notification under the field's name. Unlike SetProperty's
				// notification, it fires even when the value is unchanged.
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(_floorDetailsVisibility)));
			}
		}

		public bool IsControlTabActive
		{
			get
			{
				return _IsControlTabActive;
			}

			set
			{
				SetProperty(ref _IsControlTabActive, value);
			}
		}

		public string DeviceTabVisibility
		{
			get
			{
				return _deviceTabVisibility;
			}

			set
			{
				SetProperty(ref _deviceTabVisibility, value);
			}
		}

		public string OperationTabVisibility
		{
			get
			{
				return _operationTabVisibility;
			}

			set
			{
				SetProperty(ref _operationTabVisibility, value);
			}
		}

		public ObservableCollection<SmokeDevice> SmokeDevices { get; set; }
		public ICommand ExpandedCommand { get; }
		public ICommand CollapsedCommand { get; }

		public SmokeControlWidgetViewModel SmokeControlWidgetViewModel { get; set; }

		private void Load()
		{
			SmokeDevices.Clear();
			// Load runs only from the constructor, so each handler is registered once for the view
			// model's life.
			EventAggregator.GetEvent<WidgetClickEvent>().Subscribe(async (e) => await OnWidgetClickEvent(e));
			EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(async (e) => await UpdateSmokeControlDeviceStatus(e.Event));
			EventAggregator.GetEvent<BuildingSelectedEvent>().Subscribe(async (e) => await RefreshSmokeControlDevices(e.BuildingId));
			IsControlTabActive = false;
			FloorDetailsVisibility = "Visible";
			DeviceTabVisibility = "Visible";
			OperationTabVisibility = "Collapsed";
		}

		/// <summary>
		/// A building id of zero or less only empties the visible list. It leaves
		/// SmokeControlDevices and floorIdMap as they were for the previous building.
		/// </summary>
		private async Task RefreshSmokeControlDevices(int buildingId)
		{
			SmokeDevices.Clear();
			if (buildingId > 0)
			{
				await Task.Run(() =>
				{
					LoadDevices(buildingId);
				});
			}
		}

		private void LoadDevices(int buildingId)
		{
			IsLoaded = false;
			// For example, floors with Id 4 and 7 in building 2 give the keys {4, 7}. ToDictionary
			// throws if two floors share an Id.
			floorIdMap = MatrixDataCache.FloorMappings
										  .Where(x => x.BuildingId == buildingId)
										  .ToDictionary(f => f.Id, f => f);
			// The Where query is deferred. It is evaluated each time SmokeControlDevices is
			// enumerated, against the cache's devices and whatever floorIdMap holds at that
			// moment.
			var smokeControlDevices = MatrixDataCache.Devices
															.Where(d => d.SmokeControlDevice != null
																&& d.SmokeControlDevice.FloorID > 0
																&& d.SmokeControlDevice.FloorID.In(floorIdMap.Keys.ToArray()));
			// LoadDevices runs inside Task.Run, so the bound property is set on the UI thread.
			// IsLoaded becomes true only after this Invoke returns.
			Application.Current.Dispatcher.Invoke(() => SmokeControlDevices = smokeControlDevices);
			IsLoaded = true;
		}

		private async Task UpdateSmokeControlDeviceStatus(IEvent e)
		{
			// No updates are shown when module status display is off for this workstation or when
			// the default user is logged in.
			if (!WorkstationData.ShowSmokeControlDeviceModuleStatus || User.UserLoginService.User.Id == DbUser.DefaultUserID)
			{
				return;
			}

			// If the event is ZoneOffnormal, and the device's status is not "Trouble", don't process the event.
			if (!e.IsSmokeControlEvent() && e.IsOffnormal && e.StatusId != Status.Trouble)
			{
				return;
			}

			// Events for device id 0, or for devices with no assigned control devices, carry
			// nothing to update.
			if (e.Device.DeviceId == 0 || !e.Device.AssignedSCSIDevices.Any())
			{
				return;
			}

			// Only assigned fans and dampers are refreshed from events. Operation-type devices
			// change only through widget clicks.
			var controlDevices = e.Device.AssignedSCSIDevices.Where(d => d.DeviceType.Id.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper));
			foreach (var controlDevice in controlDevices)
			{
				// Devices on floors outside the selected building are skipped.
				if (floorIdMap.ContainsKey(controlDevice.SmokeControlDevice.FloorID))
				{
					await AddOrUpdateSmokeDeviceStatus(controlDevice, IsZoneActivated);
				}
			}
		}

		private async Task AddOrUpdateSmokeDeviceStatus(IDevice device, bool canAddNewDevice)
		{
			// A null device, or one whose switch 2 and switch 3 control and monitor IDs are all
			// zero or less, is ignored. This covers a clicked device that was not found. Switch 2
			// is treated as the open side and switch 3 as the close side.
			if (device != null && device.SmokeControlDevice != null && (device.SmokeControlDevice.Switch2ControlDeviceID > 0 || device.SmokeControlDevice.Switch2MonitorDeviceID > 0 || device.SmokeControlDevice.Switch3ControlDeviceID > 0 || device.SmokeControlDevice.Switch3MonitorDeviceID > 0))
			{
				var existingDevice = SmokeDevices.FirstOrDefault(d => d.DeviceID == device.DeviceId);
				var openControlDevice = device.SmokeControlDevice.Switch2ControlDevice;
				var openMonitorDevice = device.SmokeControlDevice.Switch2MonitorDevice;
				var closeControlDevice = device.SmokeControlDevice.Switch3ControlDevice;
				var closeMonitorDevice = device.SmokeControlDevice.Switch3MonitorDevice;
				var switch4ControlDevice = device.SmokeControlDevice.Switch4ControlDevice;
				var switch4MonitorDevice = device.SmokeControlDevice.Switch4MonitorDevice;

				// Rows are matched by DeviceID. A new row is built only when canAddNewDevice is
				// true; otherwise an unlisted device is left out.
				if (existingDevice == null && canAddNewDevice)
				{
					existingDevice = new SmokeDevice();
					existingDevice.DeviceID = device.DeviceId;
					existingDevice.DeviceType = device.DeviceType;
					// The description is null when the device's floor is not in floorIdMap.
					existingDevice.Description = floorIdMap.ContainsKey(device.SmokeControlDevice?.FloorID ?? 0) ? floorIdMap[device.SmokeControlDevice?.FloorID ?? 0].Description : null;
					// The row label prefers Address and falls back to Description, the reverse of
					// the order AddSwitchDeviceDetails uses.
					existingDevice.DeviceLabel = !string.IsNullOrEmpty(device.Address) ? device.Address : device.Description;
					// Control Device
					existingDevice.OpenControlDeviceID = device.SmokeControlDevice.Switch2ControlDeviceID;
					existingDevice.OpenMonitorDeviceID = device.SmokeControlDevice.Switch2MonitorDeviceID;
					existingDevice.CloseControlDeviceID = device.SmokeControlDevice.Switch3ControlDeviceID;
					existingDevice.CloseMonitorDeviceID = device.SmokeControlDevice.Switch3MonitorDeviceID;
					existingDevice.Switch4ControlDeviceID =device.SmokeControlDevice.Switch4ControlDeviceID;
					existingDevice.Switch4MonitorDeviceID =device.SmokeControlDevice.Switch4MonitorDeviceID;
					//Device Details
					existingDevice.DeviceDetails = new List<DeviceDetail>();
					AddSwitchDeviceDetails(existingDevice, openControlDevice);
					AddSwitchDeviceDetails(existingDevice, openMonitorDevice);
					AddSwitchDeviceDetails(existingDevice, closeControlDevice);
					AddSwitchDeviceDetails(existingDevice, closeMonitorDevice);
					if (device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                    {
						AddSwitchDeviceDetails(existingDevice, switch4ControlDevice);
						AddSwitchDeviceDetails(existingDevice, switch4MonitorDevice);
					}
					// SmokeDevices is a bound ObservableCollection, so it is changed on the UI
					// thread.
					Application.Current.Dispatcher.Invoke(() => SmokeDevices.Add(existingDevice));
				}

				if (existingDevice != null)
				{
					// State is refreshed for every listed row, whether it was just added or
					// already existed.
					Application.Current.Dispatcher.Invoke(() =>
					{
						//Smoke Control Device State
						if (device.DeviceType.Id == DeviceType.SmokeControl_Operation)
						{
							existingDevice.DeviceState = string.Empty;
						}
						else
						{
							// Each side prefers its monitor device and falls back to its control
							// device. For example, if there is no open monitor, the open control
							// device is checked instead.
							if (IsOpen(device, openMonitorDevice ?? openControlDevice, closeMonitorDevice ?? closeControlDevice))
							{
								// Fans read On or Off and other types read Open or Close. Green
								// means open and red means closed, while operation rows get an
								// empty state and keep their color.
								existingDevice.DeviceState = device.DeviceType.Id == DeviceType.SmokeControl_Fan ? MLStrings.On : MLStrings.Open;
								existingDevice.Color = "Green";
							}
							else
							{
								existingDevice.DeviceState = device.DeviceType.Id == DeviceType.SmokeControl_Fan ? MLStrings.Off : MLStrings.Close;
								existingDevice.Color = "Red";
							}
						}
						//Control devices state
						if (openControlDevice != null)
						{
							// Each switch's detail row is found by DeviceID and given a freshly
							// computed state.
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == openControlDevice.DeviceId).State = UpdateDeviceState(openControlDevice);
						}
						if (closeControlDevice != null)
						{
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == closeControlDevice.DeviceId).State = UpdateDeviceState(closeControlDevice);
						}

						//Monitor devices state
						if (openMonitorDevice != null)
						{
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == openMonitorDevice.DeviceId).State = UpdateDeviceState(openMonitorDevice);
						}
						if (closeMonitorDevice != null)
						{
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == closeMonitorDevice.DeviceId).State = UpdateDeviceState(closeMonitorDevice);
						}

						// Switch 4 rows are refreshed only for operations, matching the rule that
						// only operations got them.
						if (switch4ControlDevice != null && device.DeviceType.Id == DeviceType.SmokeControl_Operation)
						{
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == switch4ControlDevice.DeviceId).State = UpdateDeviceState(switch4ControlDevice);
						}

						if (switch4MonitorDevice != null && device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                        {
							existingDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == switch4MonitorDevice.DeviceId).State = UpdateDeviceState(switch4MonitorDevice);
						}
					});
				}
			}
		}

		/// <summary>
		/// A null switch gets a placeholder row, so detail positions stay aligned with the switch
		/// order. Real switches are labeled by Description, falling back to Address.
		/// </summary>
		private void AddSwitchDeviceDetails(SmokeDevice smokeDevice, IDevice switchDevice)
		{
			if (switchDevice != null)
			{
				smokeDevice.DeviceDetails.Add
				(
					new DeviceDetail
					{
						DeviceID = switchDevice.DeviceId,
						PointLabel = !string.IsNullOrEmpty(switchDevice.Description) ? switchDevice.Description : switchDevice.Address,
						Type = switchDevice.DeviceType.Description,
						State = UpdateDeviceState(switchDevice)
					}
				);
			}
			else
			{
				smokeDevice.DeviceDetails.Add(NullableDevice());
			}
		}

		/// <summary>
		/// The second argument is the open-side device and the third is the close-side device,
		/// whatever the parameter names say.
		/// </summary>
		bool IsOpen(IDevice smokeControlDevice, IDevice openControlDevice, IDevice openMonitorDevice)
		{
			return smokeControlDevice.IsSmokeControlDeviceOpen(openControlDevice, openMonitorDevice);
		}

		/// <summary>
		/// A smoke control event takes priority. For example, a device with both an offnormal
		/// trouble event and a smoke control event reads Active. With no such events it reads
		/// Normal.
		/// </summary>
		public string UpdateDeviceState(IDevice device)
		{
			var deviceState = MLStrings.Normal;
			if (device.Events.Any(x => x.IsSmokeControlEvent()))
			{
				deviceState = MLStrings.Active;
			}
			else if (device.Events.Any(x => x.StatusId == Status.Trouble && x.IsOffnormal))
			{
				deviceState = MLStrings.Trouble;
			}
			return deviceState;
		}

		private async Task OnWidgetClickEvent(WidgetClickEvent e)
		{
			// Clicks that arrive before the first building load completes are dropped.
			if (!IsLoaded)
				return;

			IsZoneActivated = false;
			SmokeDevices.Clear();
			// Stopping first means a later Start begins a fresh three-minute countdown.
			ScoOperationTimer.Stop();
			IsControlTabActive = e.DeviceType == DeviceType.SmokeControl_Operation;

			if (IsControlTabActive)
			{
				DeviceTabVisibility = "Collapsed";
				OperationTabVisibility = "Visible";

				// An activation click shows floor details only when selected. Any other click
				// shows them fully.
				if (e.IsClickedForActivation)
					FloorDetailsVisibility = "VisibleWhenSelected";
				else
					FloorDetailsVisibility = "Visible";
			}
			else
			{
				DeviceTabVisibility = "Visible";
				OperationTabVisibility = "Collapsed";
				FloorDetailsVisibility = "Visible";
			}

			// An activation click leaves the list empty and lets events fill it during the window.
			// Any other click adds the clicked device directly.
			if (IsControlTabActive && e.IsClickedForActivation)
			{
				ScoOperationTimer.Start();
				IsZoneActivated = true;
			}
			else
			{
				// If SmokeControlDevices is null or has no match, device is null and
				// AddOrUpdateSmokeDeviceStatus does nothing.
				var device = SmokeControlDevices?.Where(s => s.DeviceId == e.DeviceId).Select(x => x).FirstOrDefault();
				await AddOrUpdateSmokeDeviceStatus(device, true);
			}
		}

		/// <summary>
		/// After this runs, event updates only refresh rows already listed.
		/// </summary>
		private void OnTimeout(Object source, ElapsedEventArgs e)
		{
			IsZoneActivated = false;
		}

		private DeviceDetail NullableDevice()
		{
			// The placeholder row has DeviceID 0 and shows "-" as its label and state.
			return new DeviceDetail { DeviceID = 0, PointLabel = "-", Type = "", State = "-" };
		}

		private void Expand()
		{
			FloorDetailsVisibility = "VisibleWhenSelected";
		}

		private void Collapse()
		{
			FloorDetailsVisibility = "Collapsed";
		}
	}

	/// <summary>
	/// A bound row for one smoke control device. Only DeviceState and Color raise change
	/// notifications, because the other fields are set once when the row is created.
	/// </summary>
	public class SmokeDevice : BindableBase
	{
		private string _deviceState;
		private string _color;

		public int DeviceID { get; set; }
		public DeviceType DeviceType { get; set; }
		public string Description { get; set; }
		public string FloorNo { get; set; }
		public string DeviceLabel { get; set; }

		public int OpenMonitorDeviceID { get; set; }
		public int CloseMonitorDeviceID { get; set; }
		public int CloseControlDeviceID { get; set; }
		public int OpenControlDeviceID { get;  set; }
		public int Switch4MonitorDeviceID { get; set; }
		public int Switch4ControlDeviceID { get; set; }
		public int SCSWeeklyTestTimeOut { get; set; }
		public string DeviceState
		{
			get
			{
				return _deviceState;
			}
			set
			{
				SetProperty(ref _deviceState, value);
			}
		}
		public string Color
		{
			get
			{
				return _color;
			}
			set
			{
				SetProperty(ref _color, value);
			}
		}

		/// <summary>
		/// A plain list built once per row. Changes show through each DeviceDetail's State
		/// notification, not through adding or removing entries.
		/// </summary>
		public List<DeviceDetail> DeviceDetails { get; set; }
	}

	/// <summary>
	/// One switch row under a smoke device. Only State notifies, since it is the only field
	/// rewritten after creation.
	/// </summary>
	public class DeviceDetail : BindableBase
	{
		private string _state;
		public int DeviceID { get; set; }
		public string PointLabel { get; set; }
		public string Type { get; set; }
		public string State
		{
			get
			{
				return _state;
			}
			set
			{
				SetProperty(ref _state, value);
			}
		}
	}
}
