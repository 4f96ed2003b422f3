// Stand-in: the message codes of the kernel's TCP protocol (LdcSharedKernel), with the members the
// suite names. The kernel is not available, so the numbers are this stand-in's own.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum ProtEnumMsgCode : uint
    {
        msgSystemRequest = 1,
        MsgUser = 2,
        peMcDbData = 3
    }
}
