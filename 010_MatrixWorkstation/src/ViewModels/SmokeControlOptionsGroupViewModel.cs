/*
 * Edits the smoke control lockout devices for an options page. LoadData fills Networks with a None
 * entry followed by the cached smoke control networks, then splits the stored devices into one
 * local control device and the lockout list. Changes set HasChanges through events on the list,
 * its items and the local device. SaveData validates the rows, builds storage records with the
 * local device flagged true, and writes them all in one call. Networks must be filled before
 * device view models are built, because each one receives that collection.
 */
namespace Matrix.Workstation.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Infragistics.Collections;
    using Matrix.Common;
    using Matrix.Common.Db;

    /// <summary>
    /// Opetions for smoke control
    /// </summary>
    internal sealed class SmokeControlOptionsGroupViewModel : OptionsGroupViewModel
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SmokeControlOptionsGroupViewModel"/> class. 
        /// </summary>
        /// <param name="dialogService">Dialog service</param>
        /// <param name="matrixDataCache">Matrix data cache</param>
        /// <param name="workstationData">Database access class</param>
        public SmokeControlOptionsGroupViewModel(IDialogService dialogService, IMatrixDataCache matrixDataCache, WorkstationData workstationData) : base(dialogService)
        {
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;

            // Clearing resets the device's network to the first entry, which after LoadData is the
            // None placeholder, so the object stays in place rather than becoming null.
            ClearLocalControlDeviceCommand = new DelegateCommand(() => LocalControlDevice.Network = Networks.FirstOrDefault());
            AddLockOutDeviceCommand = new DelegateCommand(AddLockOutDevice);
            RemoveLockOutDeviceCommand = new DelegateCommand<SmokeControlLockOutDeviceViewModel>(RemoveLockOutDevice);

            // Adding or removing rows and editing a field inside any row both mark the page as
            // changed; the local control device is not in this collection, so LoadData subscribes
            // to it separately.
            LockOutDevices.CollectionChanged += (sender, e) => HasChanges = true;
            LockOutDevices.ItemPropertyChanged += (sender, e) => HasChanges = true;
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private WorkstationData WorkstationData { get; }
        private SmokeControlLockOutDeviceViewModel _localControlDevice;
        /// <summary>
        /// Local control devices to be used in case of a main station failure.
        /// </summary>
        public SmokeControlLockOutDeviceViewModel LocalControlDevice
        {
            get => _localControlDevice;
            set => SetProperty(ref _localControlDevice, value);
        }

        /// <summary>
        /// List of networks
        /// </summary>
        public ObservableCollection<SmokeControlNetworkViewModel> Networks { get; } = new ObservableCollection<SmokeControlNetworkViewModel>();

        /// <summary>
        /// List of Station functions to be executed in case of main station fails.
        /// </summary>
        public ObservableCollectionExtended<SmokeControlLockOutDeviceViewModel> LockOutDevices { get; } = new ObservableCollectionExtended<SmokeControlLockOutDeviceViewModel>();

        /// <summary>
        /// Clears <see cref="LocalControlDevice"/>
        /// </summary>
        public ICommand ClearLocalControlDeviceCommand { get; }

        /// <summary>
        /// Adds a <see cref="SmokeControlLockOutDeviceViewModel"/> to <see cref="LockOutDevices"/>
        /// </summary>
        public ICommand AddLockOutDeviceCommand { get; }
        
        /// <summary>
        /// Removes a <see cref="SmokeControlLockOutDeviceViewModel"/> from <see cref="LockOutDevices"/> 
        /// </summary>
        public ICommand RemoveLockOutDeviceCommand { get; }
        
        /// <summary>
        /// Header text
        /// </summary>
        public override string Header => MLStrings.MultiStationSmokeControl;

        /// <inheritdoc/>
        protected override string SaveMessage => "Would you like to save your changes?".Translate(6350);

        private void AddLockOutDevice()
        {
            // Each new row gets the shared Networks collection, so its network choices match the
            // list loaded in LoadData.
            LockOutDevices.Add(new SmokeControlLockOutDeviceViewModel(Networks));
        }

        private void RemoveLockOutDevice(SmokeControlLockOutDeviceViewModel device)
        {
            LockOutDevices.Remove(device);
        }

        /// <inheritdoc/>
        protected override bool SaveData()
        {
            // Validation runs before any record is built, so nothing is written while any row is
            // incomplete.
            if (!ValidateLockoutDevices(LockOutDevices))
            {
                return false;
            }

            // The false argument marks these records as ordinary lockout devices, as opposed to
            // the local control record added below.
            var deviceList = LockOutDevices.Where(d => d.HasValue).Select(d => new SmokeControlLockOutDevice(d.Id, d.Network.Id, d.Node.Address, d.Device.Address, false, d.WorkstationLabel)).ToList();

            if (LocalControlDevice.HasValue)
            {
                deviceList.Add(new SmokeControlLockOutDevice(LocalControlDevice.Id, LocalControlDevice.Network.Id, LocalControlDevice.Node.Address, LocalControlDevice.Device.Address, true, LocalControlDevice.WorkstationLabel));
            }
            else if (deviceList != null && deviceList.Count() > 0)
            {
                DialogService.OpenMessage(MLStrings.LocalControlDeviceValidation);
                return false;
            }

            // The local control record and all lockout records are written together in a single
            // call.
            WorkstationData.SaveSmokeControlLockOutDevices(deviceList);
            return true;
        }

        private bool ValidateLockoutDevices(IEnumerable<SmokeControlLockOutDeviceViewModel> lockOutDevices)
        {
            // An empty list skips the completeness check, since there are no rows to test.
            if (lockOutDevices != null && lockOutDevices.Count() > 0)
            {
                if (lockOutDevices.Any(ld => !ld.HasValue))
                {
                    DialogService.OpenMessage(MLStrings.LockoutDeviceRequiredValidation);
                    return false;
                }
            }
            // This label check also runs on an empty list, where Any returns false and the save
            // goes ahead.
            if (lockOutDevices.Any(x=>x.WorkstationLabel == null))
            {
                DialogService.OpenMessage("Please Enter ZoneIndicator Text ");
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        protected override void LoadData()
        {
            Networks.Clear();
            // The None placeholder is added first so it sits at index 0, which is the entry
            // ClearLocalControlDeviceCommand picks.
            Networks.Add(SmokeControlNetworkViewModel.None);
            Networks.AddRange(MatrixDataCache.Networks.Where(n => n.NetworkType.Id == (int)NetworkTypes.SmokeControl).OrderBy(n => n.Name).Select(n => new SmokeControlNetworkViewModel(n)));

            if (LocalControlDevice != null)
            {
                // The handler is detached from the previous local device before replacing it, so
                // edits to the old instance no longer set HasChanges.
                LocalControlDevice.PropertyChanged -= UpdateHasChanges;
            }

            // Only the first stored record flagged IsLocalControl is used; when none exists, a
            // blank device is created so LocalControlDevice is not null after loading.
            LocalControlDevice = WorkstationData.SmokeControlLockOutDevices.Where(d => d.IsLocalControl).Select(s => new SmokeControlLockOutDeviceViewModel(s, Networks)).FirstOrDefault() ?? new SmokeControlLockOutDeviceViewModel(Networks);
            LocalControlDevice.PropertyChanged += UpdateHasChanges;

            LockOutDevices.ReInitialize(WorkstationData.SmokeControlLockOutDevices.Where(d => !d.IsLocalControl).Select(s => new SmokeControlLockOutDeviceViewModel(s, Networks)));

            // The flag is cleared after all loading, so any change events raised while filling the
            // collections and properties don't leave the page marked as changed.
            HasChanges = false;
        }

        private void UpdateHasChanges(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }
    }
}
