using System.Linq;
using System.ComponentModel;

namespace Cloud.Common
{
  /// <summary>
  /// The values are not in sequence, and 1 and 3 are unused. Keep the numbers stable, since they
  /// are matched numerically.
  /// </summary>
  public enum CLSSUserRole
  {
    Unknown = 0,
    Admin = 2,
    FM = 5,
    Technician = 4
  }

  /// <summary>
  /// GetMatrixZonePointTypeId casts raw gateway integers to this enum, so the numeric values must
  /// match what the gateway sends.
  /// </summary>
  public enum IFOMPointType
  {
    None = 0,
    Detector = 1,
    Module = 2,
    [Description("General Zone")]
    GeneralZone = 3,
    [Description("Logic Zone")]
    LogicZone = 4,
    [Description("Speaker Circuit")]
    SpeakerCircuit = 5,
    [Description("Releasing Zone")]
    ReleasingZone = 6,
    [Description("Special Zone")]
    SpecialZone = 7,
    [Description("NAC Circuit")]
    NACcircuit = 8,
    UZC = 9,
    [Description("Auxiliary Circuits")]
    AuxiliaryCircuits = 10,
    [Description("Telephone Riser")]
    TelephoneRiser = 11,
    [Description("Local Mic")]
    LocalMic = 12,
    [Description("DS-Bus")]
    DSBus = 13,
    NotDefinedInIFOM = 14,
    [Description("Annunciator Peripheral")]
    AnnunciatorPeripheral = 15,
    [Description("Contact Id Point")]
    ContactIdPoint = 16,
    [Description("Sounder Base")]
    SounderBase = 17,
    [Description("Panel Circuit")]
    PanelCircuit = 18,
    [Description("Trouble Zone")]
    TroubleZone = 19,
    [Description("Sensor")]
    Sensor = 20,
    [Description("Group Set of Zones")]
    GroupSetZones = 21,//Previsouly in ifom it was group set of zones, but have change it to Sector from v6.1
    [Description("Group (Set of Zones)")]
    Sector = 22,
    [Description("Master Sector ( Used Across Networks)")]
    MasterSector = 23,
    [Description("Command Builds")]
    CommandBuilds = 24,
    [Description("Interface")]
    Interface = 25,
    [Description("PAM point Amplifier And Speaker")]
    AmplifierAndSpeaker = 26,
    [Description("DVC")]
    DVC = 27,
    [Description("DEV2800")]
    DEV2800 = 28,
    [Description("Point for TRIGA , SK and Farenhyte")]
    Point = 29,
  }

  public enum IFOMModuleType
  {
    //values Of table TabData = Group 11
    None = 0,     // All
    /// <summary>
    /// The trailing comments list the panel models each module type applies to.
    /// </summary>
    Loop = 1,     // S50/70, S100M, S200M, S300P, S400, S500e, S1000, MS-9200UDLS, ModularX 
    Amplifier = 2,// S50/70, S100M, S200M, S300P, S400, S500e, S1000, MS-9200UDLS,ModularX 
    [Description("Power Supply")]
    PowerSupply = 3, // S50/70, S200M, S400, S500e, ModularX 
    Annunciator = 4, // S50/70, S200M, S300P, S400, S500e, S1000, ModularX 
    [Description("Remote Display")]
    RemoteDisplay = 5,  // S200M, S300P
    [Description("Contect Id Group")]
    ContactIdGroup = 6,  //all  
    [Description("Panel Circuit Module")]
    PanelCircuitModule = 7,
    [Description("Sector/Pipe")]
    Sector = 8,
    //Artificial codes for SystemTrouble points for CLSS
    Undefined = 255   // All
  }

  /// <summary>
  /// There are no explicit values, so the order fixes the numbers: Unknown is 0 and Implied is 3.
  /// Reordering them changes the meaning.
  /// </summary>
  public enum StaleEventFlag
  {
    Unknown,
    New_Current_Live,
    Existing,
    Implied,
  }
}
