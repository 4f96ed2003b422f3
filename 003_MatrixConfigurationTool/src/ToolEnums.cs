/*
 * Declares enums for device types, device classes and a combinable selection kind.
 */
using System;

namespace Matrix.ConfigurationTool
{
    public enum PciToolsDeviceType
    {
        /// <summary>
        /// None is -1 so MonitorModule takes 0 and the implicit members count up to Acclimate at
        /// 10.
        /// </summary>
        None = -1,
        MonitorModule,
        Control,
        MiniMonitor,
        Relay,
        MiniMonitorLed,
        ConventionalZone,
        Photo,
        PhotoHeat,
        Ion,
        Heat,
        Acclimate,
        /// <summary>
        /// Explicit values leave gaps; Laser follows DualMonitor and so is 17.
        /// </summary>
        DualMonitor = 16,
        Laser,
        MonitorOpenCctAlarm = 26,
        MonitorRelay = 27,
        SounderStrobe = 28,
        HighHeat = 30,
        Beam = 31,
        IntelliQuad = 34,
        PanelCircuit = 35
    }

    enum VerifireDeviceClass : int
    {
        Detector = 1,
        Module,
        Zone,
        SpecialZone,
        ReleaseZone,
        Acs,
        BellCircuit,
        PanelCircuit,
        /// <summary>
        /// After the explicit 17, TroubleZone becomes 18 and Panel 19.
        /// </summary>
        LogicZone = 17,
        TroubleZone,
        Panel,
        DalSpeakerPoint,
        ZoneTextDisplay,
        ZoneRemote,
        ZoneForeign,
        DvcPamPoint = 26,
        Amplifier,
        AmpSignalInput,
        AmpTemporalInput,
        AmpZoneSpecific,
        DvcNetworkPoint = 33,
        DvcAllSpeakers = 63
    }

    [Flags]
    enum SelectedType
    {
        None = 0,
        Icon = 1 << 0,
        DrawingElement = 1 << 1,
        /// <summary>
        /// All sets both bits, giving 3.
        /// </summary>
        All = Icon | DrawingElement
    }
}
