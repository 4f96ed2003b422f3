// Stand-in for the kernel's User32 interop: the one Win32 call that the suite names, declared
// straight to user32.dll. It works on Windows, where the WPF programs run; it has no Linux
// equivalent.
using System.Runtime.InteropServices;

namespace Matrix.Common.Interop
{
    public static class User32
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
        }
    }
}
