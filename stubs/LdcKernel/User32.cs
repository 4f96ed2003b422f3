// Stand-in for the kernel's User32 interop (namespace Matrix.Common.Interop.User32): the Win32 calls
// that the suite names, declared straight to user32.dll. They work on Windows, where the WPF
// programs run; they have no Linux equivalent.
using System.Runtime.InteropServices;

namespace Matrix.Common.Interop.User32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int X;
        public int Y;
    }

    public static class NativeMethods
    {
        /// <summary>The mouse cursor's position in screen coordinates.</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out Point point);

        /// <summary>Logs off, shuts down or restarts Windows; the reason is recorded by the system.</summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ExitWindowsEx(uint flags, uint reason);
    }

    /// <summary>
    /// The Win32 values that the suite passes to ExitWindowsEx.
    /// </summary>
    public static class Constants
    {
        public const uint EWX_LOGOFF = 0x00000000;
        public const uint SHTDN_REASON_MAJOR_SOFTWARE = 0x00030000;
        public const uint SHTDN_REASON_MINOR_MAINTENANCE = 0x00000001;
        public const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;
    }
}
