using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Matrix.Workstation.ExternalApplications
{
    internal static class ProcessExtensions
    {
        private const int SW_RESTORE = 9;

        /// <summary>
        /// Restores the process's main window and brings it to the front; false when it has none
        /// (yet) or Windows refuses.
        /// </summary>
        public static bool RestoreMainWindow(this Process process)
        {
            var handle = process.MainWindowHandle;
            if (handle == IntPtr.Zero)
                return false;

            // ShowWindow answers whether the window was visible before, not whether it succeeded.
            ShowWindow(handle, SW_RESTORE);
            return SetForegroundWindow(handle);
        }

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int command);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
    }
}
