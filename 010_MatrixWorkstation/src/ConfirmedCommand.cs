namespace Matrix.Workstation
{
    using Matrix.Common.Interop.LdcSharedKernel;

    /// <summary>
    /// Bits of the confirmed-commands setting: as CommandPermissions.IsConfirmed reads it, a command
    /// is confirmed when the bit of the user permission it needs is set.
    /// </summary>
    internal static class ConfirmedCommand
    {
        /// <summary>Enabling a device takes the Disable permission.</summary>
        public const int Enable = (int)SecurityOptionsEnum.Disable;
    }
}
