/*
 * Builds and holds the workstation's audio paging model. On construction it reads the data cache,
 * creates one NfnAudioNetwork per cached network of type id 17, and creates one audio group object
 * per cached audio group, with the class chosen by group type. Event updates from the event
 * aggregator go to every group's ProcessEvent, and a user change to someone without audio paging
 * permission raises Unloaded. The settable ActiveAudioGroup, CurrentAudioGroup, IsAttemptingPage
 * and IsFireProtectionSuppressed properties are how callers such as the paging service and the
 * mass notification module publish state, and each setter can raise its own event. Nothing is
 * loaded or subscribed when the key permissions lack audio paging or the system runs in Lab mode.
 */
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Matrix.Workstation
{
    /// <summary>
    /// Disposing it disposes the activation monitor, then every loaded audio group, raises
    /// Unloaded, and finally releases the event subscriptions.
    /// </summary>
    internal sealed class NfnAudioSystem : IDisposable
    {
        private NfnAudioGroup _activeAudioGroup;
        /// <summary>
        /// Load writes this field directly, which raises no CurrentAudioGroupChange.
        /// </summary>
        private NfnAudioGroup _currentAudioGroup;
        private bool _isAttemptingPage;
        private bool _isFireProtectionSuppressed;

        /// <summary>
        /// Filled once by Load in cached order; a group whose type matches no case gets no entry,
        /// so this can hold fewer groups than the cache.
        /// </summary>
        private readonly ICollection<NfnAudioGroup> _audioGroups = new List<NfnAudioGroup>();
        /// <summary>
        /// Keyed by network address; Dictionary.Add throws if two qualifying cached networks share
        /// an address.
        /// </summary>
        private Dictionary<int, NfnAudioNetwork> Networks { get; } = new Dictionary<int, NfnAudioNetwork>();

        public NfnAudioSystem(IMatrixDataCache matrixDataCache, SystemConfiguration configuration, IEventAggregator eventAggregator, KeyPermissions keyPermissions)
        {
            MatrixDataCache = matrixDataCache;
            Configuration = configuration;
            EventAggregator = eventAggregator;

            // Created before the factory because the factory hands this monitor to every network
            // it creates; the monitor receives this instance while the groups are still unloaded.
            NfnAudioInputActivationMonitor = new NfnAudioInputActivationMonitor(eventAggregator, this);
            NetworkFactory = new NfnAudioNetworkFactory(NfnAudioInputActivationMonitor);
            // Must be assigned before Load, which reads KeyPermissions.CanAudioPage.
            KeyPermissions = keyPermissions;

            Load();
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private SystemConfiguration Configuration { get; }

        private IEventAggregator EventAggregator { get; }

        private NfnAudioNetworkFactory NetworkFactory { get; }

        private NfnAudioInputActivationMonitor NfnAudioInputActivationMonitor { get; }

        private KeyPermissions KeyPermissions { get; }

        public event EventHandler Unloaded;

        public event EventHandler ActiveAudioGroupChange;

        public event EventHandler CurrentAudioGroupChange;

        public event EventHandler IsFireProtectionSuppressedChange;

        public event EventHandler PageStarting;

        private IEnumerable<IDisposable> Subscriptions { get; set; }

        /// <summary>
        /// Snapshot taken in Load; later changes to the cache's mode are not picked up here.
        /// </summary>
        public MassNotificationMode MassNotificationState { get; private set; }

        public bool IsUlAudio => KeyPermissions.CanUlAudioPage;

        public bool IsAudioAllowed => KeyPermissions.CanAudioPage;

        public bool IsFireProtectionSuppressed
        {
            get => _isFireProtectionSuppressed;
            // Routes through ObjectExtensions.SetField with a callback that raises
            // IsFireProtectionSuppressedChange.
            internal set => ObjectExtensions.SetField(ref _isFireProtectionSuppressed, value, () => { IsFireProtectionSuppressedChange?.Invoke(this, EventArgs.Empty); });
        }

        public NfnAudioGroup CurrentAudioGroup
        {
            get => _currentAudioGroup;
            set
            {
                // Assigning the group already held raises nothing.
                if (_currentAudioGroup != value)
                {
                    _currentAudioGroup = value;

                    CurrentAudioGroupChange?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public NfnAudioGroup ActiveAudioGroup
        {
            get => _activeAudioGroup;
            set
            {
                // Assigning the group already held raises nothing.
                if (_activeAudioGroup != value)
                {
                    _activeAudioGroup = value;

                    ActiveAudioGroupChange?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IEnumerable<NfnAudioGroup> AudioGroups => _audioGroups;

        /// <summary>
        /// Unlike the other state properties this setter has no equality check: every assignment of
        /// true raises PageStarting, even when it is already true, and false is stored silently.
        /// </summary>
        public bool IsAttemptingPage
        {
            get => _isAttemptingPage;

            set
            {
                _isAttemptingPage = value;

                if (value == true)
                {
                    PageStarting?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void Load()
        {
            _currentAudioGroup = null;
            // Read before the permission check, so it is set even when nothing else loads.
            MassNotificationState = MatrixDataCache.MassNotificationMode;

            // On this path Subscriptions stays null and AudioGroups stays empty; Suspend's
            // null-conditional call copes with the null.
            if (KeyPermissions.CanAudioPage == false || Configuration.SystemMode == SystemModeEnum.Lab)
            {
                return;
            }

            Subscriptions = new List<IDisposable>()
            {
                EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
                EventAggregator.GetEvent<UserChangedEvent>().Select(e => e.User).SubscribeUi(OnUserChanged)
            };

            // Disposes and clears anything from an earlier load; at construction both collections
            // are still empty.
            _audioGroups.ForEach(audioGroup => audioGroup.Dispose());
            _audioGroups.Clear();

            Networks.ForEach(n => n.Value.Dispose());
            Networks.Clear();

            //---------------------------------------------------//
            // Initialize Audio Group Data
            //---------------------------------------------------//
            var audioGroups = MatrixDataCache.AudioGroups.ToList();

            // Networks are created only when at least one audio group exists, so otherwise
            // GetNetwork finds nothing.
            if (audioGroups.Count > 0)
            {
                foreach (var n in MatrixDataCache.Networks)
                {
                    if (n.NetworkType.Id == 17)
                    {
                        NfnAudioNetwork nc = NetworkFactory.Create(n.Address);

                        Networks.Add(n.Address, nc);
                    }
                }

                foreach (var a in audioGroups)
                {
                    // Each group is given the cache, its own database row and this system; a type
                    // that matches no case falls to default and is skipped.
                    switch (a.GroupType)
                    {
                        case DbAudioGroupTypeEnum.Sequence:
                            _audioGroups.Add(new NfnSequenceAudioGroup(MatrixDataCache, a, this));
                            break;

                        case DbAudioGroupTypeEnum.Direct:
                            _audioGroups.Add(new NfnDirectAudioGroup(MatrixDataCache, a, this));
                            break;

                        case DbAudioGroupTypeEnum.Alert:
                            _audioGroups.Add(new NfnAlertAudioGroup(MatrixDataCache, a, this));
                            break;

                        case DbAudioGroupTypeEnum.AllCall:
                            _audioGroups.Add(new NfnAllCallAudioGroup(MatrixDataCache, a, this));
                            break;

                        case DbAudioGroupTypeEnum.Evacuate:
                            _audioGroups.Add(new NfnEvacuateAudioGroup(MatrixDataCache, a, this));
                            break;

                        case DbAudioGroupTypeEnum.Inactive:
                            _audioGroups.Add(new NfnInactiveAudioGroup(MatrixDataCache, a, this));
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        private void Suspend()
        {
            _audioGroups.ForEach(audioGroup => audioGroup.Dispose());

            // Unloaded is raised after the groups are disposed and before the subscriptions are
            // released.
            Unloaded?.Invoke(this, EventArgs.Empty);

            Subscriptions?.ForEach(s => s.Dispose());
        }

        public void Dispose()
        {
            NfnAudioInputActivationMonitor.Dispose();
            Suspend();
        }

        private void OnEventUpdate(IEvent e)
        {
            // Groups process the event one after another, in load order.
            AudioGroups.ForEach(audioGroup => audioGroup.ProcessEvent(e));
        }

        private void OnUserChanged(User user)
        {
            // A null user counts as lacking permission; only Unloaded is raised, and the groups
            // and subscriptions stay in place.
            if (user == null || user.Permissions.CanAudioPage == false)
            {
                Unloaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public NfnAudioNetwork GetNetwork(int networkNum)
        {
            // Throws KeyNotFoundException for an address that Load did not add.
            return Networks[networkNum];
        }

        public int GetInputPriority(int input)
        {
            // For the listed inputs the number is moved down by one before the lookup, so input 4
            // reads input 3's priority and 1044 reads 1043; every other input is looked up as
            // given.
            if (input.In(2, 4, 6, 8, 10, 12, 14, 17, 1039, 1041, 1044)) input--;

            var dbInput = MatrixDataCache.GetDvcInput(input);
            // An input missing from the cache yields 1044.
            return dbInput?.Priority ?? 1044;
        }

        public DbDvcInputInputTypeEnum? GetInputType(int input)
        {
            var dbInput = MatrixDataCache.GetDvcInput(input);
            // Null when the cache has no such input; unlike GetInputPriority, no number adjustment
            // is applied.
            return dbInput?.InputType;
        }
    }
}
