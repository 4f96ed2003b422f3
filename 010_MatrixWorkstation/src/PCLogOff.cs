namespace Matrix.Workstation
{
    using Matrix.Common.Interop.User32;

    internal sealed class PCLogOff
    {
        /// <summary>
        /// Logs the current user off the PC.
        /// </summary>
        public void LogOff()
        {
            // Requests a log off with a planned software maintenance reason. The call returns
            // before the log off completes.
            NativeMethods.ExitWindowsEx(Constants.EWX_LOGOFF, (Constants.SHTDN_REASON_MAJOR_SOFTWARE | Constants.SHTDN_REASON_MINOR_MAINTENANCE | Constants.SHTDN_REASON_FLAG_PLANNED));
        }
    }
}
