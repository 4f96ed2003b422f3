/*
 * Builds the view models for one floorplan screen from the data cache and keeps them current as
 * Prism aggregator events and WorkstationData change events arrive. Load registers every handler
 * and Close removes them, so a subclass that overrides either should call the base. LoadScreen
 * works out which background files exist, then LoadIcons builds device, navigation and icon view
 * models and fills the smoke-control map that later image updates read. Each event update goes
 * first through UpdateOnSmokeControlEvent, which refreshes linked smoke-control devices and their
 * images, and then updates the event's own device. The class also serves as an IIconBindingFactory
 * that turns icon view models into bindings.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.Views;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Matrix.Workstation.ViewModels
{
  internal abstract class FloorplanViewModelBase :
    BindableBase,
    IIconBindingFactory
  {
    private FloorplanScreenViewModel _screen;
    private IDeviceContextMenuViewModel _context;
    private Color _foregroundColor;
    private Color _backgroundColor;
    /// <summary>
    /// Keyed by DeviceID and rebuilt on every LoadIcons call; UpdateSmokeControlDeviceIconImage
    /// sets an image only for devices found here, and Close empties it.
    /// </summary>
    private Dictionary<int, SmokeControlDevices> smokeControlDeviceMap = new Dictionary<int, SmokeControlDevices>();

    /// <summary>
    /// Raised with the cache's IconZoomLevel by IconDoubleClick for any icon that has a device, and
    /// by OnFloorplanZoomIcon for subclasses.
    /// </summary>
    public event EventHandler<IconZoomEventArgs> FloorplanZoomIcon;

    /// <summary>
    /// Only stores dependencies and wraps the handlers in commands; nothing is subscribed until
    /// LoadCommand runs Load.
    /// </summary>
    protected FloorplanViewModelBase(
      IMatrixDataCache matrixDataCache,
      IMatrixFileSystem fileSystem,
      ScreenTree screenTree,
      IEventAggregator eventAggregator,
      WorkstationData workstationData,
      MacroExecuter macroExecuter,
      DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
      NfnAudioPagingDialogLauncher nfnAudioPagingDialogLauncher,
      ViewPermission viewPermission,
      SmokeControlIcons smokeControl,
      ClientLocalEventCache clientLocalEventCache)
    {
      FileSystem = fileSystem;
      EventAggregator = eventAggregator;
      WorkstationData = workstationData;
      MatrixDataCache = matrixDataCache;
      ScreenTreeModel = screenTree;
      MacroExecuter = macroExecuter;
      DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
      NfnAudioPagingDialogLauncher = nfnAudioPagingDialogLauncher;
      ViewPermission = viewPermission;
      SmokeControlIcons = smokeControl;
      LoadCommand = new DelegateCommand(Load);
      CloseCommand = new DelegateCommand(Close);
      IconClickCommand = new DelegateCommand<FloorplanIconViewModel>(IconClick);
      IconDoubleClickCommand = new DelegateCommand<FloorplanIconViewModel>(IconDoubleClick);
      IconSelectCommand = new DelegateCommand<IconSelectEventArgs>(IconSelect);
      IconContextCommand = new DelegateCommand<FloorplanIconViewModel>(IconContext);
      ClientLocalEventCache = clientLocalEventCache;
    }

    private ClientLocalEventCache ClientLocalEventCache { get; }

    private IMatrixFileSystem FileSystem { get; }

    private WorkstationData WorkstationData { get; }

    private ScreenTree ScreenTreeModel { get; }

    private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

    protected IEventAggregator EventAggregator { get; }

    protected IMatrixDataCache MatrixDataCache { get; }

    private MacroExecuter MacroExecuter { get; }

    private NfnAudioPagingDialogLauncher NfnAudioPagingDialogLauncher { get; }

    protected SmokeControlIcons SmokeControlIcons { get; }

    /// <summary>
    /// Null until Load runs, which is why Close disposes through a null-conditional.
    /// </summary>
    private IEnumerable<IDisposable> Subscriptions { get; set; }

    /// <summary>
    /// Return the device icon label format
    /// </summary>
    public DeviceLabelFormat DeviceIconLabelFormat
    {
      // Read from the cache on every get; this class raises no change notification when the cache
      // value changes.
      get { return MatrixDataCache.DeviceIconLabelFormat; }
    }

    public ViewPermission ViewPermission { get; }

    public ICommand LoadCommand { get; }

    public ICommand CloseCommand { get; }

    public ICommand IconClickCommand { get; }

    public ICommand IconDoubleClickCommand { get; }

    public ICommand IconSelectCommand { get; }

    public ICommand IconContextCommand { get; }

    public FloorplanScreenViewModel Screen
    {
      get { return _screen; }
      private set { SetProperty(ref _screen, value); }
    }

    public Color ForegroundColor
    {
      get { return _foregroundColor; }
      protected set { SetProperty(ref _foregroundColor, value); }
    }

    public Color BackgroundColor
    {
      get { return _backgroundColor; }
      protected set { SetProperty(ref _backgroundColor, value); }
    }

    public IDeviceContextMenuViewModel Context
    {
      get { return _context; }
      private set { SetProperty(ref _context, value); }
    }

    /// <summary>
    /// The cast throws InvalidCastException for any data context that is not a
    /// FloorplanIconViewModel; the icon's rectangle and image path are passed on unchanged.
    /// </summary>
    IconCreationParameters IIconBindingFactory.GetCreationParameters(object dataContext)
    {
      var viewModel = (FloorplanIconViewModel)dataContext;
      return new IconCreationParameters(string.Empty, viewModel.Rectangle, viewModel.ImagePath);
    }

    IIconBinding IIconBindingFactory.Create(object dataContext, IconDecorator decorator)
    {
      // Same cast rule as GetCreationParameters; each binding receives the file system together
      // with the decorator.
      return new FloorplanIconViewModelBinding(FileSystem, decorator, (FloorplanIconViewModel)dataContext);
    }

    /// <summary>
    /// Colours are read once per Load and do not follow later cache changes. Select unwraps the
    /// payload so OnEventUpdate and OnNodeUpdate receive the IEvent or INode directly, and the
    /// event-monitoring subscription alone goes through SubscribeUi. Close undoes each registration
    /// made here.
    /// </summary>
    protected virtual void Load()
    {
      BackgroundColor = MatrixDataCache.BackgroundColor.ToColor();
      ForegroundColor = MatrixDataCache.ForegroundColor.ToColor();

      Subscriptions = new List<IDisposable>
      {
        EventAggregator.GetEvent<ScreenTreeUpdateEvent>().Subscribe(OnScreenTreeUpdate),
        EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
        EventAggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(OnHighestPriorityEventUpdate),
        EventAggregator.GetEvent<NodeUpdateEvent>().Select(e => e.Node).Subscribe(OnNodeUpdate),
        EventAggregator.GetEvent<EventMonitoringUpdateEvent>().SubscribeUi(_ => OnEventMonitoringUpdate(_)),
        EventAggregator.GetEvent<DeviceUpdateEvent>().Subscribe(OnDeviceChanged),
        EventAggregator.GetEvent<DevicePopupClosedEvent>().Subscribe(_ => OnDevicePopupClosed()),
      };

      WorkstationData.NavigationIconLabelVisibilityChanged += OnNavigationIconLabelVisibilityChanged;
      WorkstationData.IconVisibilityChanged += OnIconVisibilityChanged;
    }

    /// <summary>
    /// Disposes each subscription and detaches both WorkstationData handlers; Screen and Context
    /// keep their last values.
    /// </summary>
    protected virtual void Close()
    {
      smokeControlDeviceMap.Clear();
      Subscriptions?.ForEach(s => s.Dispose());
      WorkstationData.NavigationIconLabelVisibilityChanged -= OnNavigationIconLabelVisibilityChanged;
      WorkstationData.IconVisibilityChanged -= OnIconVisibilityChanged;
    }

    /// <summary>
    /// A null screen produces an empty view model with id 0 and no files. For a real screen the
    /// background image is used only when its name is non-empty and the file exists, and the
    /// objects file is named from the id with invariant culture, so id 12 gives "Screen12.draw"; a
    /// missing file becomes null. Screen is assigned only after LoadIcons has filled the new view
    /// model.
    /// </summary>
    protected void LoadScreen(IScreen screen)
    {
      var floorplanScreen = new FloorplanScreenViewModel(0, null, null);

      if (screen != null)
      {
        string backgroundFile = null;
        if (!string.IsNullOrEmpty(screen.BackgroundImage) &&
            FileSystem.FileExists(FileSystem.LiveSystem.Backgrounds.GetFile(screen.BackgroundImage)))
        {
          backgroundFile = FileSystem.LiveSystem.Backgrounds.GetFile(screen.BackgroundImage);
        }

        var backgroundObjectsFile = FileSystem.LiveSystem.BackgroundObjects.GetFile(
          string.Format("Screen{0}.draw", screen.Id.ToString(CultureInfo.InvariantCulture)));

        if (!FileSystem.FileExists(backgroundObjectsFile))
        {
          backgroundObjectsFile = null;
        }

        floorplanScreen = new FloorplanScreenViewModel(screen.Id, backgroundFile, backgroundObjectsFile);
        LoadIcons(screen, floorplanScreen);
      }

      Screen = floorplanScreen;
    }

    /// <summary>
    /// Compares display names rather than enum values, so any device type whose name matches
    /// neither Fan nor Damper is treated as Operation.
    /// </summary>
    private SmokeControlDeviceType GetDeviceType(DeviceType deviceType)
    {
      if (deviceType.ToName() == SmokeControlDeviceType.Fan.ToName())
      {
        return SmokeControlDeviceType.Fan;
      }
      else if (deviceType.ToName() == SmokeControlDeviceType.Damper.ToName())
      {
        return SmokeControlDeviceType.Damper;
      }
      return SmokeControlDeviceType.Operation;
    }

    private void LoadIcons(IScreen screen, FloorplanScreenViewModel floorplanScreen)
    {
      // The map is replaced outright rather than merged; ToDictionary throws ArgumentException if
      // two smoke-control entries share a DeviceID.
      smokeControlDeviceMap.Clear();
      smokeControlDeviceMap = MatrixDataCache.SmokeControlDevices.ToDictionary(d => d.DeviceID, d => d);
      // The colour of the normal status class becomes every new device's default colour; it is
      // null when that class is not in the cache.
      var statusClass = MatrixDataCache.GetStatusClass(MatrixDb.NormalStatusClassId);

      var deviceColor = statusClass?.Color.ToColor();

      // Taken as the first cache event flagged IsInMainEventList; CreateEvent marks as top only
      // the event whose key matches this one.
      var highestUnackedEvent = MatrixDataCache.Events.FirstOrDefault(ev => ev.IsInMainEventList);

      foreach (var icon in screen.Icons)
      {
        FloorplanDeviceViewModel floorplanDevice = null;
        if (icon.Device != null)
        {
          // A device that appears on several icons of this screen shares the view model already
          // registered under its key; otherwise CreateDevice builds one.
          floorplanDevice = floorplanScreen.GetDevice(icon.Device.Key) ??
                            CreateDevice(icon.Device, floorplanScreen, deviceColor, highestUnackedEvent);
        }

        FloorplanNavigationScreenViewModel floorplanNavigationScreen = null;
        if (icon.NavigationScreen != null)
        {
          floorplanNavigationScreen = floorplanScreen.GetNavigationScreen(icon.NavigationScreen.Id);
          if (floorplanNavigationScreen == null)
          {
            floorplanNavigationScreen = new FloorplanNavigationScreenViewModel(
              icon.NavigationScreen, MatrixDataCache.NavigationAreaBorderColor?.ToColor());
          }

          // The navigation icon shows the first event of the target screen in the screen tree, and
          // it is marked top only when its key matches highestUnackedEvent.
          var ev = ScreenTreeModel.GetScreen(icon.NavigationScreen.Id).Events.FirstOrDefault();
          floorplanNavigationScreen.Event = ev != null ? CreateEvent(ev, highestUnackedEvent?.Key == ev.Key) : null;
        }

        // show smoke control devices right away
        bool isVisible = icon.Device?.DeviceType.CategoryKey == DeviceType.SmokeControl ||
                         WorkstationData.ShowNormalIcons;

        // First throws if the icon has no placement on this screen. An icon is visible when it is
        // smoke control, when normal icons are shown, when it has no device, or when any device
        // event is offnormal; a plain device with only normal events is therefore hidden while
        // ShowNormalIcons is false. Captions always show for non-navigation icons, but navigation
        // icons show them only when HasNavigationIconLabels is set.
        var floorplanIcon = new FloorplanIconViewModel(
          icon.Screens.First(i => i.Screen.Id == screen.Id),
          floorplanDevice,
          floorplanNavigationScreen,
          icon.FileLinks.Any())
        {
          ImagePath = FileSystem.GetIconFileOrDefault(icon, icon.Device?.Events.FirstOrDefault()),
          IsVisible = isVisible ||
                       (icon.Device == null || icon.Device.Events.Any(ev => ev.IsOffnormal)),
          IsCaptionVisible = WorkstationData.HasNavigationIconLabels || icon.NavigationScreen == null,
        };

        floorplanScreen.AddIcon(floorplanIcon);
        // For smoke-control devices the image set just above is overwritten on every icon of this
        // screen with the same device key, using the open state worked out from the linked switch
        // devices.
        if (icon.Device?.DeviceType.CategoryKey == DeviceType.SmokeControl)
        {
          var deviceType = GetDeviceType(icon.Device.DeviceType);
          bool isOpen = false;
          var sc = icon.Device.SmokeControlDevice;
          IDevice openStatusDevice = sc?.Switch2ControlDevice;
          IDevice closeStatusDevice = sc?.Switch2MonitorDevice;
          IDevice switch3ControlDevice = sc?.Switch3ControlDevice;
          IDevice switch3MonitorDevice = sc?.Switch3MonitorDevice;
          IDevice switch4MonitorDevice = sc?.Switch4MonitorDevice;
          IDevice switch4ControlDevice = sc?.Switch4ControlDevice;
          // For each switch the monitor device is preferred and the control device is the
          // fallback. By position, IsOpen receives the switch-2 device as its second argument, the
          // switch-3 device as its third and the switch-4 device as its fourth, whatever the
          // parameter names say.
          isOpen = IsOpen(
            icon.Device,
            closeStatusDevice ?? openStatusDevice,
            switch3MonitorDevice ?? switch3ControlDevice,
            switch4MonitorDevice ?? switch4ControlDevice);
          foreach (var ico in floorplanScreen?.Icons?.Where(i => i.Device?.Key == icon.Device.Key))
          {
            UpdateSmokeControlDeviceIconImage(ico, deviceType, isOpen, false);
          }
        }
      }
    }

    /// <summary>
    /// The node view model already on the screen is reused when present. hasStatusImage is true
    /// when the device has a file link for the normal status class.
    /// </summary>
    private FloorplanDeviceViewModel CreateDevice(
      IDevice device, FloorplanScreenViewModel floorplanScreen, Color? deviceColor, IEvent highestUnackedEvent)
    {
      var floorplanNode = floorplanScreen.GetNode(device.Node.Key) ?? new FloorplanNodeViewModel(device.Node);

      bool hasStatusImage = device.FileLinks.Any(link => link.StatusClassId == MatrixDb.NormalStatusClassId);
      var floorplanDevice = new FloorplanDeviceViewModel(device, floorplanNode, deviceColor, hasStatusImage);

      // For SC icons name are added only once.
      if (device.Node.Description != MatrixDb.SmokeControlNodeDescription)
      {
        floorplanDevice.UpdateName(MatrixDataCache.DeviceIconLabelFormat);
      }

      (device.SmokeControlDevice != null
        ? MatrixDataCache.Events.Where(
          e => (e.Device.DeviceId > 0 && e.Device.DeviceId.In(
                 device.SmokeControlDevice.Switch2ControlDeviceID,
                 device.SmokeControlDevice.Switch3ControlDeviceID,
                 device.SmokeControlDevice.Switch2MonitorDeviceID,
                 device.SmokeControlDevice.Switch3MonitorDeviceID,
                 device.SmokeControlDevice.FaultIndictorDeviceID) || e.Device.DeviceId == device.DeviceId)
               && !e.IsSmokeControlEvent())
        : null)?.ForEach(ev => { if (!ev.IsTestMonitored) { floorplanDevice.Events.Add(CreateEvent(ev, ev.Key == highestUnackedEvent?.Key)); } });

      // For a smoke-control device the statement above has already added non-test-monitored events
      // from the switch-2 and switch-3 control and monitor devices, the fault indicator and the
      // device itself, leaving out smoke-control events and switch-4 devices. This pass adds the
      // device's own non-test-monitored events, smoke-control ones included, and skips any key
      // already added so no event appears twice.
      var events = MatrixDataCache.Events.Where(e => !e.IsTestMonitored && e.Device.DeviceId == device.DeviceId);
      foreach (var @event in events)
      {
        if (!floorplanDevice.Events.Any(e => e.Key == @event.Key))
        {
          floorplanDevice.Events.Add(CreateEvent(@event, @event.Key == highestUnackedEvent?.Key));
        }
      }

      return floorplanDevice;
    }

    /// <summary>
    /// A null status class falls back to the normal class id, and the third argument says whether
    /// the device has a file link for that class; an event with no status class and a device
    /// holding only a normal-status link gives true.
    /// </summary>
    private FloorplanIconEventViewModel CreateEvent(IEvent @event, bool isTopEvent)
    {
      var statusClass = @event.StatusClass?.Id ?? MatrixDb.NormalStatusClassId;
      return new FloorplanIconEventViewModel(
        @event, isTopEvent, @event.Device.FileLinks.Any(link => link.StatusClassId == statusClass));
    }

    /// <summary>
    /// The device is fetched fresh from the cache by key. A non-device icon, or a data context that
    /// is not an icon view model, publishes an empty rectangle with no device. Selection then moves
    /// to the icon with the matching Id, and every icon is cleared when there is no icon.
    /// </summary>
    private void IconSelect(IconSelectEventArgs e)
    {
      var icon = e.DataContext as FloorplanIconViewModel;
      if (icon?.Device != null)
      {
        EventAggregator.Publish(
          new DeviceInfoRequestedEvent(e.Rect, true, MatrixDataCache.GetDevice(icon.Device.Key), null));
      }
      else
      {
        EventAggregator.Publish(new DeviceInfoRequestedEvent(new Rect(0, 0, 0, 0), true, null, null));
      }

      Screen.Icons.ForEach(i => i.IsSelected = icon != null && i.Id == icon.Id);
    }

    /// <summary>
    /// Works from the cache's icon record, not the view model, and does nothing when that record is
    /// missing. Only the first action present runs, in this order: macro, then navigation, then
    /// audio paging. A device icon with none of them does nothing on a single click.
    /// </summary>
    private void IconClick(FloorplanIconViewModel icon)
    {
      var dbIcon = MatrixDataCache.GetIcon(icon.Id);
      if (dbIcon == null)
      {
        return;
      }

      if (dbIcon.Macro != null)
      {
        MacroExecuter.Execute(dbIcon.Macro, null, false);
      }
      else if (dbIcon.NavigationScreen != null)
      {
        EventAggregator.Publish(new ScreenSelectedEvent(dbIcon.NavigationScreen.Id));
      }
      else if (dbIcon.AudioGroup != null)
      {
        NfnAudioPagingDialogLauncher.Launch(dbIcon.AudioGroup.Id);
      }
    }

    /// <summary>
    /// A smoke-control icon both publishes IconDoubleClickEvent and, like every other device icon,
    /// raises the zoom event; icons without a device do neither.
    /// </summary>
    private void IconDoubleClick(FloorplanIconViewModel icon)
    {
      if (icon.Device?.Model.DeviceType.CategoryKey == DeviceType.SmokeControl)
      {
        EventAggregator.Publish(new IconDoubleClickEvent(
        icon.Device.Model.DeviceId, icon.Device.Model.DeviceType.Id));
      }
      if (icon.Device != null)
      {
        FloorplanZoomIcon?.Invoke(this, new IconZoomEventArgs(icon, MatrixDataCache.IconZoomLevel));
      }
    }

    /// <summary>
    /// The menu is built from the cache's icon record and a fresh device looked up by key. A null
    /// icon, or one missing from the cache, sets Context to null.
    /// </summary>
    private void IconContext(FloorplanIconViewModel icon)
    {
      if (icon != null)
      {
        var callIcon = MatrixDataCache.GetIcon(icon.Id);
        if (callIcon != null)
        {
          var device = icon.Device != null ? MatrixDataCache.GetDevice(icon.Device.Key) : null;
          Context = DeviceContextMenuViewModelFactory.Create(device, null, callIcon);
          return;
        }
      }

      Context = null;
    }

    /// <summary>
    /// Lets subclasses raise the same zoom event that a double-click raises.
    /// </summary>
    protected void OnFloorplanZoomIcon(FloorplanIconViewModel icon)
    {
      FloorplanZoomIcon?.Invoke(this, new IconZoomEventArgs(icon, MatrixDataCache.IconZoomLevel));
    }

    /// <summary>
    /// Uses the same visibility rule as LoadIcons, here read through the device view model's Model,
    /// so toggling ShowNormalIcons leaves smoke-control, deviceless and offnormal icons visible.
    /// </summary>
    private void OnIconVisibilityChanged(object sender, EventArgs e)
    {
      if (Screen != null)
      {
        foreach (var icon in Screen.Icons)
        {
          // show smoke control devices right away
          bool isVisible =
            icon.Device?.Model?.DeviceType.CategoryKey == DeviceType.SmokeControl || WorkstationData.ShowNormalIcons;

          icon.IsVisible = isVisible ||
                           icon.Device == null || icon.Device.Events.Any(ev => ev.IsOffnormal);
        }
      }
    }

    /// <summary>
    /// Only navigation icons follow the setting, because LoadIcons always shows captions on other
    /// icons.
    /// </summary>
    private void OnNavigationIconLabelVisibilityChanged(object sender, EventArgs e)
    {
      if (Screen != null)
      {
        foreach (var icon in Screen.Icons.Where(i => i.NavigationScreen != null))
        {
          icon.IsCaptionVisible = WorkstationData.HasNavigationIconLabels;
        }
      }
    }

    /// <summary>
    /// Only devices already on the screen are renamed; a new device does not appear until the
    /// screen is loaded again.
    /// </summary>
    private void OnDeviceChanged(DeviceUpdateEvent e)
    {
      if (!e.IsNew)
      {
        var device = Screen?.GetDevice(e.Device.Key);
        device?.UpdateName(MatrixDataCache.DeviceIconLabelFormat);
      }
    }

    /// <summary>
    /// Two passes over the screen's devices. The first finds the first device holding an event
    /// flagged IsHighestPriority, replaces it with one rebuilt with false and puts that back in
    /// comparer order, then stops. The second runs only for an event in the main event list: on the
    /// first device holding that key it leaves an already highest event in place, and otherwise
    /// moves it to index 0 rebuilt with true.
    /// </summary>
    private void OnHighestPriorityEventUpdate(HighestPriorityEventUpdateEvent e)
    {
      if (Screen == null)
      {
        return;
      }

      foreach (var device in Screen.Devices)
      {
        var highestPrioEvent = device.Events.FirstOrDefault(ev => ev.IsHighestPriority);
        if (highestPrioEvent != null)
        {
          device.Events.Remove(highestPrioEvent);
          device.Events.InsertSorted(new FloorplanIconEventViewModel(highestPrioEvent, false), FloorplanIconEventViewModel.Comparer);
          break;
        }
      }

      if (e.Event?.IsInMainEventList ?? false)
      {
        foreach (var device in Screen.Devices)
        {
          var ev = device.Events.FirstOrDefault(x => x.Key == e.Event.Key);
          if (ev != null)
          {
            if (ev.IsHighestPriority)
            {
              break;
            }

            device.Events.Remove(ev);
            device.Events.InsertSafe(0, new FloorplanIconEventViewModel(ev, true));
            break;
          }
        }
      }
    }

    /// <summary>
    /// The navigation icon's event is replaced by the tree's highest-priority event for that
    /// screen, never marked top, or cleared when there is none.
    /// </summary>
    private void OnScreenTreeUpdate(ScreenTreeUpdateEvent e)
    {
      var floorplanNavigationScreen = Screen?.GetNavigationScreen(e.ScreenId);
      if (floorplanNavigationScreen != null)
      {
        floorplanNavigationScreen.Event = e.HighestPriorityEvent != null
          ? CreateEvent(e.HighestPriorityEvent, false)
          : null;
      }
    }

    /// <summary>
    /// Any update for a node on this screen sets HasControl, while device names are refreshed only
    /// when the node label format is NoName.
    /// </summary>
    private void OnNodeUpdate(INode node)
    {
      var floorplanNode = Screen?.GetNode(node.Key);
      if (floorplanNode != null)
      {
        floorplanNode.HasControl = true;
        if (MatrixDataCache.DeviceIconLabelFormat.NodeLabel == NodeDisplay.NoName)
        {
          floorplanNode.Devices.ForEach(
            d => d.UpdateName(MatrixDataCache.DeviceIconLabelFormat));
        }
      }
    }

    /// <summary>
    /// Rebuilds the whole screen, including its icons and the smoke-control map, from the cache
    /// entry with the current id.
    /// </summary>
    private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent a)
    {
      if (Screen != null)
      {
        LoadScreen(MatrixDataCache.GetScreen(Screen.Id));
      }
    }

    /// <summary>
    /// The smoke-control update runs before the filter, so an event can change linked smoke-control
    /// icons even when its own device is not on this screen or would be filtered out.
    /// </summary>
    private void OnEventUpdate(IEvent e)
    {
      var device = Screen?.GetDevice(e.Device?.Key);
      UpdateOnSmokeControlEvent(e);
      // Events from devices not on this screen, and events that are unmonitored, advisory,
      // walk-test, internal-status or test-monitored, change nothing further.
      if (device == null || !e.IsMonitored || e.IsAdvise || e.IsWalkTest || e.StatusId.In(Status.InternalStatuses) || e.IsTestMonitored)
      {
        return;
      }

      // An update is handled as a remove followed by a sorted insert, and a deletion as the remove
      // alone.
      var existingEvent = device.Events.FirstOrDefault(x => x.Key == e.Key);
      if (existingEvent != null)
      {
        device.Events.Remove(existingEvent);
      }

      if (!e.IsDeleted)
      {
        // The top event is the first cache event passing the same filter as above, and the new
        // view model is marked top only when its key matches.
        var topEvent = MatrixDataCache.Events.FirstOrDefault(ev => ev.IsMonitored && !ev.IsAdvise && !ev.IsWalkTest &&
                                                              !ev.StatusId.In(Status.InternalStatuses) && !ev.IsTestMonitored);

        device.Events.InsertSorted(CreateEvent(e, topEvent?.Key == e.Key), FloorplanIconEventViewModel.Comparer);
      }

      // Every icon of this device on the screen has its visibility recomputed with the LoadIcons
      // rule, but smoke-control icons keep the image that UpdateOnSmokeControlEvent set.
      foreach (var icon in e.Device.Icons)
      {
        var ico = Screen.Icons.FirstOrDefault(i => i.Id == icon.Id);
        if (ico != null)
        {
          // SC icon images are updated in the UpdateOnSmokeControlEvent
          if (icon.Device?.DeviceType.CategoryKey != DeviceType.SmokeControl)
          {
            ico.ImagePath = FileSystem.GetIconFileOrDefault(icon, e.Device.Events.FirstOrDefault());
          }
          // show smoke control devices right away
          bool isVisible = icon.Device?.DeviceType.CategoryKey == DeviceType.SmokeControl ||
                           WorkstationData.ShowNormalIcons;

          ico.IsVisible = isVisible ||
                       (icon.Device == null || icon.Device.Events.Any(ev => ev.IsOffnormal));
        }
      }
    }

    /// <summary>
    /// Returns early for events without a device, with device id 0, or whose device has no
    /// AssignedSCSIDevices.
    /// </summary>
    public void UpdateOnSmokeControlEvent(IEvent e)
    {
      if (e.Device == null || e.Device.DeviceId == 0)
      {
        return;
      }

      if (e.Device.AssignedSCSIDevices.Count == 0)
      {
        return;
      }

      // Picks screen devices whose smoke-control configuration names the event's device as any
      // switch-2, switch-3 or switch-4 control or monitor device, or as the fault indicator. A
      // missing configuration turns into -1, which can never equal a positive id.
      var devices = Screen.Devices?.Where(w =>
        {
          if (e.Device.DeviceId > 0)
          {
            return e.Device.DeviceId.In(w.Model.SmokeControlDevice?.Switch2ControlDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.Switch2MonitorDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.Switch3ControlDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.Switch3MonitorDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.Switch4ControlDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.Switch4MonitorDeviceID ?? -1,
                                       w.Model.SmokeControlDevice?.FaultIndictorDeviceID ?? -1);
          }
          return false;
        });

      if (devices.Any())
      {
        foreach (var d in devices)
        {
          // Remove existing smoke control trouble status second floorplan icons.
          var existingEvent = d.Events.FirstOrDefault(x => x.Key == e.Key);
          if (existingEvent != null)
          { d.Events.Remove(existingEvent); }

          if (!e.IsDeleted && e.IsSmokeControlEvent()
            && e.Device.DeviceId == d.Model.SmokeControlDevice.FaultIndictorDeviceID)
          {
            // A smoke-control event from the fault indicator is given the trouble status class and
            // the status text "Trouble" before it is inserted.
            var eventClone = (Event)e;
            var statusClass = MatrixDataCache.StatusClasses.FirstOrDefault(sc => sc.Id == MatrixDb.TroubleStatusClassId);
            eventClone.StatusClass = statusClass;
            eventClone.OffnormalStatusClass = statusClass;
            eventClone.Status = "Trouble";

            var topEvent = MatrixDataCache.Events.FirstOrDefault(ev => ev.IsMonitored && !ev.IsAdvise && !ev.IsWalkTest &&
                                                              !ev.StatusId.In(Status.InternalStatuses) && !ev.IsTestMonitored);

            d.Events.InsertSorted(CreateEvent(eventClone, topEvent?.Key == eventClone.Key), FloorplanIconEventViewModel.Comparer);
          }
          else if (!e.IsDeleted && e.Device.DeviceId == d.Model.SmokeControlDevice.FaultIndictorDeviceID
            && !e.IsSmokeControlEvent())
          {
            var topEvent = MatrixDataCache.Events.FirstOrDefault(ev => ev.IsMonitored && !ev.IsAdvise && !ev.IsWalkTest &&
                                                              !ev.StatusId.In(Status.InternalStatuses) && !ev.IsTestMonitored);

            // A non-smoke-control event from the fault indicator is given the normal status class
            // and the status text "Trouble Restored".
            var eventClone = (Event)e;
            var statusClass = MatrixDataCache.StatusClasses.FirstOrDefault(sc => sc.Id == MatrixDb.NormalStatusClassId);
            eventClone.StatusClass = statusClass;
            eventClone.OffnormalStatusClass = statusClass;
            eventClone.Status = "Trouble Restored";

            d.Events.InsertSorted(CreateEvent(eventClone, topEvent?.Key == e.Key), FloorplanIconEventViewModel.Comparer);
          }
          else if (!e.IsDeleted && !e.IsSmokeControlEvent())
          {
            // Any other non-smoke-control event from a linked device is inserted unchanged.
            var topEvent = MatrixDataCache.Events.FirstOrDefault(ev => ev.IsMonitored && !ev.IsAdvise && !ev.IsWalkTest &&
                                                              !ev.StatusId.In(Status.InternalStatuses) && !ev.IsTestMonitored);
            d.Events.InsertSorted(CreateEvent(e, topEvent?.Key == e.Key), FloorplanIconEventViewModel.Comparer);
          }
        }
      }

      // The image refresh is skipped for offnormal events that are not smoke-control events; it
      // runs for smoke-control events and for normal ones.
      if (!e.IsSmokeControlEvent() && e.IsOffnormal)
      {
        return;
      }
      if (e.Device?.DeviceId > 0)
      {
        var eventDeviceId = e.Device.DeviceId;
        // Here icons match only through the switch-2 to switch-4 control and monitor ids, so an
        // event from the fault indicator alone does not change an image.
        var matchingIcons = Screen.Icons.Where(ico => eventDeviceId.In(
                                              ico.Device?.Model?.SmokeControlDevice?.Switch2ControlDeviceID ?? -1,
                                              ico.Device?.Model?.SmokeControlDevice?.Switch2MonitorDeviceID ?? -1,
                                              ico.Device?.Model?.SmokeControlDevice?.Switch3ControlDeviceID ?? -1,
                                              ico.Device?.Model?.SmokeControlDevice?.Switch3MonitorDeviceID ?? -1,
                                              ico.Device?.Model?.SmokeControlDevice?.Switch4ControlDeviceID ?? -1,
                                              ico.Device?.Model?.SmokeControlDevice?.Switch4MonitorDeviceID ?? -1));
        if (matchingIcons.Any())
        {
          foreach (var ico in matchingIcons)
          {
            bool isOpen = false;
            // Despite its name, this holds the icon's own device model, whose smoke-control
            // configuration supplies the switch devices below.
            var switch2ControlDevice = ico.Device.Model;
            IDevice openStatusDevice = switch2ControlDevice.SmokeControlDevice.Switch2ControlDevice;
            IDevice closeStatusDevice = switch2ControlDevice.SmokeControlDevice.Switch2MonitorDevice;
            IDevice switch3ControlDevice = switch2ControlDevice.SmokeControlDevice.Switch3ControlDevice;
            IDevice switch3MonitorDevice = switch2ControlDevice.SmokeControlDevice.Switch3MonitorDevice;
            IDevice switch4ControlDevice = switch2ControlDevice.SmokeControlDevice.Switch4ControlDevice;
            IDevice switch4MonitorDevice = switch2ControlDevice.SmokeControlDevice.Switch4MonitorDevice;
            isOpen = IsOpen(switch2ControlDevice,
              closeStatusDevice ?? openStatusDevice,
              switch3MonitorDevice ?? switch3ControlDevice,
              switch4MonitorDevice ?? switch4ControlDevice);
            var deviceType = GetDeviceType(ico.Device.Model.DeviceType);
            UpdateSmokeControlDeviceIconImage(ico, deviceType, isOpen, true);
          }
        }
      }
    }

    /// <summary>
    /// Operation devices are judged from three status devices through IsSmokeControlOperationOn,
    /// while fans and dampers use only the first two through IsSmokeControlDeviceOpen and ignore
    /// the switch-4 device.
    /// </summary>
    private bool IsOpen(IDevice smokeControlDevice, IDevice openStatusDevice, IDevice closeStatusDevice, IDevice switch4StatusDevice)
    {
      if (smokeControlDevice.DeviceType.Id == DeviceType.SmokeControl_Operation)
      {
        return smokeControlDevice.IsSmokeControlOperationOn(
          openStatusDevice, closeStatusDevice, switch4StatusDevice);
      }
      else
      {
        return smokeControlDevice.IsSmokeControlDeviceOpen(openStatusDevice, closeStatusDevice);
      }
    }

    private void UpdateSmokeControlDeviceIconImage(
      FloorplanIconViewModel vm, SmokeControlDeviceType deviceType, bool isOpen, bool isOnEventUpdate)
    {
      // A device id that is not in the map leaves smokeDevice null, so the image is set only once
      // LoadIcons has filled the map from MatrixDataCache.SmokeControlDevices.
      // The null check below skips a missing entry and an entry whose value is null.
      smokeControlDeviceMap.TryGetValue(vm.Device.Model.DeviceId, out var smokeDevice);
      // Names are built as "SmokeControl_" plus the type name, then ".png". Fans also add the
      // direction's enum name, which is empty when the value is undefined because Enum.GetName
      // returns null. When open, a damper requests its "_On_Floorplan" resource directly. Fans and
      // operations request the base resource, then rewrite every ".png" in the returned path,
      // adding "_On" for fans and "_On_Floorplan" for operations.
      void UpdateIconsForDevices()
      {
        var fileExtension = ".png";
        var fileName = "SmokeControl_";
        if (deviceType == SmokeControlDeviceType.Fan)
        {
          if (isOpen)
          {
            vm.ImagePath = FileSystem.GetImageResource(
            fileName + deviceType.ToName() +
            Enum.GetName(typeof(SmokeControlDeviceDirectionEnum),
            smokeDevice.Direction) +
            fileExtension).Replace(fileExtension, "_On" + fileExtension);
          }
          else
          {
            vm.ImagePath = FileSystem.GetImageResource(
            fileName + deviceType.ToName() +
            Enum.GetName(typeof(SmokeControlDeviceDirectionEnum),
            smokeDevice.Direction) +
            fileExtension);
          }
        }
        else if (deviceType == SmokeControlDeviceType.Damper)
        {
          if (isOpen)
          {
            vm.ImagePath = FileSystem.GetImageResource(
            fileName + deviceType.ToName() +
            "_On_Floorplan" + fileExtension);
          }
          else
          {
            vm.ImagePath = FileSystem.GetImageResource(
            fileName + deviceType.ToName() +
            fileExtension);
          }
        }
        else if (deviceType == SmokeControlDeviceType.Operation)
        {
          if (isOpen)
          {
            vm.ImagePath = FileSystem.GetImageResource(
          fileName + deviceType.ToName() +
          fileExtension).Replace(fileExtension, "_On_Floorplan" + fileExtension);
          }
          else
          {
            vm.ImagePath = FileSystem.GetImageResource(
            fileName + deviceType.ToName() +
            fileExtension);
          }
        }
      }

      if (smokeDevice != null)
      {
        UpdateIconsForDevices();
      }
    }

    /// <summary>
    /// Clears the selection on every icon of the current screen.
    /// </summary>
    private void OnDevicePopupClosed()
    {
      Screen.Icons.ForEach(i => i.IsSelected = false);
    }
  }
}
