// Stand-in for the kernel's TAP pager driver interop (namespace Matrix.Common.Interop.LdcTap): the
// results that the driver gives for its configuration and for each page.
namespace Matrix.Common.Interop.LdcTap
{
    public enum TapDriverResult
    {
        NO_ERROR,
        INVALID_PARAMETER,
        NO_DIAL_TONE,
        BUSY,
        NO_ANSWER,
        TIMEOUT,
        PAGE_REJECTED
    }
}
