/*
 * Read-only system settings. They cover switches for net logic, the NFN gateway and signs, the
 * local host, id and node key, the IP address as raw bytes, DCC and single-NFN flags, the
 * workstation limit and the system mode.
 */
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    interface ISystemConfiguration
    {
        bool AckFollowsPanel { get; }
        bool AllowNetLogic { get; }
        bool AllowNfnGateway { get; }
        bool AllowSigns { get; }
        byte[] IpAddress { get; }
        bool IsDcc { get; }
        bool IsSingleNfn { get; }
        string LocalHost { get; }
        string LocalId { get; }
        string LocalNodeKey { get; }
        int MaximumWorkstations { get; }
        SystemModeEnum SystemMode { get; }
    }
}
