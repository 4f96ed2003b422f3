// Stand-in: the system modes of the native network kernel (LdcSharedKernel), with the members the
// suite names. The kernel is not available, so the numbers are this stand-in's own; 0 is Auto.
// View, Operate and Admin are the modes of a ULC system.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum SystemModeEnum
    {
        Auto = 0,
        Test = 1,
        Lab = 2,
        OfflineOneNode = 3,
        OfflineThreeNode = 4,
        TEST_MONITORING = 5,
        PPCU = 6,
        View = 7,
        Operate = 8,
        Admin = 9
    }
}
