using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// What a system may hold in each system mode. The panel mode (PPCU) and the offline modes
    /// run one NFN network besides the site; the other modes up to 50 networks of any type.
    /// </summary>
    public static class SystemModeInfo
    {
        /// <summary>
        /// The mode stored in a system's data file.
        /// </summary>
        public static SystemModeEnum GetMode(string matrixDataFile)
        {
            return new MatrixDataFile(matrixDataFile).Read().SystemMode;
        }

        /// <summary>
        /// The number of networks that the mode allows, the site not counted.
        /// </summary>
        public static int MaxNetworks(SystemModeEnum mode)
        {
            return IsSingleNetwork(mode) ? 1 : 50;
        }

        /// <summary>
        /// Whether the mode allows a network of the application type.
        /// </summary>
        public static bool IsAppTypeAllowedKey(SystemModeEnum mode, AppType appType)
        {
            return !IsSingleNetwork(mode) || appType == AppType.NfnGateway;
        }

        private static bool IsSingleNetwork(SystemModeEnum mode)
        {
            return mode == SystemModeEnum.PPCU || mode == SystemModeEnum.OfflineOneNode || mode == SystemModeEnum.OfflineThreeNode;
        }
    }
}
