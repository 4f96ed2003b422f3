/*
 * Adds lookups for screens, audio groups and the inputs of the digital voice command to the cache.
 * Load calls LoadAudio after it has built the networks, nodes and devices. LoadAudio keys each
 * audio group by its Id and sorts the group's points by link type into network zones, nodes or
 * devices. A node or device point is resolved to the cache's own instance through GetNode or
 * GetDevice. Each lookup gives null for an unknown key instead of throwing.
 */
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation
{
    public partial interface IMatrixDataCache
    {
        IEnumerable<IScreen> Screens { get; }

        IEnumerable<AudioGroup> AudioGroups { get; }

        AudioGroup GetAudioGroup(int id);

        DvcInput GetDvcInput(int input);
    }

    /// <summary>
    /// The screens, the audio groups with what they page, and the inputs of the digital voice
    /// command.
    /// </summary>
    public sealed partial class MatrixDataCache
    {
        /// <summary>
        /// These are the LinkType values that LoadAudio tests. A point with any other link type
        /// adds nothing to its group.
        /// </summary>
        private const int AudioPointNode = 1;

        private const int AudioPointDevice = 2;

        private const int AudioPointNetwork = 3;

        /// <summary>
        /// Filled only by LoadAudio. A later group with the same Id replaces the earlier one.
        /// </summary>
        private Dictionary<int, AudioGroup> AudioGroupMap { get; } = new Dictionary<int, AudioGroup>();

        private Dictionary<int, DvcInput> DvcInputMap { get; } = new Dictionary<int, DvcInput>();

        public IEnumerable<IScreen> Screens => ScreenMap.Values;

        public IEnumerable<AudioGroup> AudioGroups => AudioGroupMap.Values;

        public AudioGroup GetAudioGroup(int id) => AudioGroupMap.TryGetValue(id, out var audioGroup) ? audioGroup : null;

        public DvcInput GetDvcInput(int input) => DvcInputMap.TryGetValue(input, out var dvcInput) ? dvcInput : null;

        /// <summary>
        /// An audio point names its node or device by the database key; one whose node or device is
        /// missing is left out.
        /// </summary>
        private void LoadAudio(IMatrixDB db)
        {
            foreach (var dbAudioGroup in db.GetAudioGroupList())
            {
                var audioGroup = new AudioGroup(dbAudioGroup);
                // The indexer is used rather than Add, so a duplicate Id overwrites the earlier
                // group instead of throwing.
                AudioGroupMap[audioGroup.Id] = audioGroup;
                foreach (var point in db.GetAudioPointList(audioGroup.Id))
                {
                    // These receive the database row through the ref lookups below and stay
                    // default when a lookup fails.
                    var dbNode = default(DbNode);
                    var dbDevice = default(DbDevice);
                    // A point is tried as a network zone, then as a node, then as a device. For a
                    // node or device, the database row must be found by LinkKey and the cache must
                    // hold the matching node or device under the key built from that row.
                    // Otherwise the point is dropped without error.
                    if (point.LinkType == AudioPointNetwork)
                    {
                        // LinkKey is parsed as a network number. A non-numeric key makes int.Parse
                        // throw a FormatException, which ends the whole load. The number is not
                        // checked against the loaded networks.
                        audioGroup.ZoneList.Add(new AudioGroup.Zone(int.Parse(point.LinkKey), point.ZoneNum));
                    }
                    else if (point.LinkType == AudioPointNode && db.GetNodeByKey(ref dbNode, point.LinkKey) && GetNode(Node.GetKey(dbNode.NetworkNum, dbNode.Address)) is INode node)
                    {
                        audioGroup.NodeList.Add(node);
                    }
                    else if (point.LinkType == AudioPointDevice && db.GetDeviceByKey(ref dbDevice, point.LinkKey) && GetDevice(Device.GetKey(dbDevice.NetworkNum, dbDevice.NodeAddress, dbDevice.Address)) is IDevice device)
                    {
                        audioGroup.DeviceList.Add(device);
                    }
                }
            }

            // Keyed by input number. A duplicate input number keeps the last row.
            foreach (var dbInput in db.GetDvcInputList())
            {
                DvcInputMap[dbInput.Input] = new DvcInput(dbInput);
            }
        }
    }

    /// <summary>
    /// An input of the digital voice command: its priority (lower wins) and type.
    /// </summary>
    public sealed class DvcInput
    {
        /// <summary>
        /// Casting to the enum accepts any integer, so an unknown input type is kept as an unnamed
        /// enum value rather than rejected.
        /// </summary>
        public DvcInput(DbDvcInput input)
        {
            Priority = input.Priority;
            InputType = (DbDvcInputInputTypeEnum)input.InputType;
        }

        public int Priority { get; }

        public DbDvcInputInputTypeEnum InputType { get; }
    }
}
