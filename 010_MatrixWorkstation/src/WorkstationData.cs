/*
 * Keeps one workstation's settings in two stores: a config object read from a file once and then
 * cached, and a database reached through IWorkstationDB. Most file-backed setters go through
 * SetWsConfigValue. It compares the new value with the current one, assigns it on the cached
 * config, raises the matching change event and then rewrites the whole config file.
 * Database-backed members query the database on every read. The Save methods compare against the
 * stored record so that an unchanged value causes no write and no event. Smoke control display
 * options also depend on the CanSmokeControl key permission.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Matrix.Common;
    using Matrix.Common.Db;

    /// <summary>
    /// The three collaborators are fixed at construction, and every member reads through them, so
    /// they are expected to be non-null.
    /// </summary>
    internal sealed class WorkstationData
    {
        public WorkstationData(WsConfigFile wsConfigFile, IWorkstationDB workstationDb, KeyPermissions keyPermissions)
        {
            WsConfigFile = wsConfigFile;
            WorkstationDb = workstationDb;
            KeyPermissions = keyPermissions;
        }

        /// <summary>
        /// Every event here is raised with EventArgs.Empty and carries no value, so handlers must
        /// read the property again to see what changed.
        /// </summary>
        public event EventHandler DeviceLabelFormatChanged;

        public event EventHandler NavigationIconLabelVisibilityChanged;

        public event EventHandler IconVisibilityChanged;

        public event EventHandler AutoNavigationChanged;

        public event EventHandler MonitoringProfileChanged;

        public event EventHandler InactivityTimeoutChanged;

        public event EventHandler IsNetLogicEnabledChanged;

        public event EventHandler EmailServerChanged;

        public event EventHandler TapPagerChanged;

        public event EventHandler PrinterChanged;

        public event EventHandler SmokeControlLockOutDevicesChanged;

        public event EventHandler SmokeControlKeyConfigurationChanged;
        
        public event EventHandler CanBlockAcknowledgeChanged;
        
        public event EventHandler TestMonitoringTimeoutChanged;

        public event EventHandler ShowToolbarOnSchematicValueChanged;

        public event EventHandler ShowSmokeControlDeviceCountOnSchemeticValueChanged;
        
        public event EventHandler ShowSmokeControlDeviceModuleStatusValueChanged;
        
        public event EventHandler CanEnableControlButtonOnFanValueChanged;
        
        public event EventHandler CanEnableControlButtonOnDamperValueChanged;
        
        public event EventHandler ShowBackgroundEventsOnNavigationIconValueChanged;
        
        /// <summary>
        /// The column and response lists share one pattern: the getter hands back the config's own
        /// list, not a copy. The setter uses the one-argument SetWsConfigValue, which writes the
        /// file every time without comparing and raises no event.
        /// </summary>
        public IEnumerable<int> NewEventsColumnWidths
        {
            get { return WsConfig.NewEventsColumnWidths; }
            // ToList copies the incoming sequence, so later changes to the caller's collection do
            // not reach the config; a null value makes ToList throw before anything is assigned.
            set { SetWsConfigValue(() => WsConfig.NewEventsColumnWidths = value.ToList()); }
        }

        public IEnumerable<int> NewEventsColumnOrders
        {
            get { return WsConfig.NewEventsColumnOrders; }
            set { SetWsConfigValue(() => WsConfig.NewEventsColumnOrders = value.ToList()); }
        }

        public IEnumerable<int> AcknoweldgedEventsColumnWidths
        {
            get { return WsConfig.AcknowledgedEventsColumnWidths; }
            set { SetWsConfigValue(() => WsConfig.AcknowledgedEventsColumnWidths = value.ToList()); }
        }

        public IEnumerable<int> AcknoweldgedEventsColumnOrders
        {
            get { return WsConfig.AcknowledgedEventsColumnOrders; }
            set { SetWsConfigValue(() => WsConfig.AcknowledgedEventsColumnOrders = value.ToList()); }
        }

        public IEnumerable<int> WalkTestColumnWidths
        {
            get { return WsConfig.WalkTestColumnWidths; }
            set { SetWsConfigValue(() => WsConfig.WalkTestColumnWidths = value.ToList()); }
        }

        public IEnumerable<int> WalkTestColumnOrders
        {
            get { return WsConfig.WalkTestColumnOrders; }
            set { SetWsConfigValue(() => WsConfig.WalkTestColumnOrders = value.ToList()); }
        }

        public IEnumerable<string> OperatorResponses
        {
            get { return WsConfig.OperatorResponses; }
            set { SetWsConfigValue(() =>WsConfig.OperatorResponses = value.ToList()); }
        }

        public int UnacknowledgedEventTimeout
        {
            get { return WsConfig.UnacknowledgedEventTimeout; }
            // The current value passed here is read through this property's own getter. Assigning
            // the value already stored, for example 30 over 30, returns early, so the file is
            // neither rewritten nor touched.
            set { SetWsConfigValue(value, UnacknowledgedEventTimeout, () => WsConfig.UnacknowledgedEventTimeout = value); }
        }

        public int AutomaticPrintingMonitoringProfile
        {
            get { return WsConfig.AutomaticPrintingMonitoringProfile; }
            set { SetWsConfigValue(value, AutomaticPrintingMonitoringProfile, () => WsConfig.AutomaticPrintingMonitoringProfile = value); }
        }

        public bool AutomaticPrintingPrintFloorplan
        {
            get { return WsConfig.AutomaticPrintingPrintFloorplan; }
            set { SetWsConfigValue(value, AutomaticPrintingPrintFloorplan, () => WsConfig.AutomaticPrintingPrintFloorplan = value); }
        }

        public bool AutomaticPrintingPrintLinkedImage
        {
            get { return WsConfig.AutomaticPrintingPrintLinkedImage; }
            set { SetWsConfigValue(value, AutomaticPrintingPrintLinkedImage, () => WsConfig.AutomaticPrintingPrintLinkedImage = value); }
        }

        public int ActiveMonitoringProfile
        {
            get { return WsConfig.ActiveMonitoringProfile; }
            // MonitoringProfileChanged is raised only when the profile really changes. It runs
            // before the file is rewritten, so handlers see the new value in memory while the file
            // still holds the old one.
            set { SetWsConfigValue(value, ActiveMonitoringProfile, () => WsConfig.ActiveMonitoringProfile = value, () => MonitoringProfileChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public int PageOrientation
        {
            get { return WsConfig.PageOrientation; }
            set { SetWsConfigValue(value, PageOrientation, () => WsConfig.PageOrientation = value); }
        }

        public int TestMonitoringProfileId
        {
            // The database parameter is parsed on every read. A missing parameter gives null
            // through the ?. operator, and int.Parse then throws ArgumentNullException;
            // non-numeric text throws FormatException.
            get { return int.Parse(WorkstationDb.GetParameter("TestMonitoringProfile")?.Value); }
        }

        public TestMonitoringContactDetails TestMonitoringConfigContactDetails
        {
            // Each access fetches a fresh object from the database; nothing is cached in this
            // class.
            get { return WorkstationDb.GetTestMonitoringContactDetails(); }
        }
        
        /// <summary>
        /// Persists contact details directly, with no comparison and no event.
        /// </summary>
        public void UpdateTestMonitoringContactDetails(TestMonitoringContactDetails contactDetails)
        {
            WorkstationDb.UpdateTestMonitoringContactDetails(contactDetails);
        }
        
        /// <summary>
        /// Read-only here; no setter writes the printer pitch back to the config.
        /// </summary>
        public int ReportPrinterPitch
        {
            get { return WsConfig.ReportPrinterPitch; }
        }

        public DateTime LastHistoryBackup
        {
            get { return WsConfig.LastHistoryBackup; }
            set { SetWsConfigValue(value, LastHistoryBackup, () => WsConfig.LastHistoryBackup = value); }
        }

        public bool CanSavePrinterToner
        {
            get { return WsConfig.CanSavePrinterToner; }
            set { SetWsConfigValue(value, CanSavePrinterToner, () => WsConfig.CanSavePrinterToner = value); }
        }

        public bool AutoActivateAfterAck
        {
            get { return WsConfig.AutoActivateAfterAck; }
            set { SetWsConfigValue(value, AutoActivateAfterAck, () => WsConfig.AutoActivateAfterAck = value); }
        }

        public bool AutoNavigate
        {
            get { return WsConfig.AutoNavigate; }
            set { SetWsConfigValue(value, AutoNavigate, () => WsConfig.AutoNavigate = value, () => AutoNavigationChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public bool EmailNormalEvents
        {
            get { return WsConfig.EmailNormalEvents; }
            set { SetWsConfigValue(value, EmailNormalEvents, () => WsConfig.EmailNormalEvents = value); }
        }

        public int InactiveTimeout
        {
            get { return WsConfig.InactiveTimeout; }
            set { SetWsConfigValue(value, InactiveTimeout, () => WsConfig.InactiveTimeout = value, () => InactivityTimeoutChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public DateTime TestMonitoringTimeout
        {
            // Both accessors go through TestMonitoringConfigContactDetails, so each use fetches a
            // new contact-details object from the database.
            get { return TestMonitoringConfigContactDetails.EndTime; }
            set
            {
                // The end time is set on the fetched object, and this setter does not call
                // UpdateTestMonitoringContactDetails. TestMonitoringTimeoutChanged fires on every
                // assignment, with no check against the current value.
                TestMonitoringConfigContactDetails.EndTime = value;
                TestMonitoringTimeoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public string MultiLayoutXml
        {
            // The layout XML lives as named database parameters, not in the config file. The
            // getter returns null when the parameter is absent, and the setter writes
            // unconditionally without raising an event.
            get { return WorkstationDb.GetParameter("Layout")?.Value; }
            set { WorkstationDb.Write(new WorkstationParameter("Layout", value)); }
        }

        public string SingleLayoutXml
        {
            get { return WorkstationDb.GetParameter("SingleLayout")?.Value; }
            set { WorkstationDb.Write(new WorkstationParameter("SingleLayout", value)); }
        }
        
        public bool EnableEmailsPagers
        {
            get { return WsConfig.EnableEmailsPagers; }
            // A real change raises two events, EmailServerChanged and then TapPagerChanged, before
            // the config file is rewritten.
            set { SetWsConfigValue(value, EnableEmailsPagers, () => WsConfig.EnableEmailsPagers = value, () => { EmailServerChanged?.Invoke(this, EventArgs.Empty); TapPagerChanged?.Invoke(this, EventArgs.Empty); }); }
        }

        public HistoryBackupUnit HistoryBackupUnit
        {
            get { return WsConfig.HistoryBackupUnit; }
            // The enum is cast to int on both sides, so the generic helper compares underlying
            // numeric values.
            set { SetWsConfigValue((int)value, (int)HistoryBackupUnit, () => WsConfig.HistoryBackupUnit = value); }
        }

        public int HistoryBackupInterval
        {
            get { return WsConfig.HistoryBackupInterval; }
            set { SetWsConfigValue(value, HistoryBackupInterval, () => WsConfig.HistoryBackupInterval = value); }
        }

        public DeviceLabelFormat DeviceLabelFormat
        {
            // The label format is built once from the three config labels and cached. After that
            // the cached instance is returned until the setter replaces it.
            get { return _deviceLabelFormat ?? (_deviceLabelFormat = new DeviceLabelFormat(WsConfig.NetLabel, WsConfig.NodeLabel, WsConfig.DeviceLabel)); }
            set
            {
                // The comparison uses the config fields, not the cache. A format equal in all
                // three labels returns with no write and no event, and a null value throws when
                // NetLabel is read.
                if (value.NetLabel == WsConfig.NetLabel &&
                    value.NodeLabel == WsConfig.NodeLabel &&
                    value.DeviceLabel == WsConfig.DeviceLabel)
                {
                    return;
                }

                _deviceLabelFormat = value;
                WsConfig.NetLabel = value.NetLabel;
                WsConfig.NodeLabel = value.NodeLabel;
                WsConfig.DeviceLabel = value.DeviceLabel;
                // Here the file is written before DeviceLabelFormatChanged is raised, the reverse
                // of the order inside SetWsConfigValue.
                WsConfigFile.Write(WsConfig);
                DeviceLabelFormatChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool HasNavigationIconLabels
        {
            get { return WsConfig.HasNavigationIconLabels; }
            set { SetWsConfigValue(value, HasNavigationIconLabels, () => WsConfig.HasNavigationIconLabels = value, () => NavigationIconLabelVisibilityChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool ShowBackgroundEventsOnNavigationIcon
        {
            get { return WsConfig.ShowBackgroundEventsOnNavigationIcon; }
            set { SetWsConfigValue(value, ShowBackgroundEventsOnNavigationIcon, () => WsConfig.ShowBackgroundEventsOnNavigationIcon = value, () => ShowBackgroundEventsOnNavigationIconValueChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public bool ShowToolbarOnSchematic
        {
            // The getter reports true only when the key permits smoke control and the stored flag
            // is set. The setter compares the permission-gated value but stores the raw value.
            // Without permission both sides are false, so nothing is stored, for example setting
            // true leaves the stored flag as it was. With permission, setting true over a stored
            // false assigns it, raises the event and writes the file.
            get { return KeyPermissions.CanSmokeControl && WsConfig.ShowToolbarOnSchematic; }
            set { SetWsConfigValue(KeyPermissions.CanSmokeControl && value, ShowToolbarOnSchematic, () => WsConfig.ShowToolbarOnSchematic = value, () => ShowToolbarOnSchematicValueChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool ShowSmokeControlDeviceCountOnSchemetic
        {
            get { return KeyPermissions.CanSmokeControl && WsConfig.ShowSmokeControlDeviceCountOnSchemetic; }
            // Gated exactly like ShowToolbarOnSchematic: the value is compared after ANDing with
            // CanSmokeControl, and the raw value is stored.
            set { SetWsConfigValue(KeyPermissions.CanSmokeControl && value, ShowSmokeControlDeviceCountOnSchemetic, () =>
                WsConfig.ShowSmokeControlDeviceCountOnSchemetic = value,
                () => ShowSmokeControlDeviceCountOnSchemeticValueChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool ShowSmokeControlDeviceModuleStatus
        {
            get { return KeyPermissions.CanSmokeControl && WsConfig.ShowSmokeControlDeviceModuleStatus; }
            // Same permission gating as the other smoke control display flags.
            set { SetWsConfigValue(KeyPermissions.CanSmokeControl && value, ShowSmokeControlDeviceModuleStatus, () =>
                WsConfig.ShowSmokeControlDeviceModuleStatus = value,
                () => ShowSmokeControlDeviceModuleStatusValueChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool CanEnableControlButtonOnFan
        {
            get { return KeyPermissions.CanSmokeControl && WsConfig.CanEnableControlButtonOnFan; }
            // Same permission gating; without CanSmokeControl the setter is a no-op and the getter
            // stays false.
            set { SetWsConfigValue(KeyPermissions.CanSmokeControl && value, CanEnableControlButtonOnFan, () =>
                WsConfig.CanEnableControlButtonOnFan = value,
                () => CanEnableControlButtonOnFanValueChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool CanEnableControlButtonOnDamper
        {
            get { return KeyPermissions.CanSmokeControl && WsConfig.CanEnableControlButtonOnDamper; }
            // Same permission gating as CanEnableControlButtonOnFan.
            set { SetWsConfigValue(KeyPermissions.CanSmokeControl && value, CanEnableControlButtonOnDamper, () =>
                WsConfig.CanEnableControlButtonOnDamper = value,
                () => CanEnableControlButtonOnDamperValueChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public bool ShowNormalIcons
        {
            get { return WsConfig.ShowNormalIcons; }
            set { SetWsConfigValue(value, ShowNormalIcons, () => WsConfig.ShowNormalIcons = value, () => IconVisibilityChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public bool SignOverride
        {
            get { return WsConfig.SignOverride; }
            set { SetWsConfigValue(value, SignOverride, () => WsConfig.SignOverride = value); }
        }

        public bool UnackSupervision
        {
            get { return WsConfig.UnackSupervision; }
            set { SetWsConfigValue(value, UnackSupervision, () => WsConfig.UnackSupervision = value); }
        }

        public string UnackMacro
        {
            get { return WsConfig.UnackMacro; }
            set { SetWsConfigValue(value, UnackMacro, () => WsConfig.UnackMacro = value); }
        }

        public bool HistoryNoBackgroundEvents
        {
            get { return WsConfig.HistoryNoBackgroundEvents; }
            set { SetWsConfigValue(value, HistoryNoBackgroundEvents, () => WsConfig.HistoryNoBackgroundEvents = value); }
        }

        public bool IsNetLogicEnabled
        {
            get { return WsConfig.IsNetLogicEnabled; }
            set { SetWsConfigValue(value, IsNetLogicEnabled, () => WsConfig.IsNetLogicEnabled = value, () => IsNetLogicEnabledChanged?.Invoke(this, EventArgs.Empty)); }
        }
        
        public bool IsBlockAcknowledgeEnabled
        {
            get { return WsConfig.BlockAcknowledge; }
            set { SetWsConfigValue(value, IsBlockAcknowledgeEnabled, () => WsConfig.BlockAcknowledge = value, () => CanBlockAcknowledgeChanged?.Invoke(this, EventArgs.Empty)); }
        }

        public bool UseNodeControl
        {
            get
            {
                // The first read caches the configured value in _useNodeControl for the life of
                // this instance. The setter compares against and updates the config, not this
                // cache. Example: the first read sees false, and setting true writes true to the
                // file. UseNodeControl still returns false, while UseNodeControlConfigured returns
                // true.
                if (_useNodeControl == null)
                    _useNodeControl = WsConfig.UseNodeControl;
                return _useNodeControl.Value;
            }
            set { SetWsConfigValue(value, WsConfig.UseNodeControl, () => WsConfig.UseNodeControl = value); }
        }

        public bool UseNodeControlConfigured
        {
            get { return WsConfig.UseNodeControl; }
        }

        public bool AllowSCSAutoCommandDuringFire
        {
            get { return WsConfig.AllowSCSAutoCommandDuringFire; }
            set { SetWsConfigValue(value, AllowSCSAutoCommandDuringFire, () => WsConfig.AllowSCSAutoCommandDuringFire = value); }
        }
        
        public EmailServerConfig EmailServer
        {
            get { return WorkstationDb.GetEmailServerConfig(); }
        }

        public IEnumerable<Matrix.Common.Db.Email> Emails
        {
            get { return WorkstationDb.GetEmails(); }
        }

        public IEnumerable<TapPager> TapPagers
        {
            get { return WorkstationDb.GetTapPagers(); }
        }

        public IEnumerable<SmokeControlLockOutDevice> SmokeControlLockOutDevices
        {
            get { return WorkstationDb.GetSmokeControlLockOutDevices(); }
        }

        public Printer EventPrinter
        {
            get { return WorkstationDb.GetPrinter(); }
        }

        public TapPagerModem TapPagerModem
        {
            get { return WorkstationDb.GetTapPagerModem(); }
        }

        public IEnumerable<IOutputFormat> OutputFormats
        {
            // Output formats are sorted by Name on every access; the database is queried each time
            // the property is read.
            get { return WorkstationDb.GetOutputFormats().OrderBy(of => of.Name); }
        }

        public IEnumerable<OutputFormatFieldName> OutputFormatFieldNames
        {
            get { return WorkstationDb.GetOutputFormatFieldNames(); }
        }

        public IEnumerable<SmokeControlKeyConfiguration> SmokeControlKeyConfigurations
        {
            get { return WorkstationDb.GetSmokeControlKeyConfiguration(); }
        }

        public void SaveTapModem(int dialingDelay, int timeOut, int retryCount, int retryDelay)
        {
            var current = WorkstationDb.GetTapPagerModem();
            // A missing modem record, where current is null, always leads to a write. Otherwise
            // the write and the event are skipped when all four timing values match.
            if (current != null && current.RetryCount == retryCount && current.DialingDelay == dialingDelay && current.TimeOut == timeOut && current.RetryDelay == retryDelay)
            {
                return;
            }

            // The constructor takes dialing delay, retry delay, retry count and timeout in that
            // order, which differs from this method's parameter order.
            WorkstationDb.Write(new TapPagerModem(dialingDelay, retryDelay, retryCount, timeOut));
            TapPagerChanged?.Invoke(this, EventArgs.Empty);
        }
        
        public void SavePagers(IEnumerable<TapPager> pagers)
        {
            // ToList takes a snapshot of the stored pagers before deleting, so the loop does not
            // enumerate the set it is removing from.
            foreach (var pager in WorkstationDb.GetTapPagers().ToList())
            {
                WorkstationDb.DeleteTapPager(pager);
            }

            // The stored pagers are replaced wholesale: every old one is deleted, then each given
            // one is written. An empty input leaves no pagers, and TapPagerChanged fires even when
            // the list is identical.
            foreach (var pager in pagers)
            {
                WorkstationDb.Write(pager);
            }

            TapPagerChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SaveSmokeControlLockOutDevices(IReadOnlyCollection<SmokeControlLockOutDevice> devices)
        {
            // Only stored devices whose Id is absent from the new collection are deleted; devices
            // kept by Id are then written again in the next loop.
            var ids = devices.Select(d => d.Id).ToHashSet();
            foreach (var device in SmokeControlLockOutDevices.Where(d => !ids.Contains(d.Id)))
            {
                WorkstationDb.DeleteSmokeControlLockOutDevice(device);
            }

            // Each given device is written, including duplicates by Id, which collapse to one
            // entry in the hash set above. The change event is raised unconditionally.
            foreach (var device in devices)
            {
                WorkstationDb.Write(device);
            }

            SmokeControlLockOutDevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SaveEmailServer(string ipAddress, string returnAddress, string subject, int port, string username, string password, bool isSsl)
        {
            var current = WorkstationDb.GetEmailServerConfig();
            // All seven server fields must match the stored config to skip the write. A null
            // current config always leads to a write and EmailServerChanged.
            if (current != null && current.SubjectLine == subject &&
                current.ReturnAddress == returnAddress &&
                current.SmtpServer == ipAddress &&
                current.Password == password &&
                current.Username == username &&
                current.IsSsl == isSsl &&
                current.Port == port)
            {
                return;
            }

            // The constructor takes server, subject and return address in that order, which
            // differs from this method's parameter order.
            WorkstationDb.Write(new EmailServerConfig(ipAddress, subject, returnAddress, port, username, password, isSsl));
            EmailServerChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SavePrinter(bool disabled, int? monitoringProfileId, string outputFormat)
        {
            var current = WorkstationDb.GetPrinter();
            if (current != null &&
                current.Disabled == disabled &&
               current.MonitoringProfileKey.Equals(monitoringProfileId) &&
                current.OutputFormatName == outputFormat)
            {
                return;
            }

            WorkstationDb.Write(new Printer(disabled, monitoringProfileId, outputFormat));
            PrinterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Populated on the first WsConfig access; every file-backed setter mutates this single
        /// instance and writes it back whole.
        /// </summary>
        private WsConfig _wsConfig;

        private DeviceLabelFormat _deviceLabelFormat;

        private bool? _useNodeControl;

        private WsConfigFile WsConfigFile { get; }

        private IWorkstationDB WorkstationDb { get; }

        /// <summary>
        /// The file is read once per instance. Later changes made to the file by anything else are
        /// not seen until a new WorkstationData is created.
        /// </summary>
        private WsConfig WsConfig => _wsConfig = _wsConfig ?? WsConfigFile.Read();

        private KeyPermissions KeyPermissions { get; }

        /// <summary>
        /// The static object.Equals copes with nulls and boxed values. Order of steps: compare,
        /// assign through setInternal, raise the change event, then write the file. If a handler
        /// throws, the file is not written even though the cached config already holds the new
        /// value.
        /// </summary>
        private void SetWsConfigValue<T>(T value, T currentValue, Action setInternal, Action change = null)
        {
            if (Equals(currentValue, value))
            {
                return;
            }

            setInternal();

            change?.Invoke();

            WsConfigFile.Write(WsConfig);
        }

        /// <summary>
        /// Same compare, assign and notify steps as SetWsConfigValue, but it never writes the
        /// config file.
        /// </summary>
        private void SetTestMonitoringTimeoutValue<T>(T value, T currentValue, Action setInternal, Action change = null)
        {
            if (Equals(currentValue, value))
            {
                return;
            }

            setInternal();

            change?.Invoke();
        }

        /// <summary>
        /// Unconditional overload: no comparison and no event, just assign and rewrite the whole
        /// file.
        /// </summary>
        private void SetWsConfigValue(Action setInternal)
        {
            setInternal();

            WsConfigFile.Write(WsConfig);
        }

        public IOutputFormat GetOutputFormat(string outputFormatName)
        {
            return WorkstationDb.GetOutputFormat(outputFormatName);
        }

        public Matrix.Common.Db.Email Write(Matrix.Common.Db.Email email)
        {
            return WorkstationDb.Write(email);
        }

        public void DeleteEmail(Matrix.Common.Db.Email email)
        {
            WorkstationDb.DeleteEmail(email);
        }

        public OutputFormatFieldName GetOutputFormatFieldName(int fieldType)
        {
            return WorkstationDb.GetOutputFormatFieldName(fieldType);
        }

        public void DeleteOutputFormat(IOutputFormat outputFormat)
        {
            WorkstationDb.DeleteOutputFormat(outputFormat);
        }

        /// <summary>
        /// An existing format is deleted before the write, so saving replaces it. The result is the
        /// object returned by the database write.
        /// </summary>
        public OutputFormat Write(OutputFormat outputFormat)
        {
            WorkstationDb.DeleteOutputFormat(outputFormat);
            return WorkstationDb.Write(outputFormat);
        }

        public void SaveSmokeControlKeyConfiguration(SmokeControlKeyConfiguration module)
        {
            // Every stored key configuration with a different Id is deleted, leaving at most the
            // one matching module.Id.
            foreach (var device in SmokeControlKeyConfigurations.Where(d => d.Id != module.Id))
            {
                WorkstationDb.DeleteSmokeControlKeyConfiguration(device);
            }

            // The module is written only when Network is positive. With Network 0, the other
            // configurations are still deleted and the module is not written.
            // SmokeControlKeyConfigurationChanged is raised in both cases.
            if (module.Network > 0)
            {
                WorkstationDb.WriteKeyConfiguration(module);
            }

            SmokeControlKeyConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
