// Stand-in: the kernel's constants (LdcSharedKernel.Constants), with the members the suite names: the
// Win32 values that it passes to ExitWindowsEx, and the base of the appliances' web ports (the stand-in's
// own number). One class holds both, since a file that imports both the User32 and the LdcSharedKernel
// namespaces names it by its simple name; the Workstation aliases it for those importing User32 alone.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public static class Constants
    {
        public const uint EWX_LOGOFF = 0x00000000;
        public const uint SHTDN_REASON_MAJOR_SOFTWARE = 0x00030000;
        public const uint SHTDN_REASON_MINOR_MAINTENANCE = 0x00000001;
        public const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;

        /// <summary>An appliance's configuration web page listens on this port plus its application type.</summary>
        public const int HttpBasePort = 8000;
    }
}
