/*
 * Two options-group view models that copy workstation settings into bindable properties in
 * LoadData and write them back to WorkstationData in SaveData, which returns true in both. The
 * automatic printing group fills a monitoring-profile list from IMatrixDataCache and picks the
 * stored profile. The smoke control group builds a network list with a leading None entry, loads
 * the first stored key configuration for editing and mirrors all stored configurations into a
 * collection. It raises HasChanges from collection events and from property changes on the
 * selected configuration, then clears the flag once loading ends.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Db;
using JetBrains.Annotations;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    ///     Viewmodel for automatic printing options
    /// </summary>
    internal sealed class AutomaticPrintingOptionsGroupViewModel : OptionsGroupViewModel
    {

        /// <summary>
        /// Backing fields for the bound properties; LoadData fills them from WorkstationData and
        /// SaveData copies them back.
        /// </summary>
        private bool _isFloorplanPrinted;
        private bool _isScreenImageLinkPrinted;
        private OptionsMonitoringProfileViewModel _monitoringProfile;
        private PageOrientationForPrinting _pageOrientation;

        /// <summary>
        /// Choices for the MonitoringProfile picker, cleared and rebuilt from the data cache on
        /// each LoadData.
        /// </summary>
        public ObservableCollection<OptionsMonitoringProfileViewModel> MonitoringProfiles { get; } =
            new ObservableCollection<OptionsMonitoringProfileViewModel>();

        /// <summary>
        /// The constructor only stores its dependencies; values appear in the properties after
        /// LoadData runs.
        /// </summary>
        public AutomaticPrintingOptionsGroupViewModel(IDialogService dialogService,
            [NotNull] IMatrixDataCache matrixDataCache,
            [NotNull] WorkstationData workstationData) : base(dialogService)
        {
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;
        }

        [NotNull]
        private IMatrixDataCache MatrixDataCache { get; }

        [NotNull]
        private WorkstationData WorkstationData { get; }

        public bool IsFloorplanPrinted
        {
            get => _isFloorplanPrinted;
            set
            {
                Change(ref _isFloorplanPrinted, value);
            }
        }

        public bool IsScreenImageLinkPrinted
        {
            get => _isScreenImageLinkPrinted;
            set
            {
                Change(ref _isScreenImageLinkPrinted, value);
            }
        }
        public OptionsMonitoringProfileViewModel MonitoringProfile
        {
            get => _monitoringProfile ;
            set { Change(ref _monitoringProfile, value); }
        }

        public override string Header => "Automatic Printing".Translate(10251);

        protected override string SaveMessage => "Save Changes to Automatic Printing?".Translate(10255);

        public PageOrientationForPrinting PageOrientation
        {
            get => _pageOrientation;
            set
            {
                Change(ref _pageOrientation, value);
            }
        }

        protected override bool SaveData()
        {
            // A null selection is stored as 0, which happens when the cache holds no profiles;
            // LoadData then finds no profile with that id and falls back to the first list entry.
            WorkstationData.AutomaticPrintingMonitoringProfile = MonitoringProfile?.Id ?? 0;
            WorkstationData.AutomaticPrintingPrintFloorplan = IsFloorplanPrinted;
            WorkstationData.AutomaticPrintingPrintLinkedImage = IsScreenImageLinkPrinted;
            // The enum is stored as its int value; LoadData turns it back into the enum and checks
            // that it is defined.
            WorkstationData.PageOrientation = (int)PageOrientation;

            return true;
        }

        protected override void LoadData()
        {
            IsFloorplanPrinted = WorkstationData.AutomaticPrintingPrintFloorplan;
            IsScreenImageLinkPrinted = WorkstationData.AutomaticPrintingPrintLinkedImage;
            // Clearing before AddRange keeps repeated loads from duplicating the profile list.
            MonitoringProfiles.Clear();
            MonitoringProfiles.AddRange(MatrixDataCache.MonitoringProfiles.Select(mp => new OptionsMonitoringProfileViewModel(mp)));

            // Uses the profile whose id matches the stored id, otherwise the first one in the
            // list, and null only when the list is empty.
            MonitoringProfile = MonitoringProfiles.FirstOrDefault(p => p.Id == WorkstationData.AutomaticPrintingMonitoringProfile) ?? 
                                MonitoringProfiles.FirstOrDefault();

            // A stored int that is not a defined PageOrientationForPrinting member, such as an
            // out-of-range number, becomes Unknown rather than an undefined enum value.
            PageOrientation = Enum.IsDefined(typeof(PageOrientationForPrinting), WorkstationData.PageOrientation) 
                ? (PageOrientationForPrinting)WorkstationData.PageOrientation 
                : PageOrientationForPrinting.Unknown;
        }
    }

    /// <summary>
    ///     Viewmodel for SCS key control mapping
    /// </summary>
    internal sealed class SCSKeyControlConfigurationViewModel : OptionsGroupViewModel
    {
        /// <summary>
        ///     The selected key config.
        /// </summary>
        private SmokeControlKeyConfigurationViewModel _keyConfiguration;

        private bool _showToolbarOnSchematic;
        private bool _showSmokeControlDeviceCountOnSchemetic;
        private bool _showSmokeControlDeviceModuleStatus;
        private bool _canEnableControlButtonOnFan;
        private bool _canEnableControlButtonOnDamper;
        private bool _allowAutoCommandDuringFire;

        /// <summary>
        ///     All the configured SCS networks
        /// </summary>
        public ObservableCollection<SmokeControlConfigurationNetworkViewModel> SmokeControlConfigNetworks { get; } = new ObservableCollection<SmokeControlConfigurationNetworkViewModel>();


        /// <summary>
        ///     All the configured SCS key mappings.
        /// </summary>
        public ObservableCollectionExtended<SmokeControlKeyConfigurationViewModel> SmokeControlKeyConfiguration { get; } =
            new ObservableCollectionExtended<SmokeControlKeyConfigurationViewModel>();

        /// <summary>
        ///     Constructs a new <see cref="SCSKeyControlConfigurationViewModel" />
        /// </summary>
        /// <param name="dialogService">Used to allow user interaction.</param>
        /// <param name="matrixDataCache">Used to retrieve matrix application data.</param>
        /// <param name="workstationData">Used to save/load workstation data.</param>
        public SCSKeyControlConfigurationViewModel(IDialogService dialogService, [NotNull] IMatrixDataCache matrixDataCache,
            [NotNull] WorkstationData workstationData) : base(dialogService)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;

            // Setting Network to the first list entry selects the None item that LoadData always
            // inserts first, so KeyConfiguration and the list must be loaded before this command
            // runs.
            ClearSmokeControlConfigurationCommand = new DelegateCommand(() =>
            {
                KeyConfiguration.Network = SmokeControlConfigNetworks.FirstOrDefault();
            });

            // Any add, remove or reset of the collection marks the group as changed, including the
            // ReInitialize call in LoadData.
            SmokeControlKeyConfiguration.CollectionChanged += (sender, e) =>
            {
                HasChanges = true;
            };

            // Property edits on items already in the collection also mark the group as changed.
            SmokeControlKeyConfiguration.ItemPropertyChanged += (sender, e) =>
            {
                HasChanges = true;
            };
        }

        /// <summary>
        ///     Used to read and write data to the database.
        /// </summary>
        [NotNull]
        private WorkstationData WorkstationData { get; }

        /// <summary>
        ///     Used to retrieve matrix application data.
        /// </summary>
        [NotNull]
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        ///     The selected key config
        /// </summary>
        public SmokeControlKeyConfigurationViewModel KeyConfiguration
        {
            get => _keyConfiguration;
            // Uses SetProperty rather than Change; edits made inside the selected configuration
            // are tracked through the UpdateHasChanges subscription set up in LoadData.
            set => SetProperty(ref _keyConfiguration, value);
        }

        public bool ShowToolbarOnSchematic
        {
            get => _showToolbarOnSchematic;
            set => Change(ref _showToolbarOnSchematic, value);
        }

        public bool ShowSmokeControlDeviceCountOnSchemetic
        {
            get => _showSmokeControlDeviceCountOnSchemetic;
            set => Change(ref _showSmokeControlDeviceCountOnSchemetic, value);
        }
        public bool ShowSmokeControlDeviceModuleStatus
        {
            get => _showSmokeControlDeviceModuleStatus;
            set => Change(ref _showSmokeControlDeviceModuleStatus, value);
        }
        public bool CanEnableControlButtonOnFan
        {
            get => _canEnableControlButtonOnFan;
            set => Change(ref _canEnableControlButtonOnFan, value);
        }
        public bool CanEnableControlButtonOnDamper
        {
            get => _canEnableControlButtonOnDamper;
            set => Change(ref _canEnableControlButtonOnDamper, value);
        }
        public bool AllowAutoCommandDuringFire
        {
            get => _allowAutoCommandDuringFire;
            set => Change(ref _allowAutoCommandDuringFire, value);
        }

        public ICommand ClearSmokeControlConfigurationCommand { get; }

        protected override bool SaveData()
        {
            WorkstationData.ShowToolbarOnSchematic = ShowToolbarOnSchematic;
            WorkstationData.ShowSmokeControlDeviceCountOnSchemetic = ShowSmokeControlDeviceCountOnSchemetic;
            WorkstationData.ShowSmokeControlDeviceModuleStatus = ShowSmokeControlDeviceModuleStatus;
            WorkstationData.CanEnableControlButtonOnFan = CanEnableControlButtonOnFan;
            WorkstationData.CanEnableControlButtonOnDamper = CanEnableControlButtonOnDamper;
            WorkstationData.AllowSCSAutoCommandDuringFire = AllowAutoCommandDuringFire;

            var keyConfiguration = new SmokeControlKeyConfiguration();

            // Without HasValue, a default SmokeControlKeyConfiguration is saved; otherwise its id,
            // network id, node address and module address are copied from the selected view model.
            if (KeyConfiguration.HasValue)
            {
                keyConfiguration = new SmokeControlKeyConfiguration(KeyConfiguration.Id, KeyConfiguration.Network.Id,
                                                                    KeyConfiguration.Node.Address, KeyConfiguration.Module.Address);
            }

            // Only the selected KeyConfiguration is passed here; the SmokeControlKeyConfiguration
            // collection is not written by SaveData.
            WorkstationData.SaveSmokeControlKeyConfiguration(keyConfiguration);
            return true;
        }

        protected override void LoadData()
        {
            var settings = WorkstationData;
            ShowToolbarOnSchematic = settings.ShowToolbarOnSchematic;
            ShowSmokeControlDeviceCountOnSchemetic = settings.ShowSmokeControlDeviceCountOnSchemetic;
            ShowSmokeControlDeviceModuleStatus = settings.ShowSmokeControlDeviceModuleStatus;
            CanEnableControlButtonOnFan = settings.CanEnableControlButtonOnFan;
            CanEnableControlButtonOnDamper = settings.CanEnableControlButtonOnDamper;
            AllowAutoCommandDuringFire = settings.AllowSCSAutoCommandDuringFire;

            SmokeControlConfigNetworks.Clear();
            // The None entry is added first so it sits at index 0, ahead of the name-sorted
            // networks, which ClearSmokeControlConfigurationCommand relies on.
            SmokeControlConfigNetworks.Add(SmokeControlConfigurationNetworkViewModel.None);
            // Only networks whose NetworkType.Id equals 17 are offered, ordered by name.
            SmokeControlConfigNetworks.AddRange(MatrixDataCache.Networks.Where(n => n.NetworkType.Id == 17)
                                                               .OrderBy(n => n.Name)
                                                               .Select(n => new SmokeControlConfigurationNetworkViewModel(n)));

            // The previous instance is unsubscribed before it is replaced, so a view model left
            // over from an earlier load no longer raises HasChanges.
            if (KeyConfiguration != null)
            {
                KeyConfiguration.PropertyChanged -= UpdateHasChanges;
            }

            // Only the first stored configuration is edited; when none is stored, a new blank view
            // model is built over the same network list.
            KeyConfiguration = WorkstationData.SmokeControlKeyConfigurations
                                              .Select(s => new SmokeControlKeyConfigurationViewModel(s, SmokeControlConfigNetworks))
                                              .FirstOrDefault() ?? new SmokeControlKeyConfigurationViewModel(SmokeControlConfigNetworks);

            // After this subscription, every property change on the selected configuration sets
            // HasChanges through UpdateHasChanges.
            KeyConfiguration.PropertyChanged += UpdateHasChanges;

            // Builds fresh view models from the same stored data, so these are separate objects
            // from KeyConfiguration, and edits to one do not show in the other.
            SmokeControlKeyConfiguration.ReInitialize(WorkstationData.SmokeControlKeyConfigurations
                                                                     .Select(s => new SmokeControlKeyConfigurationViewModel(s, SmokeControlConfigNetworks)));

            // Resets the flag last, because the setters, ReInitialize and the collection handlers
            // above all mark changes while loading.
            HasChanges = false;
        }

        /// <inheritdoc />
        public override string Header => MLStrings.SmokeControl;

        /// <inheritdoc />
        protected override string SaveMessage => MLStrings.SaveKeyControlConfigurations;

        /// <summary>
        /// Matches the PropertyChangedEventHandler signature so it can be attached to and detached
        /// from KeyConfiguration's PropertyChanged event.
        /// </summary>
        private void UpdateHasChanges(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }
    }
}
