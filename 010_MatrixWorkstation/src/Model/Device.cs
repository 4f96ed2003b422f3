using System.Collections.Generic;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    /// <summary>
    /// A device (point) of a node, with its icons, linked files and current events.
    /// </summary>
    public interface IDevice
    {
        string Address { get; }

        string Description { get; }

        string PointAlias { get; }

        DeviceType DeviceType { get; }

        IEnumerable<IEvent> Events { get; }

        IEnumerable<DeviceFileLink> FileLinks { get; }

        IEnumerable<IIcon> Icons { get; }

        /// <summary>The devices assigned to this smoke-control device.</summary>
        List<IDevice> AssignedSCSIDevices { get; }

        string Key { get; }

        INode Node { get; }

        /// <summary>The device's key in the Matrix database.</summary>
        int DeviceId { get; }

        int EventCount { get; }

        int AutoNavigation { get; }

        /// <summary>The hours of the weekly smoke-control test started at this point.</summary>
        int SCSWeeklyTestTimeOut { get; }

        SmokeControlDeviceCommand DeviceCommand { get; }

        SmokeControlDevices SmokeControlDevice { get; set; }

        SmokeControlTimeOutDevices SmokeControlTimeOutDevice { get; }
    }

    /// <summary>
    /// A device whose icon changes with the status class of its event.
    /// </summary>
    public interface IVariable : IDevice
    {
    }

    public class Device : IDevice
    {
        public Device(Node node, string address)
        {
            Node = node;
            Address = address;
            Key = GetKey(node.Key, address);
        }

        public string Address { get; }

        public string Description { get; set; }

        public string PointAlias { get; set; }

        public DeviceType DeviceType { get; set; }

        public IEnumerable<IEvent> Events => EventList;

        public IEnumerable<DeviceFileLink> FileLinks => FileLinkList;

        public IEnumerable<IIcon> Icons => IconList;

        public List<IDevice> AssignedSCSIDevices { get; } = new List<IDevice>();

        public string Key { get; }

        public INode Node { get; }

        public int DeviceId { get; set; }

        public int EventCount => EventList.Count;

        public int AutoNavigation { get; set; }

        public int SCSWeeklyTestTimeOut { get; set; }

        public SmokeControlDeviceCommand DeviceCommand { get; set; }

        public SmokeControlDevices SmokeControlDevice { get; set; }

        public SmokeControlTimeOutDevices SmokeControlTimeOutDevice { get; set; }

        internal List<IEvent> EventList { get; } = new List<IEvent>();

        internal List<DeviceFileLink> FileLinkList { get; } = new List<DeviceFileLink>();

        internal List<IIcon> IconList { get; } = new List<IIcon>();

        /// <summary>The key of a device in the cache: its network, node and address.</summary>
        public static string GetKey(int network, string node, string device) => GetKey(Workstation.Node.GetKey(network, node), device);

        public static string GetKey(string nodeKey, string device) => $"{nodeKey}|{device}";
    }

    /// <summary>
    /// A file (document, image, sound ...) linked to an icon, or as a DeviceFileLink to a device.
    /// </summary>
    public class FileLink
    {
        public FileLink(IIcon icon, DbIconLinkTypeEnum linkType, string fileName)
        {
            Icon = icon;
            LinkType = linkType;
            FileName = fileName;
        }

        /// <summary>The icon of the link; null for a device's link.</summary>
        public IIcon Icon { get; }

        public DbIconLinkTypeEnum LinkType { get; }

        public string FileName { get; }
    }

    /// <summary>
    /// A file linked to a device for one status class.
    /// </summary>
    public sealed class DeviceFileLink : FileLink
    {
        public DeviceFileLink(IDevice device, DbDeviceLink link)
            : base(null, link.Type, link.FileName)
        {
            Device = device;
            StatusClassId = link.StatusClassNum;
            IsAutoActivated = link.PlayOnAlarm;
        }

        public IDevice Device { get; }

        public int StatusClassId { get; }

        /// <summary>The link is opened when the device goes into the status class.</summary>
        public bool IsAutoActivated { get; }
    }
}
