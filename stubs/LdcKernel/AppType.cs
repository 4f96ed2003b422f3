// Stand-in: the application types of the native network kernel (LdcSharedKernel), with the members
// the suite names. The kernel is not available, so the numbers are this stand-in's own, except
// AnnunciatorLcd: 12 is the application type under which the Configuration Tool stores signs.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum AppType
    {
        // The Workstation's other name: a second start sends its command line on CommandPanel's name and the
        // running Workstation listens on Workstation's, so both are one value. App.Main and ModularizationModule
        // both take the name (ToString) of that one value, so the two names meet whichever name it gives.
        CommandPanel = Workstation,
        Workstation = 1,
        SystemService = 2,
        ConfigurationTool = 3,
        SysLdrCfg = 4,
        NetLogic = 6,
        idWSMsgMngr = 7,
        Ipm = 8,
        pnClient = 9,
        UL = 10,
        UltraLite = 11,
        AnnunciatorLcd = 12,
        Sign = 13,
        NfnGateway = 14,
        IxdaRen = 15,
        OemFloorAid = 16
    }
}
