/*
 * Builds and maintains the smoke control operation widgets for the screen picked through
 * ScreenSelectedEvent, once LoadCommand has opened the view. Each load clears the widgets, creates
 * one widget per qualifying screen icon, tags zone widgets with their zone colour and pattern, and
 * indexes the widget view models by fault and normal indicator device ID. It then subscribes to
 * event updates, command executions, key configuration changes and control state changes, which
 * drive widget status, mode and enablement. Widgets can be operated only while key control is
 * active and ControlState.HasControl is true. Close removes the subscriptions and handlers that a
 * load attached.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Views;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Media;

namespace Matrix.Workstation.ViewModels
{
		internal sealed class SmokeOperationsViewModel : BindableBase
		{
				#region Private Variables

				/// <summary>
				/// Set by OnLoad and cleared by Close; LoadSCSOperationWidgets builds widgets only
				/// while it is true, so a screen selection before loading just empties the list.
				/// </summary>
				private bool IsUIOpened;
				/// <summary>
				/// Taken from the latest ScreenSelectedEvent; the default 0 means no screen, and
				/// loading needs a positive value.
				/// </summary>
				private int SelectedScreenId;
				private string _name;

				#endregion

				#region Constructor

				public SmokeOperationsViewModel(DataModule dataModule, IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, ViewPermission viewPermission, LogClientController logClientController, SmokeControlCommander smokeControlCommander, SmokeControlControlState controlState)
				{
						DataModule = dataModule;
						MatrixDataCache = matrixDataCache;
						EventAggregator = eventAggregator;
						ViewPermission = viewPermission;
						LogClientController = logClientController;
						MatrixFileSystem = dataModule.MatrixFileSystem;
						SmokeControlCommander = smokeControlCommander;

						WorkstationData = dataModule.WorkstationData;

						ControlState = controlState;

						LoadCommand = new DelegateCommand(OnLoad);
						SmokeControlWidgets = new ObservableCollection<SmokeControlWidget>();

						// This subscription is made once here and is not kept in Subscriptions, so
						// it stays active after Close and a later OnLoad still knows the last
						// selected screen.
						EventAggregator.GetEvent<ScreenSelectedEvent>().Subscribe(e =>
						{
								SelectedScreenId = e.ScreenId;
								LoadSCSOperationWidgets();
						});
						CloseCommand = new DelegateCommand(Close);

						Name = string.Empty;
				}

				#endregion Constructor

				#region Public Properties

				private WorkstationData WorkstationData { get; }

				private IMatrixFileSystem MatrixFileSystem { get; set; }

				public ICommand CloseCommand { get; set; }

				/// <summary>
				/// Replaced on each load that produces widgets, after the previous list is
				/// disposed, so event handlers are not registered twice.
				/// </summary>
				private List<IDisposable> Subscriptions { get; set; }

				private LogClientController LogClientController { get; set; }

				private IEventAggregator EventAggregator { get; set; }

				private IMatrixDataCache MatrixDataCache { get; set; }

				public ViewPermission ViewPermission { get; }

				private SmokeControlCommander SmokeControlCommander { get; set; }

				private bool IsKeyControlActive { get; set; }

				/// <summary>
				/// Device ID of the key configuration device, or 0 when none is found; incoming
				/// events for this ID trigger a key control refresh.
				/// </summary>
				private int KeyConfigDeviceID { get; set; }

				private DataModule DataModule { get; }

				public ObservableCollection<SmokeControlWidget> SmokeControlWidgets { get; set; }

				/// <summary>
				/// The FaultIndictorDeviceID is used as a key for this ollection. we should see multiple widgets falling under one key as multiple icons can share same indicator icons.
				/// </summary>
				public Dictionary<int, List<SmokeControlWidgetViewModel>> faultIndicatorConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();

				/// <summary>
				/// The NormalIndictorDeviceID is used as a key for this ollection. we should see multiple widgets falling under one key as multiple icons can share same indicator icons.
				/// </summary>
				public Dictionary<int, List<SmokeControlWidgetViewModel>> normalIndicatorConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();
				/// <summary>
				/// HasControl is combined with key control to decide CanControl, and
				/// HasControlChanged re-applies that decision.
				/// </summary>
				private SmokeControlControlState ControlState { get; set; }

				#endregion

				#region UI Commands

				public ICommand LoadCommand { get; set; }

				#endregion UI Commands

				#region Public Properties

				public string Name
				{
						get
						{
								return _name;
						}
						set
						{
								SetProperty(ref _name, value);
						}
				}

				#endregion

				#region Private Methods

				/// <summary>
				/// Only the first key configuration is used; its network, node and module form the
				/// device key. With no configuration or no cached device, key control counts as
				/// active and the ID becomes 0; otherwise it is active only while the device has at
				/// least one smoke control event.
				/// </summary>
				private bool GetKeyControlStatus()
				{
						var alarmCtrlDevKeyConfig = WorkstationData.SmokeControlKeyConfigurations.FirstOrDefault();
						var deviceKey = alarmCtrlDevKeyConfig != null ? Device.GetKey(alarmCtrlDevKeyConfig.Network, alarmCtrlDevKeyConfig.Node, alarmCtrlDevKeyConfig.Module) : null;

						var device = deviceKey != null ? MatrixDataCache.GetDevice(deviceKey) : null;
						IsKeyControlActive = device != null ? device.Events.Any(x => x.IsSmokeControlEvent()) : true;
						KeyConfigDeviceID = device != null ? device.DeviceId : 0;

						return IsKeyControlActive;
				}

				/// <summary>
				/// Same lookup as GetKeyControlStatus, but the result is pushed straight to the
				/// widgets: CanControl is true only when key control is active and
				/// ControlState.HasControl is set.
				/// </summary>
				private void UpdateKeyControl()
				{
						var alarmCtrlDevKeyConfig = WorkstationData.SmokeControlKeyConfigurations.FirstOrDefault();
						var deviceKey = alarmCtrlDevKeyConfig != null ? Device.GetKey(alarmCtrlDevKeyConfig.Network, alarmCtrlDevKeyConfig.Node, alarmCtrlDevKeyConfig.Module) : null;

						var device = deviceKey != null ? MatrixDataCache.GetDevice(deviceKey) : null;
						IsKeyControlActive = device != null ? device.Events.Any(x => x.IsSmokeControlEvent()) : true;

						// The key device id is refreshed too, so a changed key configuration
						// is tracked.
						KeyConfigDeviceID = device != null ? device.DeviceId : 0;
						UpdateControl(IsKeyControlActive && ControlState.HasControl, DeviceType.SmokeControl_Operation);
				}

				/// <summary>
				/// Events without a device, with device ID 0, or arriving while no widgets exist
				/// are ignored. Trouble and normal indicator checks run for every remaining event;
				/// the switch status update is then skipped for events that are off-normal but not
				/// smoke control events.
				/// </summary>
				private async Task UpdateSmokeControlOperationStatus(IEvent e)
				{
						if (e.Device == null || e.Device.DeviceId == 0)
						{
								return;
						}

						if (SmokeControlWidgets == null || SmokeControlWidgets.Count == 0)
						{
								return;
						}

						if (e.Device.DeviceId == KeyConfigDeviceID)
						{
								UpdateKeyControl();
						}

						CheckForTrouble(e);

						CheckForNormal(e);

						if ((!e.IsSmokeControlEvent()) && e.IsOffnormal)
						{
								return;
						}

						// Picks widgets whose switch 2, 3 or 4 status device matches the event's
						// device; e.g. an event for device 57 updates every widget holding 57 in
						// any of those slots. The query is lazy and is enumerated later on the
						// dispatcher.
						var adjustedWidgets = SmokeControlWidgets.Select(w => (SmokeControlWidgetViewModel)w.DataContext).
								Where(w=> e.Device.DeviceId.In(w.Switch2StatusDeviceId,w.Switch3StatusDeviceId, w.Switch4StatusDeviceId));

						UpdateWidgets(e, adjustedWidgets);

				}
				private static void UpdateWidgets(IEvent e, IEnumerable<SmokeControlWidgetViewModel> WidgetsToUpdate)
				{
						// Updates are queued to the UI dispatcher at ContextIdle priority because
						// the widget view models are bound to the view; the caller returns before
						// they run.
						Application.Current.Dispatcher.BeginInvoke((Action)(() =>
						{
								foreach (var widget in WidgetsToUpdate)
								{
										widget.UpdateWidgetStatus(e);
								}
						}), DispatcherPriority.ContextIdle);
				}

				private void OnWorkstationDataSmokeControlKeyConfigurationChanged(object sender, EventArgs e)
				{
						UpdateKeyControl();
				}

				/// <summary>
				/// A trouble event marks as faulted each widget whose switch 2, 3 or 4 monitor or
				/// control device matches the event device, and the flag stays set only while the
				/// event is off-normal and not deleted. Any other status looks up widgets by fault
				/// indicator ID instead and sets the fault flag to whether the event is a smoke
				/// control event.
				/// </summary>
				private void CheckForTrouble(IEvent @event)
				{
						if (@event.StatusId == Status.Trouble)
						{
								var widgets = @event.Device.DeviceId != 0 ?
								SmokeControlWidgets.Select(w => (SmokeControlWidgetViewModel)w.DataContext).
								Where(w => @event.Device.DeviceId.In(w.SmokeControlDevice.Switch2MonitorDeviceID, w.WidgetDevice.SmokeControlDevice.Switch3MonitorDeviceID, w.WidgetDevice.SmokeControlDevice.Switch2ControlDeviceID, w.SmokeControlDevice.Switch3ControlDeviceID, w.SmokeControlDevice.Switch4ControlDeviceID, w.SmokeControlDevice.Switch4MonitorDeviceID))
								: null;

								if (widgets != null && widgets.Count() != 0)
								{
										Application.Current.Dispatcher.BeginInvoke((Action)(() =>
										{
												foreach (var widget in widgets)
												{
														widget.IsWidgetFault = @event.IsOffnormal && !@event.IsDeleted;
												}
										}), DispatcherPriority.ContextIdle);
								}
						}
						else
						{
								// A missing device maps to ID 0, which finds only widgets whose
								// fault indicator ID is also 0.
								var deviceId = @event.Device != null ? @event.Device.DeviceId : 0;
								var widgets = faultIndicatorConfiguredWidgetMap.ContainsKey(deviceId) ? faultIndicatorConfiguredWidgetMap[deviceId] : null;

								if (widgets != null && widgets.Count() > 0)
								{
										Application.Current.Dispatcher.BeginInvoke((Action)(() =>
										{
												foreach (var widget in widgets)
												{
														widget.IsWidgetFault = @event.IsSmokeControlEvent();
												}
										}), DispatcherPriority.ContextIdle);
								}
						}
				}

				/// <summary>
				/// Every widget that shares the event's device as its normal indicator refreshes
				/// that indicator; the widget itself works out the new state.
				/// </summary>
				private void CheckForNormal(IEvent e)
				{
						var deviceId = e.Device != null ? e.Device.DeviceId : 0;
						var widgets = normalIndicatorConfiguredWidgetMap.ContainsKey(deviceId) ? normalIndicatorConfiguredWidgetMap[deviceId] : null;

						if (widgets != null && widgets.Count() > 0)
						{
								Application.Current.Dispatcher.BeginInvoke((Action)(() =>
								{
										widgets.ForEach(w => w.UpdateNormalIndicator());
								}), DispatcherPriority.ContextIdle);
						}
				}

				/// <summary>
				/// The executed command's mode goes to the first widget whose device matches the
				/// command's device; commands for devices without a widget on this screen are
				/// ignored.
				/// </summary>
				private void UpdateSmokeControlDeviceMode(SmokeControlCommandExecutionEvent e)
				{
						var widget = SmokeControlWidgets.Select(w => (SmokeControlWidgetViewModel)(w.DataContext)).FirstOrDefault(w => w.WidgetDevice.DeviceId == e.SmokeControlDevice.DeviceId);

						if (widget == null)
						{
								return;
						}

						widget.UpdateWidgetMode(e.SmokeControlCommand);
				}

				/// <summary>
				/// Update Smoke Control Operation widget
				/// </summary>
				private void UpdateControl(bool canControl, int deviceType)
				{
						Collection<SmokeControlWidget> SmokeControlWidgets = this.SmokeControlWidgets;
						if (SmokeControlWidgets == null) return;

						SmokeControlWidgets
								.Where(w => ((SmokeControlWidgetViewModel)w.DataContext).WidgetDevice.DeviceType.Id == deviceType)
								.ForEach(w => ((SmokeControlWidgetViewModel)w.DataContext).CanControl = canControl);
				}

				/// <summary>
				/// Widgets and indicator maps are left in place here; the next load clears them.
				/// </summary>
				private void Close()
				{
						IsUIOpened = false;

						Subscriptions?.ForEach(s => s.Dispose());

						ControlState.HasControlChanged -= OnControlStateChanged;

						if (WorkstationData != null)
						{
								WorkstationData.SmokeControlKeyConfigurationChanged -= OnWorkstationDataSmokeControlKeyConfigurationChanged;
						}
				}

				private void OnLoad()
				{
						IsUIOpened = true;

						LoadSCSOperationWidgets();
				}

				private void LoadSCSOperationWidgets()
				{
						// Maps and widgets are cleared first, so a closed view or screen 0 ends
						// with an empty list.
						ClearAllMaps();

						this.SmokeControlWidgets.Clear();
						if (IsUIOpened && SelectedScreenId > 0)
						{
								IScreen screen = MatrixDataCache.GetScreen(SelectedScreenId);
								// Only icons that have a smoke control device and the
								// SmokeControl_Operation device type become widgets.
								var smokeControlIcons = screen.Icons.Where(x => x.Device?.SmokeControlDevice != null && x.Device.DeviceType.Id == DeviceType.SmokeControl_Operation);
								this.Name = MLStrings.SmokeControlOperations + " [ " + screen.Name + " ]";
								if (smokeControlIcons != null && smokeControlIcons.Any())
								{
										SmokeControlWidget smokeControlWidget = null;

										foreach (var smokeIcon in smokeControlIcons)
										{
												smokeControlWidget = new SmokeControlWidget(new SmokeControlWidgetViewModel(MatrixFileSystem, MatrixDataCache, LogClientController, EventAggregator, smokeIcon.Device, false, SmokeControlCommander, SelectedScreenId.ToString()));

												// A positive ZoneId marks a zone widget; its colour
												// and pattern come from the zone with that ID in
												// MatrixDataCache.SmokeControlZones.
												if (smokeIcon.Device?.SmokeControlDevice?.ZoneId > 0)
												{
														var zone = MatrixDataCache.SmokeControlZones.FirstOrDefault(z => z.ZoneID == smokeIcon.Device.SmokeControlDevice.ZoneId);
														var smokeControlWidgetViewModel = (SmokeControlWidgetViewModel)smokeControlWidget.DataContext;
														smokeControlWidgetViewModel.IsZoneWidget = true;
														smokeControlWidgetViewModel.ZoneColor = zone.Color.ToColor().ToString();
														smokeControlWidgetViewModel.ZonePattern = zone.Pattern;
												}

												SmokeControlWidgets.Add(smokeControlWidget);
										}

										if (this.SmokeControlWidgets != null && this.SmokeControlWidgets.Count > 0)
										{
												// Grouping builds one list per indicator ID, so a
												// single event updates every widget that shares an
												// indicator; e.g. widgets A and B with fault
												// indicator 12 give the entry 12 -> [A, B].
												this.faultIndicatorConfiguredWidgetMap = SmokeControlWidgets
														?.Select(w => ((SmokeControlWidgetViewModel)w.DataContext))
														.GroupBy(x => x.SmokeControlDevice.FaultIndictorDeviceID)
														.ToDictionary(x => x.Key, x => x.ToList());

												this.normalIndicatorConfiguredWidgetMap = SmokeControlWidgets
														?.Select(w => ((SmokeControlWidgetViewModel)w.DataContext))
														.GroupBy(x => x.SmokeControlDevice.NormalIndictorDeviceID)
														.ToDictionary(x => x.Key, x => x.ToList());

												Subscriptions?.ForEach(s => s.Dispose());
												Subscriptions = new List<IDisposable>
												{
														EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(async e => await UpdateSmokeControlOperationStatus(e.Event)),
														EventAggregator.GetEvent<SmokeControlCommandExecutionEvent>().Subscribe(UpdateSmokeControlDeviceMode)
												};

												// Removing each handler before adding it keeps
												// exactly one registration, however often the
												// widgets are reloaded.
												WorkstationData.SmokeControlKeyConfigurationChanged -= OnWorkstationDataSmokeControlKeyConfigurationChanged;
												WorkstationData.SmokeControlKeyConfigurationChanged += OnWorkstationDataSmokeControlKeyConfigurationChanged;
												ControlState.HasControlChanged -= OnControlStateChanged;
												ControlState.HasControlChanged += OnControlStateChanged;

												// Key control status is read again and enablement is
												// applied to the newly created widgets.
												SetControl();
										}
								}
						}
				}

				private void ClearAllMaps()
				{
						this.faultIndicatorConfiguredWidgetMap.Clear();
						this.normalIndicatorConfiguredWidgetMap.Clear();
				}

				private void OnControlStateChanged(object sender, EventArgs args)
				{
						UpdateSetControl();
				}

				private void SetControl()
				{
						IsKeyControlActive = GetKeyControlStatus();

						UpdateSetControl();
				}

				private void UpdateSetControl()
				{
						// Both conditions are needed: with key control active but HasControl
						// false, every operation widget gets CanControl false.
						if (IsKeyControlActive && ControlState.HasControl)
						{
								UpdateControl(true, DeviceType.SmokeControl_Operation);
						}
						else
						{
								UpdateControl(false, DeviceType.SmokeControl_Operation);
						}
				}
        #endregion Private Methods
    }
}
