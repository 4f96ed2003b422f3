/*
 * Turns each legacy incident-monitor object into Matrix database records: nodes, devices, icons,
 * icon properties and icon placements on screens. Import walks the legacy objects, picks an import
 * path from the numeric object class, and collects one DeviceConversion per icon placement it
 * creates. Each path finds the object's network, floor, building, chemical or campus in the
 * conversion collections given to the constructor, matching on legacy id or label, and skips or
 * trims its work when no match exists. Writes go straight to the Matrix accessor as each object is
 * handled, so records made before a failed lookup stay in place.
 */
using System.IO;
using Matrix.Common;
using Matrix.Common.Db;
using System.Collections.Generic;
using static System.Linq.Enumerable;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class DeviceMigrator {
        #region Constructors

        /// <summary>
        /// Only stores its arguments. Each conversion collection is searched with FirstOrDefault on
        /// every lookup, which is a linear scan each time.
        /// </summary>
        public DeviceMigrator( IncidentMonitorDb incidentMonitorDb, MatrixDbAccessor matrixDb,
            IEnumerable<NetworkConversion> networkConversions, IEnumerable<BuildingConversion> buildingConversions,
            IEnumerable<FloorConversion> floorConversions, IEnumerable<ChemicalConversion> chemicalConversions,
            CampusConversion campusConversion) {
            NetworkConversions = networkConversions;
            BuildingConversions = buildingConversions;
            FloorConversions = floorConversions;
            ChemicalConversions = chemicalConversions;
            CampusConversion = campusConversion;
            IncidentMonitorDb = incidentMonitorDb;
            MatrixDb = matrixDb;
        }

        #endregion

        #region Properties

        private IncidentMonitorDb IncidentMonitorDb { get; }

        private MatrixDbAccessor MatrixDb { get; }

        private IEnumerable<NetworkConversion> NetworkConversions { get; }

        private IEnumerable<BuildingConversion> BuildingConversions { get; }

        private IEnumerable<FloorConversion> FloorConversions { get; }

        private IEnumerable<ChemicalConversion> ChemicalConversions { get; }

        private CampusConversion CampusConversion { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns conversions in the order GetObjects yields objects. A multi-level object can add
        /// several entries, and a skipped object adds none.
        /// </summary>
        public IEnumerable<DeviceConversion> Import() {
            var deviceConversions = new List<DeviceConversion>();
            foreach ( IncidentMonitorObject fvObject in IncidentMonitorDb.GetObjects() ) {
                // A class that is not an integer maps to -1 and falls to default, so the object is
                // skipped with nothing written. Integer classes outside 1 to 5 are skipped the
                // same way.
                switch ( int.TryParse(fvObject.ObjectClass, out int objectClass) ? objectClass : -1 ) {
                case 1:
                case 4:
                    DbIconScreen? deviceIconScreen = ImportDevice(fvObject);
                    if ( deviceIconScreen.HasValue ) { deviceConversions.Add(new DeviceConversion(fvObject, deviceIconScreen.Value)); }
                    continue;
                case 2:
                    deviceConversions.AddRange(ImportMultiLevel(fvObject));
                    continue;
                case 5:
                    DbIconScreen? facilityIconScreen = ImportBuilding(fvObject);
                    if ( facilityIconScreen.HasValue ) { deviceConversions.Add(new DeviceConversion(fvObject, facilityIconScreen.Value)); }
                    continue;
                case 3:
                    DbIconScreen? iconScreen = ImportOther(fvObject);
                    if ( iconScreen.HasValue ) { deviceConversions.Add(new DeviceConversion(fvObject, iconScreen.Value)); }
                    continue;
                default:
                    continue;
                }
            }
            return deviceConversions;
        }

        /// <summary>
        /// Matches the building by legacy id. The icon gets no file name and is given the
        /// building's new screen key, then it is placed on the building's parent screen using the
        /// legacy size and position.
        /// </summary>
        private DbIconScreen? ImportBuilding( IncidentMonitorObject fvObject ) {
            var buildingConversion = BuildingConversions.FirstOrDefault(b => b.Legacy.Id == fvObject.Id);
            if ( buildingConversion == null ) { return null; }
            DbIcon icon = MatrixDb.AddIcon(string.Empty, fvObject.Label, 0, buildingConversion.New.ScreenKey,
                0);
            return AddIconScreen(icon.IconKey, buildingConversion.New.ParentKey, fvObject.Height, fvObject.Width, fvObject.Top, fvObject.Left);
        }

        /// <summary>
        /// One icon is shared by every floor listed under FloorAccess, with one icon screen and one
        /// conversion for each floor that resolves. For FloorAccess values 3, x and 7 where only
        /// floor 3 has a conversion, one icon and one conversion result: x fails to parse and 7 has
        /// no match.
        /// </summary>
        private IEnumerable<DeviceConversion> ImportMultiLevel( IncidentMonitorObject fvObject ) {
            string[] floorIds = IncidentMonitorDb.KeyValueFieldData.Parse(fvObject.Data).GetValues("FloorAccess");
            var deviceConversions = new List<DeviceConversion>();
            // With no floors listed, no icon is created and an empty list is returned.
            if ( floorIds.Length == 0 ) { return deviceConversions; }
            DbIcon icon = MatrixDb.AddIcon(GetIconFileName(Path.GetFileName(fvObject.IconImageFile), fvObject.ObjectType), fvObject.LocationLabel);
            // The Type property is added once to the shared icon, not once per floor.
            MatrixDb.AddIconProperty(icon.IconKey, "Type".Translate(2213), TranslateObjectType(fvObject.ObjectType));
            foreach ( string floorIdString in floorIds ) {
                if ( !int.TryParse(floorIdString, out int floor) ) { continue; }
                var floorConversion = FloorConversions.FirstOrDefault(f => f.Legacy.Id == floor);
                if ( floorConversion == null ) { continue; }
                DbIconScreen multiIconScreen = AddIconScreen(icon.IconKey, floorConversion.New.ScreenKey, fvObject.Height, fvObject.Width,
                    fvObject.Top, fvObject.Left);
                deviceConversions.Add(new DeviceConversion(fvObject, multiIconScreen));
            }
            return deviceConversions;
        }

        /// <summary>
        /// Camera objects produce nothing. Data is read as space-separated parts: a node, an
        /// address and an optional legacy network id.
        /// </summary>
        private DbIconScreen? ImportDevice( IncidentMonitorObject fvObject ) {
            if ( fvObject.ObjectType == "Camera" ) { return null; }

            string[] parameters = fvObject.Data.Split(' ');
            // For example, Data "0123 45 2" gives node N012, address 45 and legacy network 2. Data
            // with fewer than two parts, or with a first part shorter than three characters,
            // throws here.
            string nodeAddress = $"N{parameters[0].Substring(0, 3)}";
            string address = parameters[1];
            // With no third part, the first network conversion is taken whatever its id. An empty
            // collection returns null before anything is written.
            var networkConversion = parameters.Length <= 2 ? NetworkConversions.FirstOrDefault() : NetworkConversions.FirstOrDefault(n => n.Legacy.Id == int.Parse(parameters[2]));
            if ( networkConversion == null ) { return null; }

            int networkNum = networkConversion.New.NetworkNum;
            // The node is written before the floor lookup. An object whose floor has no conversion
            // therefore still leaves its node behind, but it gets no device or icon.
            MatrixDb.AddNode(networkNum, nodeAddress);
            // A missing ScreenId falls back to 1. The value is matched against the floor's legacy
            // Id, not its LegacyScreenId as in ImportOther.
            var floorConversion = FloorConversions.FirstOrDefault(f => f.Legacy.Id == fvObject.ScreenId.GetValueOrDefault(1));
            if ( floorConversion == null ) { return null; }
            int deviceType = GetDeviceType(fvObject.ObjectType);
            // The device is keyed by network number, node address and address. AddDeviceIcon uses
            // the same three values to link the icon below.
            MatrixDb.AddDevice(networkNum, nodeAddress, address, fvObject.LocationLabel, deviceType, 0, 0, 0, 0, 0, 0, 0, string.Empty);

            DbIcon icon = MatrixDb.AddIcon(GetIconFileName(Path.GetFileName(fvObject.IconImageFile), fvObject.ObjectType), string.Empty);
            MatrixDb.AddDeviceIcon(icon.IconKey, networkNum, nodeAddress, address);

            return AddIconScreen(icon.IconKey, floorConversion.New.ScreenKey, fvObject.Height, fvObject.Width, fvObject.Top, fvObject.Left);
        }

        /// <summary>
        /// Annotation and YouAreHere objects produce nothing. Every other class 3 object gets an
        /// icon, a Type property and its type-specific properties, even when it lands on no screen.
        /// </summary>
        private DbIconScreen? ImportOther( IncidentMonitorObject fvObject ) {
            if ( fvObject.ObjectType == "Annotation" || fvObject.ObjectType == "YouAreHere" ) { return null; }
            // Stays default if no screen matches. That default is returned as a value rather than
            // null, so Import still records a conversion for it.
            DbIconScreen iconScreen = default(DbIconScreen);

            DbIcon icon = MatrixDb.AddIcon(GetIconFileName(Path.GetFileName(fvObject.IconImageFile), fvObject.ObjectType), fvObject.LocationLabel);

            // Floors are searched first, then the campus. A null ScreenId becomes -1 and matches
            // only a conversion whose legacy screen id is -1.
            var screenConversion = (IBackgroundImageConversion) FloorConversions.FirstOrDefault(f => f.LegacyScreenId == fvObject.ScreenId.GetValueOrDefault(-1));
            if ( screenConversion == null && CampusConversion.LegacyScreenId == fvObject.ScreenId.GetValueOrDefault(-1) ) { screenConversion = CampusConversion; }
            if ( screenConversion != null ) {
                iconScreen = AddIconScreen(icon.IconKey, screenConversion.NewScreenKey, fvObject.Height, fvObject.Width, fvObject.Top,
                    fvObject.Left);
            }
            MatrixDb.AddIconProperty(icon.IconKey, "Type".Translate(2213), TranslateObjectType(fvObject.ObjectType));
            // Type names match exactly and case-sensitively. Types not listed here get only the
            // Type property added above.
            switch ( fvObject.ObjectType ) {
            case "FireDisplay": {
                AddFireDisplayProperties(icon.IconKey, fvObject);
                break;
            }
            case "HAZMATArea": {
                AddHazmatAreaIconProperties(icon, fvObject);
                break;
            }
            case "GasShutoff":
            case "HalonShutoff":
            case "HVACShutoff":
            case "PowerShutoff":
            case "SprinklerShutoff": {
                AddShutoffIconProperties(icon, fvObject);
                break;
            }
            case "AgentRelease":
            case "Halon": {
                AddHalonIconProperties(icon.IconKey, fvObject);
                break;
            }
            }

            return iconScreen;
        }

        /// <summary>
        /// Only the exact lowercase values top, left, bottom and right add a Facing Wall property.
        /// Any other Data adds nothing.
        /// </summary>
        private void AddFireDisplayProperties(int iconKey, IncidentMonitorObject fvObject) {
            switch ( fvObject.Data ) {
            case "top":
                MatrixDb.AddIconProperty(iconKey, "Facing Wall".Translate(10833), "top".Translate(10845));
                break;
            case "left":
                MatrixDb.AddIconProperty(iconKey, "Facing Wall".Translate(10833), "left".Translate(10846));
                break;
            case "bottom":
                MatrixDb.AddIconProperty(iconKey, "Facing Wall".Translate(10833), "bottom".Translate(10847));
                break;
            case "right":
                MatrixDb.AddIconProperty(iconKey, "Facing Wall".Translate(10833), "right".Translate(10848));
                break;
            }
        }

        /// <summary>
        /// The chemical is matched by legacy label. When one is found, its key is set on this icon
        /// and written back through WriteIcon. Room type and access route are added whether or not
        /// a chemical matched.
        /// </summary>
        private void AddHazmatAreaIconProperties( DbIcon icon, IncidentMonitorObject fvObject ) {
            var kvfData = IncidentMonitorDb.KeyValueFieldData.Parse(fvObject.Data);
            string chemicalName = kvfData.GetValue("HazardousChemical.ChemicalName");
            ChemicalConversion chemicalConversion = ChemicalConversions.FirstOrDefault(c => c.Legacy.Label == chemicalName);
            if ( chemicalConversion != null ) {
                icon.ChemicalKey = chemicalConversion.New.ChemicalKey;
                MatrixDb.WriteIcon(ref icon);
            }

            string roomType = kvfData.GetValue("Location.RoomType");
            MatrixDb.AddIconProperty(icon.IconKey, "Room Type".Translate(10834), roomType);

            string accessRoute = kvfData.GetValue("Location.AccessRoute");
            MatrixDb.AddIconProperty(icon.IconKey, "Access Route".Translate(10835), accessRoute);
        }

        /// <summary>
        /// Health hazard levels 0 to 4 each map to one rating text. A non-numeric value or a level
        /// outside that range adds no rating, while Appearance and Precautions are added in every
        /// case.
        /// </summary>
        private void AddHalonIconProperties(int iconKey, IncidentMonitorObject fvObject) {
             var kvfData = IncidentMonitorDb.KeyValueFieldData.Parse(fvObject.Data);
            if ( int.TryParse(kvfData.GetValue("HealthHazard.level"), out int hazardLevel) ) {
                switch ( hazardLevel ) {
                case 0:
                    MatrixDb.AddIconProperty(iconKey, "Health Hazard Rating".Translate(10836),
                        "Like ordinary material".Translate(10837));
                    break;
                case 1:
                    MatrixDb.AddIconProperty(iconKey, "Health Hazard Rating".Translate(10836),
                        "Slightly hazardous".Translate(10838));
                    break;
                case 2:
                    MatrixDb.AddIconProperty(iconKey, "Health Hazard Rating".Translate(10836),
                        "Hazardous. Use breathing apparatus".Translate(10839));
                    break;
                case 3:
                    MatrixDb.AddIconProperty(iconKey, "Health Hazard Rating".Translate(10836),
                        "Extremely dangerous. Use full protective clothing".Translate(10840));
                    break;
                case 4:
                    MatrixDb.AddIconProperty(iconKey, "Health Hazard Rating".Translate(10836),
                        "Too dangerous to enter".Translate(10841));
                    break;
                }
            }
            MatrixDb.AddIconProperty(iconKey, "Appearance".Translate(10842), kvfData.GetValue("Appearance"));
            MatrixDb.AddIconProperty(iconKey, "Precautions".Translate(10843), kvfData.GetValue("Precautions"));
        }

        /// <summary>
        /// The Primary property is Yes only when the stored value is exactly True; any other value
        /// gives No.
        /// </summary>
        private void AddShutoffIconProperties( DbIcon icon, IncidentMonitorObject fvObject ) {
            var kvfData = IncidentMonitorDb.KeyValueFieldData.Parse(fvObject.Data);
            MatrixDb.AddIconProperty(icon.IconKey, "Primary Shutoff for the Building".Translate(10844), kvfData.GetValue("Shutoff.Primary") == "True" ? "Yes".Translate(1962) : "No".Translate(1271));

            string buildingName = kvfData.GetValue("Shutoff.BuildingID");
            string[] buildingUses = kvfData.GetValues("Shutoff.Uses");
            // The building is matched by legacy label against the BuildingID value. The screen
            // property key and contact links are set only when the building is found and at least
            // one use is listed.
            BuildingConversion buildingConversion = BuildingConversions.FirstOrDefault(b => b.Legacy.Label == buildingName);
            if ( buildingUses.Length > 0 && buildingConversion != null ) {
                icon.ScreenPropertyScreenKey = buildingConversion.New.ScreenKey;
                MatrixDb.WriteIcon(ref icon);

                foreach ( string buildingUseString in buildingUses ) {
                    // Uses are 1-based indexes into the legacy building's contacts. With two
                    // contacts, uses 1 and 3 link only the first contact, because 3 exceeds the
                    // count.
                    if ( int.TryParse(buildingUseString, out int buildingUse) == false || buildingUse < 1 || buildingConversion.Legacy.Contacts.Count < buildingUse ) {
                        continue;
                    }
                    // A use of 0 or below is also skipped by the check above.
                    IncidentMonitorBuilding.Contact legacyContact = buildingConversion.Legacy.Contacts[buildingUse - 1];
                    // The legacy contact is found among the imported ones by name and label. A key
                    // of 0 or less adds no link.
                    int contactKey = buildingConversion.ImportedContacts.FirstOrDefault(c =>
                        c.Key.Name == legacyContact.Name && c.Key.Label == legacyContact.Label).Value;
                    if ( contactKey > 0 ) { MatrixDb.AddIconScreenProperty(icon.IconKey, contactKey); }
                }
            }
        }

        /// <summary>
        /// Null height, width, top or left become 0 before the placement is written.
        /// </summary>
        public DbIconScreen AddIconScreen(int icon, int screen, int? height, int? width, int? top, int? left) {
            return MatrixDb.AddIconScreen(icon, screen, height.GetValueOrDefault(),
                width.GetValueOrDefault(), top.GetValueOrDefault(),
                left.GetValueOrDefault());
        }

        /// <summary>
        /// Types not listed are returned unchanged as the property text, and InformationLabel
        /// yields an empty string.
        /// </summary>
        private static string TranslateObjectType( string type ) {
            switch ( type ) {
            case "Elevator":
                return "Elevator".Translate(10849);
            case "SmokeVent":
                return "Smoke Vent".Translate(10850);
            case "Stairs":
                return "Stairs".Translate(10851);
            case "StairsPressurized":
                return "Pressurized Stairs".Translate(10852);
            case "Standpipe":
                return "Standpipe".Translate(10853);
            case "AgentRelease":
                return "Agent Release".Translate(2266);
            case "AreaOfRefuge":
                return "Area of Refuge".Translate(10854);
            case "Direction":
                return "Direction".Translate(5926);
            case "EntryPoint":
                return "Entry Point".Translate(10855);
            case "FireDisplay":
                return "Fire Display".Translate(10856);
            case "FireKeybox":
                return "Fire Keybox".Translate(10857);
            case "FirePhone":
                return "Fire Phone".Translate(10858);
            case "GasShutoff":
                return "Gas Shutoff".Translate(10859);
            case "GasTank":
                return "Gas Tank".Translate(10860);
            case "Halon":
                return "Halon".Translate(4107);
            case "HalonShutoff":
                return "Halon Shutoff".Translate(10861);
            case "Hazmat":
                return "HAZMAT Area".Translate(10862);
            case "HeavyObject":
                return "Heavy Object".Translate(10863);
            case "HighVoltage":
                return "High Voltage".Translate(10864);
            case "HVACShutoff":
                return "HVAC Shutoff".Translate(10865);
            case "Hydrant":
                return "Hydrant".Translate(10646);
            case "InformationLabel":
                return string.Empty;
            case "LockedDoor":
                return "Locked Door".Translate(10866);
            case "MedicalOther":
                return "Medical".Translate(4123);
            case "PowerShutoff":
                return "Power Shutoff".Translate(10867);
            case "SprinklerShutoff":
                return "Sprinkler Shutoff".Translate(10868);
            default:
                return type;
            }
        }

        /// <summary>
        /// Maps legacy type names to a device class number by exact, case-sensitive match. Several
        /// names share one class, such as Vesda and Aspiration, and names not listed give
        /// DeviceClass.Undefined.
        /// </summary>
        public static int GetDeviceType(string fvObjectType) {
            switch ( fvObjectType ) {
            case "Vesda":
            case "Aspiration":
                return (int)DeviceClass.Vesda;
            case "Aspiration(Supervisory)":
                return (int)DeviceClass.VesdaSupervisory;
            case "SmokeDetector":
            case "Detector":
                return (int)DeviceClass.Smoke;
            case "DuctSmokeDetector":
                return (int)DeviceClass.DuctSmoke;
            case "ECS_MN_SUP":
            case "ECS_MN_SUPT":
                return (int)DeviceClass.ZoneMonitorModuleSupervisory;
            case "ECS_MN_SUPL":
                return (int)DeviceClass.ZoneMonitorModuleSupervisoryLatching;
            case "GasDetector":
                return (int)DeviceClass.Gas;
            case "HeatDetector":
                return (int)DeviceClass.Heat;
            case "MonitorModule":
                return (int)DeviceClass.MonitorModule;
            case "Pullstation" :
            case "MCP":
                return (int)DeviceClass.MonitorModuleMCP;
            case "Security":
                return (int)DeviceClass.Security;
            case "Sprinkler":
                return (int)DeviceClass.Sprinkler;
            case "Supervisory":
                return (int)DeviceClass.Supervisory;
            case "Waterflow":
                return (int)DeviceClass.Waterflow;
            case "Zone":
                return (int)DeviceClass.Zone;
            case "Medical":
                return (int)DeviceClass.Medical;
            case "ECS_MN_MON":
                return 216;
            default:
                return (int)DeviceClass.Undefined;
            }
        }

        /// <summary>
        /// A non-empty file name is used as is; callers pass only the name part, so C:\icons\a.bmp
        /// arrives as a.bmp. Otherwise the object type's Image plus .bmp is used, so Image Stairs
        /// gives Stairs.bmp. An unknown type gives an empty name.
        /// </summary>
        private string GetIconFileName(string iconFileName, string fvObjectType)
        {
            if (string.IsNullOrEmpty(iconFileName))
            {
                IncidentMonitorObjectType ObjectType = IncidentMonitorDb.GetObjectType(fvObjectType);
                if (ObjectType != null)
                {
                    return $"{ObjectType.Image}.bmp";
                }
                return string.Empty;
            }    
            return iconFileName;
        }

        #endregion
    }
}
