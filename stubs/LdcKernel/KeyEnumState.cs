// Stand-in: the states of the hardware key as the native kernel reads it (LdcSharedKernel), with
// the members the suite names. The kernel is not available, so the numbers are this stand-in's own;
// 0 is the state before the key has been read.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum KeyEnumState
    {
        Unread = 0,
        KEYST_VALID = 1,
        ksAvailable = KEYST_VALID,
        KEYST_INVALID_LICENSE = 2,
        KEYST_MISSING_KEY = 3
    }
}
