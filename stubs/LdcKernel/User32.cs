// Stand-in for the kernel's User32 interop (namespace Matrix.Common.Interop.User32): the Win32 calls
// that the suite names, declared straight to user32.dll. They work on Windows, where the WPF
// programs run; they have no Linux equivalent. The values they take sit in LdcSharedKernel.Constants
// (Constants.cs).
using System.Runtime.InteropServices;

namespace Matrix.Common.Interop.User32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int X;
        public int Y;
    }

    /// <summary>When the user last gave input (GetLastInputInfo): cbSize, then the tick count of the input.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LastInputInfo
    {
        public uint cbSize;
        public uint dwTime;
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

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetLastInputInfo(ref LastInputInfo info);
    }
}
