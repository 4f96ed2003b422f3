/*
 * Gathers several workstation services: a license watcher that turns feature-expiry notices into
 * advise events, the start/stop controller for the module catalog, a type-matched cache whose
 * contents live as long as the app runs, a timer that watches smoke control test events per
 * device, and a factory for smoke control commands. AppExecution.Start builds a fresh Unity
 * container, registers itself, loads the catalog built from it and publishes true on IsLoaded.
 * Stop disposes the catalog on the UI dispatcher and publishes false, and the persistence cache is
 * only emptied by a shutdown or by Dispose. The smoke control timer reacts to EventUpdateEvent
 * messages, watches each device on a background task until a deadline, then reports success or
 * failure. The commander picks a concrete command class by device type and mode, gated by the
 * CanSmokeControl key permission.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.SoftwareLicensing;
using Matrix.Common.Ui;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.SmokeControl;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using Application = System.Windows.Application;

namespace Matrix.Workstation
{
    /// <summary>
    /// Turns license feature-expiry notices into advise events, and holds the services needed to
    /// warn the user and then log out after a delay.
    /// </summary>
    internal sealed class LicenseAdviseEvent
    {
        private readonly int pollingTimeForCheckingLicenseExpiry = 216000;
        /// <summary>
        /// Delay in milliseconds before LogOut calls ImmediateLogOut; LogOut divides it by 1000 for
        /// the message, so 30000 is shown as 30 seconds.
        /// </summary>
        private readonly int timeToShutdownApp = 30000;

        public LicenseAdviseEvent(LicenseChecker licenseChecker, IAdviseEventReporter adviseEventReporter, ShutdownService shutdownService, IDialogService dialogService)
        {
            AdviseEventReporter = adviseEventReporter;
            ShutdownService = shutdownService;
            DialogService = dialogService;
            LicenseChecker = licenseChecker;
            CancellationTokenSource = new CancellationTokenSource();
            // The handler is attached before the initial check runs, so any notice raised
            // synchronously during that check already reaches the reporter.
            LicenseChecker.CheckFeatureExpiry += LicenseChecker_FeatureExpired;
            LicenseChecker.InitialCheckForExpiration();
        }

        private LicenseChecker LicenseChecker { get; }
        private ShutdownService ShutdownService { get; }
        private IDialogService DialogService { get; }
        private IAdviseEventReporter AdviseEventReporter { get; }
        private CancellationTokenSource CancellationTokenSource { get; }

        private void LicenseChecker_FeatureExpired(string Message)
        {
            // The remaining three arguments are 0 and empty strings; the device events later in
            // this file pass network address, network name and node address in those positions.
            AdviseEventReporter.Add(new AdviseEvent(Message, 0, string.Empty, string.Empty));
        }

        private void LogOut()
        {
            // Integer division, so a delay that is not a whole number of seconds is truncated;
            // 30000 gives 30.
            var seconds = timeToShutdownApp/1000;
            // Dispatcher.Invoke runs the dialog call on the WPF UI thread and waits for the
            // delegate to return before the delayed logout is scheduled.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DialogService.OpenMessage(MLStrings.ApplicationClosureMessage.Replace("%1", seconds.ToString()),
                    string.Empty);
            });
            // The logout runs on a thread-pool task after the delay; cancelling the token source
            // makes Task.Delay throw, so ImmediateLogOut is skipped.
            Task.Run(async () =>
            {
                await Task.Delay(timeToShutdownApp, CancellationTokenSource.Token);
                ShutdownService.ImmediateLogOut();
            });
        }
    }

    /// <summary>
    /// Controls start/stop of the app.
    /// </summary>
    internal sealed class AppExecution : IDisposable
    {
        /// <summary>
        /// BehaviorSubject replays its latest value to new subscribers, so a subscriber to IsLoaded
        /// receives false before the first Start, and otherwise receives the current state.
        /// </summary>
        private readonly ISubject<bool> _isLoaded = new BehaviorSubject<bool>(false);

        public AppExecution(IModuleCatalogFactory moduleCatalogFactory)
        {
            ModuleCatalogFactory = moduleCatalogFactory;
            // Each construction overwrites the static Current, so it refers to the last instance
            // created.
            Current = this;
        }

        private IModuleCatalogFactory ModuleCatalogFactory { get; }
        private IModuleCatalog ModuleCatalog { get; set; }
        public static AppExecution Current { get; private set; }

        /// <summary>
        /// A cache for objects that have a lifecycle bound to the execution
        /// of the app.
        /// </summary>
        public AppExecutionPersistenceCache Persistence { get; } = new AppExecutionPersistenceCache();

        /// <summary>
        /// An observable state object that publishes to subscribers whether
        /// or not the application is logged in and active.
        /// </summary>
        public IObservable<bool> IsLoaded => _isLoaded.AsObservable();

        /// <summary>
        /// Starts the UI. Can be called multiple times as long as it's first stopped.
        /// </summary>
        public void Start()
        {
            // Both checks throw AppStartException before any container or catalog is created, so a
            // failed check leaves ModuleCatalog and IsLoaded as they were.
            if (!DpiScaling.IsDefault)
            {
                throw new AppStartException("Please adjust the display scaling DPI setting to normal size (100%).".Translate(10124));
            }

            if (!WorkstationLicenseInfo.IsOneTimeLicenseExist)
            {
                throw new AppStartException(MLStrings.LicenseRequired);
            }

            // A new container on each Start means registrations from an earlier run do not carry
            // over; only this AppExecution is registered before the factory builds the catalog.
            var container = new UnityContainer();
            container.RegisterInstance(this);
            ModuleCatalog = ModuleCatalogFactory.Create(container);
            ModuleCatalog.Load();

            // Published only after Load returns; if Load throws, IsLoaded keeps its previous value
            // even though ModuleCatalog has already been assigned, so a later Stop still disposes
            // it.
            _isLoaded.OnNext(true);
        }

        /// <summary>
        /// Stops the UI. Can be called multiple times harmlessly.
        /// Can also shutdown the app.
        /// </summary>
        public void Stop(bool shutdown = false)
        {
            // The null check means repeated Stop calls leave the catalog alone. ModuleCatalog is
            // cleared after disposal so that the next Start builds a new one.
            if (ModuleCatalog != null)
            {
                // Disposal runs synchronously on the UI thread through the dispatcher, and false
                // is published only after it finishes.
                Application.Current.Dispatcher.Invoke(ModuleCatalog.Dispose);
                _isLoaded.OnNext(false);
                ModuleCatalog = null;
            }

            if (shutdown)
            {
                // Cached objects are disposed before shutdown is requested; a plain Stop keeps
                // them for the next Start.
                Persistence.Dispose();
                Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
            }
        }

        /// <summary>
        /// Restarts the module catalog.
        /// </summary>
        /// <param name="reinitialize">Caller-defined action allowing things to be re-initialized
        /// before the reload</param>
        public void Restart(Action reinitialize)
        {
            // Order matters: the catalog is torn down first, the caller's action runs while
            // nothing is loaded, and then Start runs on the UI thread. An AppStartException from
            // the DPI or license check reaches the caller through Dispatcher.Invoke.
            Stop();
            reinitialize();
            Application.Current.Dispatcher.Invoke(Start);
        }

        public void Dispose()
        {
            // Unlike Stop(true), this does not shut down the application; it only unloads modules
            // and disposes cached objects.
            Stop();
            Persistence.Dispose();
        }
    }

    /// <summary>
    /// Objects are looked up with an 'is' test, so an object is also found when asking for its base
    /// type or for an interface it implements; the first match in list order wins.
    /// </summary>
    internal sealed class AppExecutionPersistenceCache : IDisposable
    {
        private List<object> List { get; } = new List<object>();

        public void Add<T>(T value) where T : class
        {
            // Replaces the first object that is a T. For example, after Add(a) with a of type A,
            // Add(b) with another A removes a and appends b. The removed object is not disposed
            // here.
            var item = List.FirstOrDefault(i => i is T);
            if (item != null) List.Remove(item);
            List.Add(value);
        }

        public T Get<T>() where T : class
        {
            // Returns null when no stored object matches.
            return List.FirstOrDefault(i => i is T) as T;
        }

        public T GetOrAdd<T>(Func<T> create) where T : class
        {
            // create runs only when Get finds nothing, so later calls return the cached object
            // without invoking it again.
            var result = Get<T>();
            if (result == null)
            {
                result = create();
                List.Add(result);
            }

            return result;
        }

        public void Dispose()
        {
            // Items are disposed in the reverse of their list order, then the list is cleared, so
            // a second Dispose call has nothing left to dispose.
            List.TryCast<IDisposable>()
                .Reverse()
                .ForEach(d => d.Dispose());
            List.Clear();
        }
    }

    /// <summary>
    /// Watches smoke control events for devices that have a configured timeout. Each event starts a
    /// background watch for that device. When a watch ends without being cancelled, it reports a
    /// failed test if a smoke control event is still on the device, or success if none remain.
    /// </summary>
    internal class SmokeControlDeviceActivationTimer : ISmokeControlDeviceActivationTimer
    {
        public SmokeControlDeviceActivationTimer(DataModule dataModule, IEventAggregator eventAggregator,
            IMatrixDataCache matrixDataCache, IAdviseEventReporter adviseEventReporter)
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;
            AdviseEventReporter = adviseEventReporter;
            ConfiguredDevices = MatrixDataCache.GetSmokeControlTimeOutDevices;
            // Every EventUpdateEvent published through the aggregator is routed to UpdateEvent.
            EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(e => UpdateEvent(e.Event));
            DataModule = dataModule;
            MatrixDataUpdate = new MatrixDataUpdate(DataModule);
        }

        private IEventAggregator EventAggregator { get; set; }
        private IEnumerable<SmokeControlTimeOutDevices> ConfiguredDevices { get; set; }
        private CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// Maps each device to the token source of its latest watch, so that a newer event for the
        /// same device can cancel the watch that is running.
        /// </summary>
        private Dictionary<IDevice, CancellationTokenSource> DeviceTestTokenSources { get; } = new Dictionary<IDevice, CancellationTokenSource>();
        private IMatrixDataCache MatrixDataCache { get; set; }
        private Task EventCreatorTask { get; set; }
        private Stopwatch Watch { get; set; }
        private IAdviseEventReporter AdviseEventReporter { get; set; }
        private DataModule DataModule { get; }
        private MatrixDataUpdate MatrixDataUpdate { get; set; }

        /// <summary>
        /// Used to parse the stored Expiry text with the invariant culture: day, abbreviated month
        /// and four-digit year, then a 12-hour time (hh) with an AM/PM marker (tt).
        /// </summary>
        private readonly string datetimeFormat = "dd MMM yyyy hh:mm:ss tt";

        public void UpdateEvent(IEvent e)
        {
            if (e.IsSmokeControlEvent())
            {
                // Events from devices without a configured timeout entry are ignored.
                var configuredDevice = ConfiguredDevices.FirstOrDefault(d => d.DeviceID == e.Device.DeviceId);

                if (configuredDevice != null)
                {
                    var device = MatrixDataCache.Devices.FirstOrDefault(c => c.DeviceId == configuredDevice.DeviceID);
                    
                    // ParseExact throws FormatException if Expiry does not match datetimeFormat.
                    if (DateTime.Now > DateTime.ParseExact(configuredDevice.Expiry, datetimeFormat, CultureInfo.InvariantCulture))
                    {
                        // When the stored expiry has already passed, the entry is handed to
                        // MatrixDataUpdate and the deadline becomes SCSTimeOut hours from now. For
                        // example, SCSTimeOut 2 at 10:00 gives a watch that lasts until 12:00.
                        MatrixDataUpdate.UpdateSmokeControlDeviceExpiryTime(configuredDevice);

                        var missingCommonTestExpiryTime = DateTime.Now.AddHours(configuredDevice.SCSTimeOut);

                        CreateSmokeControlDeviceTroubleEvent(missingCommonTestExpiryTime, device);
                        AdviseEventReporter.Add(new AdviseEvent(
                        MLStrings.SCSTestStarted.Replace("%1", device.Address),
                            device.Node.Network.Address, device.Node.Network.Name, device.Node.Address));
                    }
                    else
                    {
                        // Otherwise the still-pending stored expiry is reused as the deadline, so
                        // a repeat event before that time does not extend it.
                        var missingCommonTestExpiryTime = DateTime.ParseExact(configuredDevice.Expiry, datetimeFormat, CultureInfo.InvariantCulture);
                        CreateSmokeControlDeviceTroubleEvent(missingCommonTestExpiryTime, device);
                        AdviseEventReporter.Add(new AdviseEvent(
                            MLStrings.SCSTestStarted.Replace("%1", device.Address),
                            device.Node.Network.Address, device.Node.Network.Name, device.Node.Address));
                    }
                    
                }
            }
        }

        public void CreateSmokeControlDeviceTroubleEvent(DateTime expiryTime, IDevice device)
        {
            // Each call creates a new token source; an earlier test still held for the same
            // device is cancelled first.
            if (DeviceTestTokenSources.TryGetValue(device, out var previousTokenSource))
                previousTokenSource.Cancel();
            // The new source is also stored in the shared CancellationTokenSource property, which
            // only ever holds the most recent device's source.
            CancellationTokenSource = new CancellationTokenSource();
            DeviceTestTokenSources[device] = CancellationTokenSource;
            var cancellationToken = CancellationTokenSource.Token;

            // The token passed to StartNew only stops the task from starting if it is already
            // cancelled; once the task is running, cancellation is detected by polling inside the
            // loop.
            EventCreatorTask = Task.Factory.StartNew(() =>
            {
                Watch = new Stopwatch();
                Watch?.Start();
                // Spins without waiting until the deadline passes or the device has no smoke
                // control event left. Cancellation also ends the loop, but only while the
                // stopwatch is running. Clearing the device's smoke control events therefore ends
                // the loop early and leads to a success report.
                while (DateTime.Now <= expiryTime && device.Events.Any(e => e.IsSmokeControlEvent()))
                {
                    if (cancellationToken.IsCancellationRequested && Watch.IsRunning)
                    {
                        Watch.Stop();
                        Watch = null;
                        break;
                    }
                }

                // A watch cancelled by a newer event for the same device reports nothing.
                if (!cancellationToken.IsCancellationRequested)
                {
                    // The outcome depends on the device's events at this moment: any remaining
                    // smoke control event means failure, and none means success.
                    if (device.Events.Any(e => e.IsSmokeControlEvent()))
                    {
                        AdviseEventReporter.Add(new AdviseEvent(
                            MLStrings.SCSTestFailed.Replace("%1", device.Address),
                            device.Node.Network.Address, device.Node.Network.Name, device.Node.Address));
                    }
                    else
                    {
                        AdviseEventReporter.Add(new AdviseEvent(
                            MLStrings.SCSTestSuccess.Replace("%1", device.Address),
                            device.Node.Network.Address, device.Node.Network.Name, device.Node.Address));
                    }

                    Watch?.Stop();
                    Watch = null;
                }
            }, cancellationToken);

        }
    }

    /// <summary>
    /// Provide Smoke Control Commands
    /// </summary>
    internal sealed class SmokeControlCommander : ISmokeControlCommander
    {
        public SmokeControlCommander(
            DataModule dataModule,
            LogClientController logClientController,
            KeyPermissions keyPermissions,
            IUserLoginService userLoginService,
            IEventAggregator eventAggregator,
            SmokeControlControlState smokeControlControlState)
        {
            DataModule = dataModule;
            // The data cache is taken from the data module, so operation lookups use the same data
            // the commands receive.
            MatrixDataCache = DataModule.MatrixDataCache;
            LogClientController = logClientController;
            KeyPermissions = keyPermissions;
            UserLoginService = userLoginService;
            EventAggregator = eventAggregator;
            ControlState = smokeControlControlState;
        }

        /// <summary>
        /// Cleared and refilled on every GetCommandsKeyValuePair call, which returns this same
        /// instance, so a dictionary returned earlier changes when the method is called for another
        /// device.
        /// </summary>
        private IDictionary<SmokeControlDeviceMode, INamedCommand> SmokeControlCommandList { get; } =
            new Dictionary<SmokeControlDeviceMode, INamedCommand>();

        private DataModule DataModule { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private LogClientController LogClientController { get; }
        private KeyPermissions KeyPermissions { get; }
        private IUserLoginService UserLoginService { get; }
        private IEventAggregator EventAggregator { get; }
        private SmokeControlControlState ControlState { get; set; }

        public IEnumerable<INamedCommand> GetCommands(IDevice smokeControlDevice)
        {
            // Because this is an iterator, the permission is checked when the result is
            // enumerated, not when the method is called; without the permission the sequence is
            // empty.
            if (!KeyPermissions.CanSmokeControl) 
                yield break;

            // Fans and dampers get Auto, Switch2 and Switch3. Device types that are neither these
            // nor an operation produce an empty sequence.
            if (smokeControlDevice.DeviceType.Id.In(
                DeviceType.SmokeControl_Fan,
                DeviceType.SmokeControl_Damper))
            {
                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Auto);
                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch2Command);
                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch3Command);
            }
            else if (smokeControlDevice.DeviceType.Id == DeviceType.SmokeControl_Operation)
            {
                // An operation device's smoke control record is looked up in the cache on first
                // use and stored on the device, so later calls skip the search.
                if (smokeControlDevice.SmokeControlDevice == null)
                    smokeControlDevice.SmokeControlDevice = MatrixDataCache.SmokeControlDevices.FirstOrDefault(d => d.DeviceID == smokeControlDevice.DeviceId);

                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Auto);
                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch2Command);
                yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch3Command);
                // Switch4 is offered only when the record has non-blank Switch4Text.
                if (!string.IsNullOrWhiteSpace(smokeControlDevice.SmokeControlDevice.Switch4Text))
                    yield return GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch4Command);
            }
        }

        public IEnumerable<INamedCommand> GetBulkCommands(List<IDevice> smokeControlDevices, int deviceType)
        {
            if (!KeyPermissions.CanSmokeControl)
                yield break;

            // Bulk commands are offered only when every device is a fan or damper; an empty list
            // passes All and so also yields all three commands.
            if (smokeControlDevices.All(d => d.DeviceType.Id.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper)))
            {
                yield return GetBulkCommand(smokeControlDevices, deviceType, SmokeControlDeviceMode.Auto);
                yield return GetBulkCommand(smokeControlDevices, deviceType, SmokeControlDeviceMode.Switch2Command);
                yield return GetBulkCommand(smokeControlDevices, deviceType, SmokeControlDeviceMode.Switch3Command);
            }
        }

        public IDictionary<SmokeControlDeviceMode, INamedCommand> GetCommandsKeyValuePair(IDevice smokeControlDevice)
        {
            // Unlike GetCommands, this does not check the permission, and it returns null rather
            // than an empty dictionary for types other than fans and dampers.
            if (smokeControlDevice.DeviceType.Id.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper))
            {
                CreateCommands(smokeControlDevice);
                return SmokeControlCommandList;
            }
            return null;
        }

        private void CreateCommands(IDevice smokeControlDevice)
        {
            
            SmokeControlCommandList.Clear();
            SmokeControlCommandList.Add(SmokeControlDeviceMode.Auto, 
                GetCommand(smokeControlDevice, SmokeControlDeviceMode.Auto));
           
            SmokeControlCommandList.Add(SmokeControlDeviceMode.Switch2Command,
                GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch2Command));

            SmokeControlCommandList.Add(SmokeControlDeviceMode.Switch3Command,
                GetCommand(smokeControlDevice, SmokeControlDeviceMode.Switch3Command));
        }

        /// <summary>
        /// Dispatches on device type: fans and dampers map to device command classes, operations
        /// map to operation classes, and any other type gives null.
        /// </summary>
        public INamedCommand GetCommand(IDevice smokeControlDevice, SmokeControlDeviceMode command)
        {
            if (smokeControlDevice.DeviceType.Id.In(DeviceType.SmokeControl_Fan, 
                DeviceType.SmokeControl_Damper))
            {
                return GetDeviceCommand(smokeControlDevice, command);
            }
            else if (smokeControlDevice.DeviceType.Id == DeviceType.SmokeControl_Operation)
            {
                return GetOperationCommand(smokeControlDevice, command);
            }

            return null;
        }

        /// <summary>
        /// For fans and dampers, Switch2 becomes the manual-on command and Switch3 the manual-off
        /// command; Switch4 and any other mode give null.
        /// </summary>
        private INamedCommand GetDeviceCommand(IDevice smokeControlDevice, SmokeControlDeviceMode command)
        {
            switch (command)
            {
                case SmokeControlDeviceMode.Auto:
                    return new SmokeControlAutoCommand(DataModule, LogClientController, 
                        smokeControlDevice,EventAggregator, UserLoginService, ControlState);

                case SmokeControlDeviceMode.Switch2Command:
                    return new SmokeControlManualOnCommand(DataModule, LogClientController, 
                        smokeControlDevice, EventAggregator, UserLoginService, ControlState);

                case SmokeControlDeviceMode.Switch3Command:
                    return new SmokeControlManualOffCommand(DataModule, LogClientController, 
                        smokeControlDevice,EventAggregator, UserLoginService, ControlState);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Operation devices support all four modes, each with its own command class.
        /// </summary>
        private INamedCommand GetOperationCommand(IDevice smokeControlDevice, SmokeControlDeviceMode command)
        {
            switch (command)
            {
                case SmokeControlDeviceMode.Auto:
                    return new SmokeControlOperationAutoCommand(DataModule, LogClientController,
                        smokeControlDevice, EventAggregator, UserLoginService, ControlState);
                case SmokeControlDeviceMode.Switch2Command:
                    return new SmokeControlOperationSwitch2Command(DataModule, LogClientController,
                        smokeControlDevice, EventAggregator, UserLoginService, ControlState);
                case SmokeControlDeviceMode.Switch3Command:
                    return new SmokeControlOperationSwitch3Command(DataModule, LogClientController,
                        smokeControlDevice, EventAggregator, UserLoginService, ControlState);
                case SmokeControlDeviceMode.Switch4Command:
                    return new SmokeControlOperationSwitch4Command(DataModule, LogClientController,
                        smokeControlDevice, EventAggregator, UserLoginService, ControlState);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does not check device types itself; within this class, GetBulkCommands checks them
        /// before calling. deviceType is passed unchanged to each bulk command.
        /// </summary>
        public INamedCommand GetBulkCommand(List<IDevice> smokeControlDevices, int deviceType, SmokeControlDeviceMode command)
        {
            switch (command)
            {
                case SmokeControlDeviceMode.Auto:
                    return new SmokeControlBulkAutoCommand(DataModule, LogClientController,
                        smokeControlDevices, EventAggregator, UserLoginService, ControlState, deviceType);
                case SmokeControlDeviceMode.Switch2Command:
                    return new SmokeControlBulkManualOnCommand(DataModule, LogClientController,
                        smokeControlDevices, EventAggregator, UserLoginService, ControlState, deviceType);
                case SmokeControlDeviceMode.Switch3Command:
                    return new SmokeControlBulkManualOffCommand(DataModule, LogClientController,
                        smokeControlDevices, EventAggregator, UserLoginService, ControlState, deviceType);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only empties the shared command dictionary; the command objects it held are not disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            SmokeControlCommandList.Clear();
        }
    }
}
