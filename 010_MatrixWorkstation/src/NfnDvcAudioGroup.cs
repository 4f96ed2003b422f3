/*
 * Provides the behaviour shared by node-based audio groups. Every node of the group is monitored,
 * and the priority and input type come from the group's single input number. The event filters
 * decide which device events NfnAudioGroup.ProcessEvent counts as troubles or activations. The
 * four sealed subclasses differ only in the paging device address that also counts as an
 * activation.
 */
using System.Text.RegularExpressions;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal abstract class NfnDvcAudioGroup : NfnAudioGroup
    {
        protected NfnDvcAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
            foreach (INode node in audioGroup.Nodes)
            {
                MonitorAudioNode(db, node);
            }

            // Both values are fixed at construction from the group's input number.
            Priority = AudioSystem.GetInputPriority(audioGroup.InputNumber);
            InputType = AudioSystem.GetInputType(audioGroup.InputNumber);
        }

        public override DbDvcInputInputTypeEnum? InputType { get; }

        public override int Priority { get; }

        protected abstract string PagingDeviceAddress { get; }

        protected override bool IsEventTroubleMonitored(IEvent e)
        {
            // Speaker and amplifier troubles count only on nodes this group monitors and are
            // matched by address pattern, such as A03SPK2 or A03T615.
            bool nodeMonitored = AudioNodes.Contains(e.Node.Key);

            // Speakers
            if (nodeMonitored &&
                e.Device.DeviceType.Id == Db.DeviceType.Speaker &&
                Regex.IsMatch(e.Device.Address, "^A[0-9][0-9]SPK[0-9]$"))
            {
                return true;
            }

            // Amp
            if (nodeMonitored &&
                Regex.IsMatch(e.Device.Address, "^A[0-9][0-9]T615$"))
            {
                return true;
            }

            // Gateway
            if (e.Network.Address == 1 &&
                e.Device.Address == "GATEWAY" &&
                GatewayList.Contains(e.Node.Address))
            {
                return true;
            }

            // An event from a gateway node counts when its device address, keyed with the event's
            // network, names a node this group monitors.
            if (GatewayList.Contains(e.Node.Address) &&
                AudioNodes.Contains(Node.GetKey(e.Network.Address, e.Device.Address)))
            {
                return true;
            }

            return false;
        }

        protected override bool IsEventActivationMonitored(IEvent e)
        {
            // Activations count only on monitored nodes: any PAM point, a speaker that matches the
            // pattern, or the subclass's paging device.
            if (!AudioNodes.Contains(e.Node.Key))
            {
                return false;
            }

            if (e.Device.DeviceType.Id == Db.DeviceType.PamPoint)
            {
                return true;
            }

            if (e.Device.DeviceType.Id == Db.DeviceType.Speaker && Regex.IsMatch(e.Device.Address, "^A[0-9][0-9]SPK[0-9]$"))
            {
                return true;
            }

            return PagingDeviceAddress == e.Device.Address;
        }
    }

    internal sealed class NfnAllCallAudioGroup : NfnDvcAudioGroup
    {
        public NfnAllCallAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
        }

        protected override string PagingDeviceAddress => "PAGEALL";
    }

    internal sealed class NfnInactiveAudioGroup : NfnDvcAudioGroup
    {
        public NfnInactiveAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
        }

        protected override string PagingDeviceAddress => "PAGEINACTIVE";
    }

    internal sealed class NfnEvacuateAudioGroup : NfnDvcAudioGroup
    {
        public NfnEvacuateAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
        }

        protected override string PagingDeviceAddress => "PAGEEVAC";
    }

    internal sealed class NfnAlertAudioGroup : NfnDvcAudioGroup
    {
        public NfnAlertAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
        }

        protected override string PagingDeviceAddress => "PAGEALERT";
    }
}
