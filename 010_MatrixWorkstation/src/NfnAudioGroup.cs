using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// Base for an audio group: tracks activations and troubles by device key, and decides channel
    /// availability against each network's channel holder. Dispose detaches from the audio system
    /// and every network it subscribed to.
    /// </summary>
    internal abstract class NfnAudioGroup : IDisposable
    {
        /// <summary>
        /// Workstation Emergency Inputs
        /// </summary>
        private const int WorkstationEmergencyInput = 1035;

        /// <summary>
        /// Minimum audio group priority when not specified in a cluster table
        /// </summary>
        private const int MinimumPriority = 1044;

        private readonly AudioGroup _audioGroup;

        /// <summary>
        /// Subscribes to the shared audio system, so Dispose must run or the system keeps this
        /// group alive.
        /// </summary>
        protected NfnAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem)
        {
            _audioGroup = audioGroup;

            AudioSystem = audioSystem;
            PageTargets = new NfnAudioGroupPageTargetCollection(audioGroup.Id, db);
            AudioSystem.IsFireProtectionSuppressedChange += OnIsAvailableChange;
        }

        public event EventHandler IsActiveChange;
        public event EventHandler IsAvailableChange;
        public event EventHandler IsFullyFunctionalChange;

        public void Dispose()
        {
            AudioSystem.IsFireProtectionSuppressedChange -= OnIsAvailableChange;
            foreach (NfnAudioNetwork network in Networks.Values)
            {
                network.ChannelHolderChanged -= OnIsAvailableChange;
            }
        }

        /// <summary>
        /// The NFN audio system
        /// </summary>
        protected NfnAudioSystem AudioSystem { get; }

        /// <summary>
        /// Gets or sets group number
        /// </summary>
        public int Id => _audioGroup.Id;

        /// <summary>
        /// Gets the friendly name of the audio group
        /// </summary>
        public string Name => _audioGroup.Name;

        /// <summary>
        /// Gets the Audio Group Type
        /// </summary>
        public DbAudioGroupTypeEnum GroupType => _audioGroup.GroupType;

        /// <summary>
        /// Gets or sets optional number for the output, PAM Point or sequence
        /// </summary>
        public virtual int? InputNumber => _audioGroup.InputNumber;

        /// <summary>
        /// Gets a value indicating whether this audio group is designated as the emergency input
        /// </summary>
        public virtual bool IsEmergency
        {
            get
            {
                // With mass notification disabled, only the workstation emergency input counts;
                // otherwise any input type other than None does, and a null InputType also counts.
                if (AudioSystem.MassNotificationState == MassNotificationMode.Disabled)
                {
                    return InputNumber == WorkstationEmergencyInput;
                }

                return InputType != DbDvcInputInputTypeEnum.None;
            }
        }

        /// <summary>
        /// Gets the priority which is used when determining which audio group to allocate a channel to
        /// </summary>
        public virtual int Priority => MinimumPriority;

        /// <summary>
        /// Gets the maximum priority that this input has causing it to share the same priority will all other inputs in the group
        ///
        /// Only used to manage the NFN channel holder
        /// </summary>
        public virtual int MaxPriority => Priority;

        /// <summary>
        /// Gets input type restrictions
        /// </summary>
        public abstract DbDvcInputInputTypeEnum? InputType { get; }

        /// <summary>
        /// Gets or sets network reference to be used when allocating output channels
        /// </summary>
        public NfnAudioGroupPageTargetCollection PageTargets { get; }

        /// <summary>
        /// Gets a value indicating whether the audio output is active
        /// </summary>
        public bool IsActive => Activations.Count > 0;

        /// <summary>
        /// Gets a value indicating whether the output is fully functional
        /// </summary>
        public bool IsFullyFunctional => Troubles.Count == 0;

        /// <summary>
        /// Gets a value indicating whether a channel can be allocated to the audio group
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                // A null InputType is treated as None, so it is never an emergency type.
                bool isEmergencyType = (InputType ?? DbDvcInputInputTypeEnum.None).In(
                    DbDvcInputInputTypeEnum.Cmd20LiveBell,
                    DbDvcInputInputTypeEnum.Cmd20LiveNonBell);

                // Fire-protection suppression blocks every group except live bell and live
                // non-bell inputs.
                if (AudioSystem.IsFireProtectionSuppressed && !isEmergencyType)
                {
                    return false;
                }

                // One network held by another group at equal or lower priority value is enough to
                // make the group unavailable. Lower values win, so a tie also blocks.
                foreach (NfnAudioNetwork network in Networks.Values)
                {
                    if (network.ChannelHolder != null &&
                        !ReferenceEquals(network.ChannelHolder.AudioGroup, this) &&
                        network.ChannelHolder.Priority <= Priority)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Shared handler for suppression and channel holder changes, so one relay covers both
        /// sources.
        /// </summary>
        private void OnIsAvailableChange(object sender, EventArgs e)
        {
            IsAvailableChange?.Invoke(this, EventArgs.Empty);
        }

        private Dictionary<int, NfnAudioNetwork> Networks { get; } = new Dictionary<int, NfnAudioNetwork>();

        private HashSet<string> Activations { get; } = new HashSet<string>(StringComparer.Ordinal);

        private HashSet<string> Troubles { get; } = new HashSet<string>(StringComparer.Ordinal);

        protected HashSet<string> AudioNodes { get; } = new HashSet<string>(StringComparer.Ordinal);

        protected HashSet<string> GatewayList { get; } = new HashSet<string>(StringComparer.Ordinal);

        protected void MonitorAudioNode(IMatrixDataCache db, INode node)
        {
            // Nodes are added before their network, so every monitored node's network ends up in
            // Networks exactly once.
            AudioNodes.Add(node.Key);

            if (!Networks.ContainsKey(node.Network.Address))
            {
                NfnAudioNetwork network = AudioSystem.GetNetwork(node.Network.Address);
                Networks.Add(node.Network.Address, network);
                // The subscription is released in Dispose by walking Networks, so only networks
                // held there may be subscribed.
                network.ChannelHolderChanged += OnIsAvailableChange;
            }

            foreach (IGateway gateway in node.Network.Gateways)
            {
                // Gateways are keyed as "IP NFN", the same form used to match gateway node
                // addresses in trouble checks.
                GatewayList.Add(gateway.IpAddress + " NFN");
                AudioNodes.Add(Node.GetKey(node.Network.Address, gateway.IpAddress + " NFN"));
            }
        }

        protected abstract bool IsEventTroubleMonitored(IEvent e);

        protected abstract bool IsEventActivationMonitored(IEvent e);

        public void ProcessEvent(IEvent e)
        {
            // Snapshots are taken before the sets change, so each change event fires only on a
            // real transition.
            bool isActive = IsActive;
            bool isOptimal = IsFullyFunctional;

            if (e.StatusId.In(Db.Status.ControlPointOn, Db.Status.PointActive))
            {
                // A cleared or deleted event removes the key even when the group would not monitor
                // it now; removing an absent key does nothing.
                if (e.IsDeleted || !e.IsOffnormal)
                {
                    Activations.Remove(e.Device.Key);
                }
                else if (IsEventActivationMonitored(e))
                {
                    // HashSet ignores duplicates, so repeated active events for one device keep
                    // the count stable.
                    Activations.Add(e.Device.Key);
                }
            }
            else if (e.StatusId == Db.Status.Fault || e.StatusId == Db.Status.Trouble)
            {
                if (e.IsDeleted || !e.IsOffnormal)
                {
                    Troubles.Remove(e.Device.Key);
                }
                else if (IsEventTroubleMonitored(e))
                {
                    Troubles.Add(e.Device.Key);
                }
            }

            if (IsActive != isActive)
            {
                IsActiveChange?.Invoke(this, EventArgs.Empty);
            }

            if (IsFullyFunctional != isOptimal)
            {
                IsFullyFunctionalChange?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual bool HasInput(string deviceKey, int inputNumber)
        {
            // A null InputNumber becomes 0 here, so input 0 matches a group with no input number.
            return inputNumber == InputNumber.GetValueOrDefault();
        }
    }
}
