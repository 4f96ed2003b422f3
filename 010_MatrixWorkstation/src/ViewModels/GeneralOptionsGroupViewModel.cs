/*
 * Edits the workstation's general settings. LoadData copies values from WorkstationData, PCHealth
 * and the client controller into bindable properties, and derives the Can… flags from
 * KeyPermissions and SystemConfiguration. SaveData writes the edited values back to those same
 * three places. Every editable setter goes through the base Change helper, so any real change
 * marks the group as having unsaved changes. The history backup properties are coupled: the unit
 * rebuilds the list of allowed frequencies and bounds the current frequency into it, and the
 * frequency and the schedule flag keep each other in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class GeneralOptionsGroupViewModel: OptionsGroupViewModel
    {
        /// <summary>
        /// Upper bound of the frequency choices when the unit is days; the options then run from 1
        /// through this value.
        /// </summary>
        private const int MaximumHistoryBackupDayFrequency = 62;
        /// <summary>
        /// Upper bound for any unit other than days, so switching units gives 1..12 choices instead
        /// of 1..62.
        /// </summary>
        private const int MaximumHistoryBackupMonthFrequency = 12;
        /// <summary>
        /// Choices for the backup frequency selector. Only the HistoryBackupUnit setter fills it,
        /// and it is empty until the first unit assignment.
        /// </summary>
        public ObservableCollection<int> HistoryBackupFrequencyOptions { get; } = new ObservableCollection<int>();
        private bool _excludeHistoryBackgroundEvents;
        private bool _enableOutputs;
        private bool _hasNavigationIconLabels;
        private bool _showBackgroundEventsOnNavigationIcon;
        private bool _autoNavigate;
        private bool _scheduleBackupHistory;
        private bool _autoActivateOnAcknowledge;
        private bool _hideNormalEventIcons;

        private NetworkDisplay _networkLabel;
        private NodeDisplay _nodeLabel;
        private DeviceDisplay _deviceLabel;
        private NetworkDisplay _iconNetworkLabel;
        private NodeDisplay _iconNodeLabel;
        private DeviceDisplay _iconDeviceLabel;
        private int _historyBackupFrequency;
        private HistoryBackupUnit _historyBackupUnit;
        private TroubleReminderFrequency _troubleReminderFrequency;
        private SupervisoryReminderFrequency _supervisoryReminderFrequency;
        private FireReminderFrequency _fireReminderFrequency;
        private CoAlarmReminderFrequency _coAlarmReminderFrequency;
         
        private bool _isNetLogicEnabled;
        private bool _isBlockAcknowledgeEnabled;
        private bool _useNodeControl;
        private bool _canSavePrinterToner; 
        private bool _monitorFan; 
        /// <summary>
        /// Source and destination of the four reminder frequencies, which it holds as plain
        /// integers.
        /// </summary>
        private IClientController Client { get;  }

        /// <summary>
        /// Only stores its dependencies; nothing is read until the base Load calls LoadData.
        /// </summary>
        public GeneralOptionsGroupViewModel(IDialogService dialogService, 
            SystemConfiguration systemConfiguration, 
            IClientController client, 
            WorkstationData workstationData,
            KeyPermissions keyPermissions,
            PCHealth pcHealth): 
            base(dialogService)
        {
            SystemConfiguration = systemConfiguration;
            Client = client;
            KeyPermissions = keyPermissions;
            PCHealth = pcHealth;
            WorkstationData = workstationData;
        }

        private WorkstationData WorkstationData { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private KeyPermissions KeyPermissions { get; }

        private PCHealth PCHealth { get; }

        public NetworkDisplay NetworkLabel
        {
            get => _networkLabel;
            set => Change(ref _networkLabel, value);
        }

        public NodeDisplay NodeLabel
        {
            get => _nodeLabel;
            set => Change(ref _nodeLabel, value);
        }

        public DeviceDisplay DeviceLabel
        {
            get => _deviceLabel;
            set => Change(ref _deviceLabel, value);
        }

        public NetworkDisplay IconNetworkLabel
        {
            get => _iconNetworkLabel;
            set => Change(ref _iconNetworkLabel, value);
        }

        public NodeDisplay IconNodeLabel
        {
            get => _iconNodeLabel;
            set => Change(ref _iconNodeLabel, value);
        }

        public DeviceDisplay IconDeviceLabel
        {
            get => _iconDeviceLabel;
            set => Change(ref _iconDeviceLabel, value);
        }

        /// <summary>
        /// Turning scheduling on with a zero frequency promotes the frequency to 1. That assignment
        /// sets this property back to true, which it already is, so the mutual updates stop there.
        /// Turning it off leaves the frequency as it was, which is why SaveData writes 0 itself
        /// when scheduling is off.
        /// </summary>
        public bool ScheduleBackupHistory
        {
            get => _scheduleBackupHistory;
            set
            {
                Change(ref _scheduleBackupHistory, value);
                if (value && HistoryBackupFrequency == 0)
                {
                    HistoryBackupFrequency = 1;
                }
            }
        }
         /// <summary>
         /// Any nonzero frequency switches scheduling on and 0 switches it off. For example,
         /// assigning 0 makes ScheduleBackupHistory false, and that setter leaves the 0 in place.
         /// </summary>
         public int HistoryBackupFrequency
        {
            get => _historyBackupFrequency;
            set
            {
                Change(ref _historyBackupFrequency, value);
                ScheduleBackupHistory = value != 0;
            }
        }

        /// <summary>
        /// Rebuilds the options when the unit really changes or when the list is still empty. The
        /// empty check matters on first load: the stored unit can equal the field's default, so
        /// Change reports no change, yet the list still has to be filled.
        /// </summary>
        public HistoryBackupUnit HistoryBackupUnit
        {
            get => _historyBackupUnit;
            set
            {
                if (Change(ref _historyBackupUnit, value) || HistoryBackupFrequencyOptions.Count == 0)
                {
                    // Captured before the list is cleared and refilled, then passed to BoundRange
                    // with the new first and last option. For example, 40 days switched to months
                    // is bounded with 1 and 12.
                    int current = HistoryBackupFrequency;
                    int max = value == HistoryBackupUnit.Days ? MaximumHistoryBackupDayFrequency : MaximumHistoryBackupMonthFrequency;
                    HistoryBackupFrequencyOptions.Clear();
                    HistoryBackupFrequencyOptions.AddRange(Enumerable.Range(1, max));
                    HistoryBackupFrequency = current.BoundRange(HistoryBackupFrequencyOptions.First(), HistoryBackupFrequencyOptions.Last());
                    
                    // Raised unconditionally because Change stays silent when the bounded value
                    // equals the old one, while the options list behind it has just been replaced.
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(HistoryBackupFrequency)));
                }
            }
        }

        public bool HideNormalEventIcons
        {
            get => _hideNormalEventIcons;
            set => Change(ref _hideNormalEventIcons, value);
        }

        public bool AutoActivateOnAcknowledge
        {
            get => _autoActivateOnAcknowledge;
            set => Change(ref _autoActivateOnAcknowledge, value);
        }

        public bool AutoNavigate
        {
            get => _autoNavigate;
            set => Change(ref _autoNavigate, value);
        }
        
        public bool CanSavePrinterToner
        {
            get => _canSavePrinterToner;
            set => Change(ref _canSavePrinterToner, value);
        }

        public bool HasNavigationIconLabels
        {
            get => _hasNavigationIconLabels;
            set
            {
                Change(ref _hasNavigationIconLabels, value);
            }
        }
        
        public bool ShowBackgroundEventsOnNavigationIcon
        {
            get => _showBackgroundEventsOnNavigationIcon;
            set => Change(ref _showBackgroundEventsOnNavigationIcon, value);
        }

        public bool EnableOutputs
        {
            get => _enableOutputs;
            set => Change(ref _enableOutputs, value);
        }

        public bool IsNetLogicEnabled
        {
            get => _isNetLogicEnabled;
            set => Change(ref _isNetLogicEnabled, value);
        }

        public bool IsBlockAcknowledgeEnabled
        {
            get => _isBlockAcknowledgeEnabled;
            set => Change(ref _isBlockAcknowledgeEnabled, value);
        }

        /// <summary>
        /// This and the other Can… flags are plain properties without change notification; LoadData
        /// assigns them.
        /// </summary>
        public bool CanEnableBlockAcknowledge { get; private set; }

        public bool UseNodeControl
        {
            get => _useNodeControl;
            set => Change(ref _useNodeControl, value);
        }

        public bool CanEnableUseNodeControl { get; private set; }

        public bool CanEnableNetLogic { get; private set; }
        public bool CanEnableEmailOrPage { get; private set; }
        public bool CanPage { get; private set; }
        /// <summary>
        /// Read from KeyPermissions on every access rather than captured in LoadData.
        /// </summary>
        public bool CanSmokeControl => KeyPermissions.CanSmokeControl;
        public bool CanMonitorFan => KeyPermissions.CanMonitorFan;
        public bool MonitorFan
        {
            get => _monitorFan;
            set => Change(ref _monitorFan, value);
        }

        public bool ExcludeHistoryBackgroundEvents
        {
            get => _excludeHistoryBackgroundEvents;
            set => Change(ref _excludeHistoryBackgroundEvents, value);
        }

        public bool CanExcludeHistoryBackgroundEvents { get; private set; }

        /// <summary>
        /// False for the UK brand; LoadData also uses it to force CanEnableNetLogic off.
        /// </summary>
        public bool EnableCOandSupervisoryReminder { get; private set; }
        public TroubleReminderFrequency TroubleReminderFrequency
        {
            get => _troubleReminderFrequency;
            set => Change(ref _troubleReminderFrequency, value);
        }

        public SupervisoryReminderFrequency SupervisoryReminderFrequency
        {
            get => _supervisoryReminderFrequency;
            set => Change(ref _supervisoryReminderFrequency, value);
        }

        public FireReminderFrequency FireReminderFrequency
        {
            get => _fireReminderFrequency;
            set => Change(ref _fireReminderFrequency, value);
        }

        public CoAlarmReminderFrequency CoAlarmReminderFrequency
        {
            get => _coAlarmReminderFrequency;
            set => Change(ref _coAlarmReminderFrequency, value);
        }

        public override string Header => "General".Translate();

        protected override string SaveMessage => "Save changes to General Setup?".Translate();

        /// <summary>
        /// Always returns true, so the base Save clears HasChanges after it runs.
        /// </summary>
        protected override bool SaveData()
        {
            // Compares against the value configured at load time. A difference only shows a
            // restart notice, and saving continues regardless.
            if (WorkstationData.UseNodeControlConfigured != UseNodeControl)
            {
                DialogService.OpenMessage("The application must be restarted to apply these settings.".Translate(), "Use Node Control".Translate());
            }

            WorkstationData.DeviceLabelFormat = new DeviceLabelFormat(NetworkLabel, NodeLabel, DeviceLabel);
            // An unscheduled backup is stored as interval 0, whatever frequency the selector still
            // holds.
            WorkstationData.HistoryBackupInterval = ScheduleBackupHistory ? HistoryBackupFrequency : 0;
            WorkstationData.HistoryBackupUnit = HistoryBackupUnit;
            // Stored inverted: the view edits "hide", while the data keeps "show".
            WorkstationData.ShowNormalIcons = !HideNormalEventIcons;
            WorkstationData.AutoActivateAfterAck = AutoActivateOnAcknowledge;
            WorkstationData.AutoNavigate = AutoNavigate;
            WorkstationData.CanSavePrinterToner = CanSavePrinterToner;
            WorkstationData.HasNavigationIconLabels = HasNavigationIconLabels;
            WorkstationData.ShowBackgroundEventsOnNavigationIcon = ShowBackgroundEventsOnNavigationIcon;
            WorkstationData.EnableEmailsPagers = EnableOutputs;
            WorkstationData.HistoryNoBackgroundEvents = ExcludeHistoryBackgroundEvents;
            WorkstationData.IsNetLogicEnabled = IsNetLogicEnabled;
            // Monitoring is enabled only when the key permits it, even if MonitorFan was left
            // true.
            PCHealth.IsMonitoringEnabled = MonitorFan && CanMonitorFan;
            WorkstationData.IsBlockAcknowledgeEnabled = IsBlockAcknowledgeEnabled;
            WorkstationData.UseNodeControl = UseNodeControl;
            // Enum values are written as their integer codes; LoadData validates them on the way
            // back in.
            Client.TroubleReminderFrequency = (int)TroubleReminderFrequency;
            Client.SupervisoryReminderFrequency = (int)SupervisoryReminderFrequency;
            Client.FireReminderFrequency = (int)FireReminderFrequency;
            Client.CoAlarmReminderFrequency = (int)CoAlarmReminderFrequency;
            return true;
        }

        /// <summary>
        /// Assignments here go through Change and set HasChanges, which the base Load clears right
        /// after this method returns.
        /// </summary>
        protected override void LoadData()
        {
            var data = WorkstationData;
            NetworkLabel = data.DeviceLabelFormat.NetLabel;
            NodeLabel = data.DeviceLabelFormat.NodeLabel;
            DeviceLabel = data.DeviceLabelFormat.DeviceLabel;
            
            // Must come before the next line. Assigning the unit fills
            // HistoryBackupFrequencyOptions, and Last() on the next line would throw on an empty
            // list.
            HistoryBackupUnit = data.HistoryBackupUnit;
            // A stored interval that InRange rejects for 1 through the last option becomes 0,
            // which disables scheduling through the frequency setter.
            HistoryBackupFrequency = data.HistoryBackupInterval.InRange(1, HistoryBackupFrequencyOptions.Last()) ? data.HistoryBackupInterval : 0;
            ScheduleBackupHistory = HistoryBackupFrequency > 0;
            HideNormalEventIcons = !data.ShowNormalIcons;
            AutoActivateOnAcknowledge = data.AutoActivateAfterAck;
            HasNavigationIconLabels = data.HasNavigationIconLabels;
            ShowBackgroundEventsOnNavigationIcon = data.ShowBackgroundEventsOnNavigationIcon;
            
            // Paging needs both the send-pages key and the text-page key, whereas enabling outputs
            // needs only text paging or email.
            CanPage = KeyPermissions.CanSendTextPages && KeyPermissions.CanTextPage;
            CanEnableEmailOrPage = KeyPermissions.CanTextPage || KeyPermissions.CanEmail;
            CanEnableNetLogic = SystemConfiguration.AllowNetLogic;

            // A stored enable flag is dropped when the key allows neither text paging nor email.
            EnableOutputs = data.EnableEmailsPagers && CanEnableEmailOrPage;
            AutoNavigate = data.AutoNavigate;
            CanSavePrinterToner = data.CanSavePrinterToner;
            IsNetLogicEnabled = data.IsNetLogicEnabled;
            MonitorFan = PCHealth.IsMonitoringEnabled && CanMonitorFan;
            IsBlockAcknowledgeEnabled = data.IsBlockAcknowledgeEnabled;
            // Block acknowledge is offered only when acknowledgement does not follow the panel and
            // the key permits it.
            CanEnableBlockAcknowledge = !SystemConfiguration.AckFollowsPanel &&
                                        KeyPermissions.CanBlockAcknowledge;
            // Loaded from the configured value, which SaveData later compares against to decide on
            // the restart notice.
            UseNodeControl = data.UseNodeControlConfigured;
            // Requires the key permission, acknowledgement that does not follow the panel, and a
            // system configured for more than one workstation.
            CanEnableUseNodeControl = KeyPermissions.CanUlControl &&
                                      !SystemConfiguration.AckFollowsPanel &&
                                      SystemConfiguration.MaximumWorkstations > 1;
            ExcludeHistoryBackgroundEvents = data.HistoryNoBackgroundEvents;
            CanExcludeHistoryBackgroundEvents = KeyPermissions.CanReceiveBackgroundEvents;
            // Any integer the client holds that is not a defined member falls back to Disabled, so
            // the selector never receives an unknown value. The next three lines do the same for
            // their reminders.
            TroubleReminderFrequency = Enum.IsDefined(typeof(TroubleReminderFrequency), Client.TroubleReminderFrequency) ? (TroubleReminderFrequency)Client.TroubleReminderFrequency : TroubleReminderFrequency.Disabled;
            SupervisoryReminderFrequency = Enum.IsDefined(typeof(SupervisoryReminderFrequency), Client.SupervisoryReminderFrequency) ? (SupervisoryReminderFrequency)Client.SupervisoryReminderFrequency : SupervisoryReminderFrequency.Disabled;
            FireReminderFrequency = Enum.IsDefined(typeof(FireReminderFrequency), Client.FireReminderFrequency) ? (FireReminderFrequency)Client.FireReminderFrequency : FireReminderFrequency.Disabled;
            CoAlarmReminderFrequency = Enum.IsDefined(typeof(CoAlarmReminderFrequency), Client.CoAlarmReminderFrequency) ? (CoAlarmReminderFrequency)Client.CoAlarmReminderFrequency : CoAlarmReminderFrequency.Disabled;
            EnableCOandSupervisoryReminder = !KeyPermissions.IsUKBrand;
            // Runs after CanEnableNetLogic was taken from SystemConfiguration.AllowNetLogic, so
            // for the UK brand it overrides that setting.
            if(!EnableCOandSupervisoryReminder)
            {
                CanEnableNetLogic = false;
            }

        }
    }
}
