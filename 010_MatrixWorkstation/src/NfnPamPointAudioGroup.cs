/*
 * Supports audio groups that are defined by individual PAM point devices. The constructor keeps
 * each device whose address the subclass accepts, records its key and address, and monitors its
 * node. It also derives from the address the amplifier trouble device and the speaker device to
 * watch. Those derived keys decide both troubles and activations, while HasInput matches only the
 * recorded PAM point keys. NfnDirectAudioGroup accepts addresses for the group's input number, and
 * NfnSequenceAudioGroup accepts any PAM point and combines the priorities and types of every input
 * named by its devices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal abstract class NfnPamPointAudioGroup : NfnAudioGroup
    {
        private readonly HashSet<string> _monitoredDeviceKeys;

        protected NfnPamPointAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
            _monitoredDeviceKeys = new HashSet<string>(StringComparer.Ordinal);

            foreach (IDevice device in audioGroup.Devices)
            {
                if (IsValidAddress(device.Address))
                {
                    string key = Device.GetKey(device.Node.Network.Address, device.Node.Address, device.Address);
                    // When a key appears twice, the first address recorded is kept.
                    if (!PamPointDeviceKeys.ContainsKey(key))
                    {
                        PamPointDeviceKeys.Add(key, device.Address);
                    }

                    MonitorAudioNode(db, device.Node);

                    // Characters 5–6 give the amplifier and character 7 the speaker: if they read
                    // 03 and 2, the watched addresses are A03T615 and A03SPK2. int.Parse throws
                    // when those characters are not digits, and Substring throws when the address
                    // is shorter than 8 characters.
                    int ampNumber = int.Parse(device.Address.Substring(5, 2), CultureInfo.InvariantCulture);
                    string troubleAddress = string.Format("A{0}T615", ampNumber.ToString("00", CultureInfo.InvariantCulture));
                    _monitoredDeviceKeys.Add(Device.GetKey(device.Node.Network.Address, device.Node.Address, troubleAddress));

                    int speakerNumber = int.Parse(device.Address.Substring(7, 1), CultureInfo.InvariantCulture);
                    string speakerAddress = string.Format("A{0}SPK{1}",
                        ampNumber.ToString("00", CultureInfo.InvariantCulture),
                        speakerNumber.ToString(CultureInfo.InvariantCulture));
                    _monitoredDeviceKeys.Add(Device.GetKey(device.Node.Network.Address, device.Node.Address, speakerAddress));
                }
            }
        }

        protected Dictionary<string, string> PamPointDeviceKeys { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

        protected abstract bool IsValidAddress(string address);

        protected override bool IsEventTroubleMonitored(IEvent e)
        {
            if (_monitoredDeviceKeys.Contains(e.Device.Key))
            {
                return true;
            }

            if (GatewayList.Contains(e.Node.Address) &&
                AudioNodes.Contains(Node.GetKey(e.Network.Address, e.Device.Address)))
            {
                return true;
            }

            if (e.Network.Address == 1 &&
                e.Device.Address == "GATEWAY" &&
                GatewayList.Contains(e.Node.Address))
            {
                return true;
            }

            return false;
        }

        protected override bool IsEventActivationMonitored(IEvent e)
        {
            // Only the derived amplifier and speaker keys count; the PAM point device keys
            // themselves are not in this set.
            return _monitoredDeviceKeys.Contains(e.Device.Key);
        }

        public override bool HasInput(string deviceKey, int inputNumber)
        {
            // The input number is ignored; membership of the device key alone decides the result.
            return PamPointDeviceKeys.ContainsKey(deviceKey);
        }
    }

    internal sealed class NfnDirectAudioGroup : NfnPamPointAudioGroup
    {
        public NfnDirectAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
            Priority = AudioSystem.GetInputPriority(audioGroup.InputNumber);
            InputType = AudioSystem.GetInputType(audioGroup.InputNumber);
        }

        public override DbDvcInputInputTypeEnum? InputType { get; }

        public override int Priority { get; }

        protected override bool IsValidAddress(string address)
        {
            // This runs from the base constructor, before this constructor's body. InputNumber
            // still works because it reads the stored audio group, which the base class has
            // already set.
            return Nfn.IsPamPoint(address, InputNumber);
        }
    }

    internal sealed class NfnSequenceAudioGroup : NfnPamPointAudioGroup
    {
        public NfnSequenceAudioGroup(IMatrixDataCache db, AudioGroup audioGroup, NfnAudioSystem audioSystem) : base(db, audioGroup, audioSystem)
        {
            foreach (string inputAddress in PamPointDeviceKeys.Values)
            {
                // The first four characters of each recorded address are parsed as its input
                // number, and addresses that share an input collapse into one entry. int.Parse
                // throws if those characters are not digits.
                Inputs.Add(int.Parse(inputAddress.Substring(0, 4), CultureInfo.InvariantCulture));
            }

            foreach (int input in Inputs)
            {
                DbDvcInputInputTypeEnum? emergencyTypeCheck = AudioSystem.GetInputType(input);
                if (emergencyTypeCheck != null && emergencyTypeCheck != DbDvcInputInputTypeEnum.None)
                {
                    // This is fixed at construction. The group counts as emergency when any input
                    // has a type other than None, whatever the mass notification state that the
                    // base property checks.
                    IsEmergency = true;
                    break;
                }
            }

            MaxPriority = 1044;

            // Priority becomes the largest input priority and MaxPriority the smallest, so
            // priorities 5 and 20 give 20 and 5. InputType is Cmd20LiveBell when any input has
            // that type, and null otherwise.
            foreach (int input in Inputs)
            {
                DbDvcInputInputTypeEnum inputType = AudioSystem.GetInputType(input) ?? DbDvcInputInputTypeEnum.None;
                if (inputType == DbDvcInputInputTypeEnum.Cmd20LiveBell)
                {
                    InputType = DbDvcInputInputTypeEnum.Cmd20LiveBell;
                }

                int inputPriority = AudioSystem.GetInputPriority(input);
                Priority = Math.Max(Priority, inputPriority);
                MaxPriority = Math.Min(MaxPriority, inputPriority);
            }

            // Priority starts at 0, so with no inputs, or with every priority at 0, it falls back
            // to 1044. With no inputs, MaxPriority also stays at 1044.
            if (Priority == 0)
            {
                Priority = 1044;
            }
        }

        private HashSet<int> Inputs { get; } = new HashSet<int>();

        public override bool IsEmergency { get; }

        public override int Priority { get; }

        public override int MaxPriority { get; }

        public override int? InputNumber => null;

        public override DbDvcInputInputTypeEnum? InputType { get; }

        protected override bool IsValidAddress(string address)
        {
            return Nfn.IsPamPoint(address, null);
        }
    }
}
