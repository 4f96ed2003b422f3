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
        Diagnostics = 8,
        StatusClass = 16,
        AudioPage = 32,
        HasLocalControl = 64,
        FieldAcknowledge = 128,
        Activate = 256,
        Disable = 512,
        Silence = 1024,
        Reset = 2048,
        Evacuate = 4096
    }
}
