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

        /// <summary>
        /// Whether the mode allows an application of the type (a NetLogic, a sign, an NFN gateway):
        /// as for a network of the type.
        /// </summary>
        public static bool IsAppTypeAllowed(SystemModeEnum mode, AppType appType) => IsAppTypeAllowedKey(mode, appType);

        /// <summary>
        /// How the workstation behaves in the mode: with the one NFN network of the single-network
        /// modes it shows that network (NFNDisplay) and acknowledges as its panels do; in the panel
        /// mode (PPCU) it is the panels' display and control centre (DCC).
        /// </summary>
        public static SystemModeProperties GetModeProperties(SystemModeEnum mode)
        {
            return new SystemModeProperties
            {
                AckFollowsPanel = IsSingleNetwork(mode),
                NFNDisplay = IsSingleNetwork(mode),
                DCC = mode == SystemModeEnum.PPCU
            };
        }

        /// <summary>The number of workstations that the mode allows: one in the single-network modes, else 50.</summary>
        public static uint AllowedMaxWorkstations(SystemModeEnum mode) => IsSingleNetwork(mode) ? 1u : 50u;

        private static bool IsSingleNetwork(SystemModeEnum mode)
        {
            return mode == SystemModeEnum.PPCU || mode == SystemModeEnum.OfflineOneNode || mode == SystemModeEnum.OfflineThreeNode;
        }
    }

    public sealed class SystemModeProperties
    {
        public bool AckFollowsPanel { get; set; }

        public bool DCC { get; set; }

        public bool NFNDisplay { get; set; }
    }
}
