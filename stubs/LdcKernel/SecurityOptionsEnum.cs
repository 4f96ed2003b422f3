// Stand-in: the user permission bits of the native network kernel (LdcSharedKernel), with the
// members the suite names. The kernel is not available, so the numbers are this stand-in's own;
// 0 is None, no permission.
using System;

namespace Matrix.Common.Interop.LdcSharedKernel
{
    [Flags]
    public enum SecurityOptionsEnum : uint
    {
        None = 0,
        Monitor = 1,
        PointControl = 2,
        ConfigureSystem = 4,
        CanConfigureSystem = ConfigureSystem,
        Diagnostics = 8,
        StatusClass = 16,
        AudioPage = 32,
        HasLocalControl = 64,
        FieldAcknowledge = 128,
        Activate = 256,
        Disable = 512,
        Silence = 1024,
        Reset = 2048,
        Evacuate = 4096,
        Nfn = 8192,
        PermRWSecurityLog = 16384,
        /// <summary>The IxdaRen explorer.</summary>
        V5SecIxdaRenExplorer = 32768,
        ChangeControlProfile = 65536,
        AccessOutputControls = 131072,
        // Test monitoring and the walk-test points: high bits, apart from the rest.
        EnableEventList = 0x10000000,
        SEC_ACCESS_TESTMON = 0x20000000,
        PermRWTestMonitoringConfiguration = 0x40000000
    }
}
