/*
 * Declares the operations of the system database and the list types they return, spread over
 * several partial declarations of IMatrixDB. Every record travels by ref. A GetX call overwrites
 * the record only when a row is found, and a NewX call fills it with what was stored. WriteX and
 * DeleteX take their keys from the record's fields. List results are MatrixDBList snapshots copied
 * when they are made, so enumerating one runs no query and a later write does not change it. The
 * extension class adapts two calls, for callers that hold an out record or an enum link type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// The system database (Matrix.mdb). GetX fills the record and tells whether it was found,
    /// NewX adds a row and fills the record with it, WriteX stores the record's fields, DeleteX
    /// removes its row. The keys that GetXKey gives and GetXByKey takes are the row keys as text.
    /// </summary>
    public partial interface IMatrixDB : IDisposable
    {
        /// <summary>
        /// Each list is a snapshot: its rows are copied when it is made, so later writes do not
        /// show in it.
        /// </summary>
        MatrixDBList<DbNetwork> GetNetworkList();

        /// <summary>
        /// The key is the network number as text; when no network matches, the record is left as it
        /// was and the result is false.
        /// </summary>
        bool GetNetworkByKey(ref DbNetwork network, string key);

        /// <summary>
        /// In MatrixDb the number is formatted in the invariant culture, and the database is not
        /// read.
        /// </summary>
        string GetNetworkKey(ref DbNetwork network);

        /// <summary>
        /// The database picks the network number, which ends up in the record along with the
        /// description and type.
        /// </summary>
        bool NewNetwork(ref DbNetwork network, string description, int networkType);

        MatrixDBList<DbGateway> GetGatewayList(int networkNum);

        /// <summary>
        /// Network number and IP address together identify a gateway.
        /// </summary>
        bool GetGateway(ref DbGateway gateway, int networkNum, string ipAddress);

        /// <summary>
        /// MatrixDb stores the gateway without checking that the network exists.
        /// </summary>
        bool NewGateway(ref DbGateway gateway, int networkNum, string ipAddress);

        /// <summary>
        /// All screens in key order, whatever their parent.
        /// </summary>
        MatrixDBList<DbScreen> GetScreenList();

        /// <summary>
        /// Only the direct children are returned, so a subtree takes one call per level, as
        /// DeleteScreen does.
        /// </summary>
        ScreenMatrixDBList GetScreenList(int parentKey);

        bool GetScreen(ref DbScreen screen, int screenKey);

        /// <summary>
        /// Building, background and auto id are stored as given, and the record gets the new
        /// ScreenKey.
        /// </summary>
        bool NewScreen(ref DbScreen screen, int parentKey, int buildingID, string description, string backgroundImage, string autoId);

        /// <summary>
        /// Writes the screen's fields but not its place among its siblings.
        /// </summary>
        bool WriteScreen(ref DbScreen screen);

        /// <summary>Moves the screen under the parent, to the one-based position among its children.</summary>
        bool MoveScreen(DbScreen screen, int parentKey, int position);

        /// <summary>Deletes the screen and the screens below it, with their properties, links and icon places.</summary>
        bool DeleteScreen(DbScreen screen);

        MatrixDBList<DbScreenProperty> GetScreenPropertyList(int screenKey);

        bool GetScreenProperty(ref DbScreenProperty property, int screenPropertyKey);

        /// <summary>
        /// The property belongs to one screen; icons show it through NewIconScreenProperty.
        /// </summary>
        bool NewScreenProperty(ref DbScreenProperty property, string name, string value, int screenKey);

        bool WriteScreenProperty(ref DbScreenProperty property);

        bool DeleteScreenProperty(ref DbScreenProperty property);

        MatrixDBList<DbScreenLink> GetScreenLinkList(int screenKey);

        bool GetScreenLink(ref DbScreenLink link, int screenLinkKey);

        bool NewScreenLink(ref DbScreenLink link, int screenKey, string fileName);

        bool WriteScreenLink(ref DbScreenLink link);

        bool DeleteScreenLink(ref DbScreenLink link);

        MatrixDBList<DbNode> GetNodeList(int networkNum);

        /// <summary>
        /// A node is named by its network number and address text, not by its row key.
        /// </summary>
        bool GetNode(ref DbNode node, int networkNum, string address);

        /// <summary>
        /// The key is the node's row key as text, the form GetNodeKey gives.
        /// </summary>
        bool GetNodeByKey(ref DbNode node, string key);

        string GetNodeKey(ref DbNode node);

        /// <summary>
        /// Nothing checks for a node already at that network and address.
        /// </summary>
        bool NewNode(ref DbNode node, int networkNum, string address, string description, int nodeType);

        /// <summary>
        /// Removes only the node row, found by network and address.
        /// </summary>
        bool DeleteNode(ref DbNode node);

        MatrixDBList<DbDevice> GetDeviceList();

        MatrixDBList<DbDevice> GetDeviceListByLocation(int networkNum, string nodeAddress);

        /// <summary>
        /// A device is named by network number, node address and point address together.
        /// </summary>
        bool GetDevice(ref DbDevice device, int networkNum, string nodeAddress, string address);

        bool GetDeviceByKey(ref DbDevice device, string key);

        string GetDeviceKey(ref DbDevice device);

        bool NewDevice(ref DbDevice device, int networkNum, string nodeAddress, string address, string description, int deviceType, int autoNavigate, string pointAlias);

        bool MoveDeviceNode(ref DbDevice device, int networkNum, string nodeAddress, string address);

        bool WriteDevice(ref DbDevice device);

        /// <summary>Deletes the device with its icon assignments, links and macro options.</summary>
        bool DeleteDevice(ref DbDevice device);

        /// <summary>
        /// Every icon in key order, as the typed list.
        /// </summary>
        IconMatrixDBList GetIconList();

        bool GetIcon(ref DbIcon icon, int iconKey);

        /// <summary>
        /// Stores the icon alone; placing it on a screen takes NewIconScreen, and tying it to
        /// devices takes NewDeviceIcon.
        /// </summary>
        bool NewIcon(ref DbIcon icon, string iconPath, string caption, int chemicalKey, int screenKey, int macroKey, int audioGroupKey, int smokeControlOperationId, int screenPropertyScreenKey);

        bool WriteIcon(ref DbIcon icon);

        bool DeleteIcon(ref DbIcon icon);

        MatrixDBList<DbDeviceIcon> GetDeviceIconList();

        /// <summary>
        /// The devices that the icon is assigned to, with their addresses.
        /// </summary>
        DeviceIconMatrixDBList GetDeviceIconListByIcon(int iconKey);

        /// <summary>
        /// The icons assigned to the device at that address.
        /// </summary>
        DeviceIconMatrixDBList GetDeviceIconListByDevice(int networkNum, string nodeAddress, string pointAddress);

        bool GetDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress);

        /// <summary>
        /// The device's address is turned into its key before the pair is stored.
        /// </summary>
        bool NewDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress);

        bool DeleteDeviceIcon(ref DbDeviceIcon deviceIcon);

        MatrixDBList<DbDeviceLink> GetDeviceLinkList();

        /// <summary>
        /// The link record names its device by address and has no key of its own.
        /// </summary>
        bool NewDeviceLink(ref DbDeviceLink link, int networkNum, string nodeAddress, string pointAddress, int statusClassNum, DbIconLinkTypeEnum type, string fileName, bool playOnAlarm);

        MatrixDBList<DbIconProperty> GetIconPropertyList(int iconKey);

        bool GetIconProperty(ref DbIconProperty property, int iconPropertyKey);

        bool NewIconProperty(ref DbIconProperty property, string name, string value, int iconKey);

        bool WriteIconProperty(ref DbIconProperty property);

        bool DeleteIconProperty(ref DbIconProperty property);

        MatrixDBList<DbIconScreen> GetIconScreenList();

        MatrixDBList<DbIconScreen> GetIconScreenListByIcon(int iconKey);

        /// <summary>
        /// An icon's placement on one screen, found by the pair of keys.
        /// </summary>
        bool GetIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey);

        /// <summary>
        /// The size comes before the position in these arguments.
        /// </summary>
        bool NewIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey, double height, double width, double top, double left);

        bool WriteIconScreen(ref DbIconScreen iconScreen);

        bool MoveIconScreen(ref DbIconScreen iconScreen, int screenKey);

        bool DeleteIconScreen(ref DbIconScreen iconScreen);

        MatrixDBList<DbIconScreenProperty> GetIconScreenPropertyListByIcon(int iconKey);

        bool GetIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey);

        bool NewIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey);

        bool DeleteIconScreenProperty(ref DbIconScreenProperty property);

        MatrixDBList<DbIconLink> GetIconLinkList(int iconKey);

        /// <summary>
        /// The icon's link of the given type, as an int; when there are several, one row fills the
        /// record.
        /// </summary>
        bool GetIconLink(ref DbIconLink link, int iconKey, int type);

        bool NewIconLink(ref DbIconLink link, int iconKey, string fileName, int type);

        bool WriteIconLink(ref DbIconLink link);

        bool DeleteIconLink(ref DbIconLink link);

        MatrixDBList<DbIconImage> GetIconImageList(int iconKey);

        /// <summary>
        /// One image file per status class of the icon.
        /// </summary>
        bool NewIconImage(ref DbIconImage image, int iconKey, int statusClassNum, string fileName);

        MatrixDBList<DbDefaultDeviceIcon> GetDefaultDeviceIconList();

        /// <summary>
        /// A default icon is identified by its device type alone.
        /// </summary>
        bool GetDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey);

        bool NewDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey, string iconPath);

        bool WriteDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon);

        bool DeleteDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon);

        MatrixDBList<DbChemical> GetChemicalList();

        bool GetChemical(ref DbChemical chemical, int chemicalKey);

        /// <summary>
        /// The row is inserted with the name, then every field is written; the result is that
        /// write's.
        /// </summary>
        bool NewChemical(ref DbChemical chemical, string name, int healthHazard, int flammability, int reactivity, string file, string customSpecialHazard, bool avoidWater, bool isOxidizer, bool isSimpleAsphyxiant, bool isCorrosive, bool isPoisonous, bool isCryogenic, bool isRadioactive, bool isAcid, bool isAlkaline, bool isCombustionToxic);

        bool WriteChemical(ref DbChemical chemical);

        bool DeleteChemical(ref DbChemical chemical);

        MatrixDBList<DbMacro> GetMacroList();

        bool NewMacro(ref DbMacro macro, string description);

        bool GetMacro(ref DbMacro macro, int macroKey);

        bool WriteMacro(ref DbMacro macro);

        bool DeleteMacro(ref DbMacro macro);

        MatrixDBList<DbMacroOption> GetMacroOptionList(int macroKey);

        /// <summary>
        /// The device is named by address and stored by its key; a missing device gives false.
        /// </summary>
        bool NewMacroOption(ref DbMacroOption option, int macroKey, int networkNum, string nodeAddress, string pointAddress, int macroAction);

        bool DeleteMacroOption(ref DbMacroOption option);

        MatrixDBList<DbAudioGroup> GetAudioGroupList();

        bool NewAudioGroup(ref DbAudioGroup audioGroup, string description, int type, int input);

        MatrixDBList<DbAudioPoint> GetAudioPointList(int audioGroupKey);

        bool NewAudioPoint(ref DbAudioPoint point, int audioGroupKey, int linkType, string linkKey, int zoneNum);

        MatrixDBList<DbDvcInput> GetDvcInputList();

        /// <summary>
        /// The caller chooses the input number; the database does not generate it.
        /// </summary>
        bool NewDvcInput(ref DbDvcInput input, string description, int inputNumber, int priority, int inputType);

        MatrixDBList<DbOutputAppliance> GetOutputApplianceList();

        /// <summary>
        /// IP address and type together identify an appliance.
        /// </summary>
        bool GetOutputAppliance(ref DbOutputAppliance appliance, string ipAddress, int aType);

        bool NewOutputAppliance(ref DbOutputAppliance appliance, string description, string ipAddress, int aType);

        bool WriteOutputAppliance(ref DbOutputAppliance appliance);

        bool DeleteOutputAppliance(ref DbOutputAppliance appliance);

        MatrixDBList<DbStatusClass> GetStatusClassList();

        /// <summary>
        /// Status classes are read and rewritten here, never added or deleted.
        /// </summary>
        bool GetStatusClass(ref DbStatusClass statusClass, int statusClassNum);

        bool WriteStatusClass(ref DbStatusClass statusClass);

        MatrixDBList<DbControlProfile> GetControlProfileList();

        bool GetControlProfile(ref DbControlProfile profile, int controlProfileKey);

        bool NewControlProfile(ref DbControlProfile profile, string description);

        bool WriteControlProfile(ref DbControlProfile profile);

        bool DeleteControlProfile(ref DbControlProfile profile);

        MatrixDBList<DbControlProfileNode> GetControlProfileNodeList(int controlProfileKey);

        bool GetControlProfileNode(ref DbControlProfileNode node, int controlProfileKey, int networkNum, string nodeAddress);

        bool NewControlProfileNode(ref DbControlProfileNode node, int controlProfileKey, int networkNum, string nodeAddress);

        bool DeleteControlProfileNode(ref DbControlProfileNode node);

        MatrixDBList<DbMonitoringProfile> GetMonitoringProfileList();

        bool NewMonitoringProfile(ref DbMonitoringProfile profile, string name);

        bool GetMonitoringProfile(ref DbMonitoringProfile profile, int monitoringProfileKey);

        bool WriteMonitoringProfile(ref DbMonitoringProfile profile);

        bool DeleteMonitoringProfile(ref DbMonitoringProfile profile);

        MatrixDBList<DbMonitoringProfileAssignment> GetMonitoringProfileAssignmentList(int monitoringProfileKey);

        /// <summary>
        /// The node is stored by its row key and must exist.
        /// </summary>
        bool NewMonitoringProfileAssignment(ref DbMonitoringProfileAssignment assignment, int monitoringProfileKey, int status, int networkNum, string nodeAddress);

        /// <summary>
        /// Only the assignments of a status alone, stored with no node.
        /// </summary>
        MatrixDBList<DbMonitoringProfileAssignment> GetMonitoringProfileStatusAssignmentList(int monitoringProfileKey);

        bool NewMonitoringProfileStatusAssignment(ref DbMonitoringProfileAssignment assignment, int monitoringProfileKey, int status);

        /// <summary>
        /// A record without a node address deletes a status assignment.
        /// </summary>
        bool DeleteMonitoringProfileAssignment(ref DbMonitoringProfileAssignment assignment);

        MatrixDBList<DbUser> GetUserList();

        bool GetUser(ref DbUser user, int userKey);

        /// <summary>
        /// The password hash is stored as given; no hashing happens here.
        /// </summary>
        bool NewUser(ref DbUser user, string firstName, int passwordAlgorithm, string passwordHash, int monitoringProfileKey, int controlProfileKey);

        bool WriteUser(ref DbUser user);

        BuildingDetailsMatrixDBList BuildingDetailsGetList();

        /// <summary>
        /// The counts are unsigned here but are stored as int.
        /// </summary>
        bool BuildingDetailsNew(ref DbBuildingDetails building, uint floorCount, uint basementCount, string description);

        bool WriteBuildingDetails(ref DbBuildingDetails building);

        bool BuildingDetailsDelete(ref DbBuildingDetails building);

        MatrixDBList<DbFloorMapping> FloorMappingGetList();

        bool FloorMappingNew(ref DbFloorMapping floor, uint buildingId, uint floorLevel, string description);

        bool WriteFloorMapping(ref DbFloorMapping floor);

        bool FloorMappingDelete(ref DbFloorMapping floor);

        MatrixDBList<DbBuildingSchematicsLayout> BuildingSchematicsLayoutGetList();

        bool BuildingSchematicsLayoutNew(ref DbBuildingSchematicsLayout column, int buildingId, int columnNumber, string columnName, int columnType);

        bool BuildingSchematicsLayoutWrite(ref DbBuildingSchematicsLayout column);

        bool BuildingSchematicsLayoutDelete(ref DbBuildingSchematicsLayout column);

        MatrixDBList<DbSmokeControlDevice> SmokeControlDeviceGetList();

        /// <summary>
        /// The device is placed on a floor and an area, with no zone yet.
        /// </summary>
        bool SmokeControlDeviceNew(ref DbSmokeControlDevice device, int deviceId, int floorId, int floorAreaId);

        bool WriteSmokeControlDevice(ref DbSmokeControlDevice device);

        /// <summary>
        /// The floors of one building only.
        /// </summary>
        MatrixDBList<DbFloorMapping> FloorMappingGetListByBuildingID(int buildingId);

        /// <summary>
        /// Returns the record itself rather than a found flag.
        /// </summary>
        DbSmokeControlDevice SmokeControlDeviceGetByID(int deviceId);

        bool SmokeControlDeviceDelete(ref DbSmokeControlDevice device);

        MatrixDBList<DbSmokeControlDeviceTimeOut> GetSmokeControlTimeOutDeviceList();

        /// <summary>
        /// Expiry is text and is stored as given.
        /// </summary>
        bool NewSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device, int deviceId, int timeOut, string expiry);

        bool WriteSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device);

        bool DeleteSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device);

        /// <summary>Leaves the node out of the monitoring profile; an exclusion that exists is kept once.</summary>
        void AddExclusion(int monitoringProfileId, int network, string node);

        /// <summary>Takes the node back into the monitoring profile.</summary>
        void DeleteExclusion(int monitoringProfileId, int network, string node);

        /// <summary>
        /// The unsigned arguments are stored as int.
        /// </summary>
        bool SmokeControlDeviceCommandNew(ref DbSmokeControlDeviceCommand command, uint deviceId, uint lastCommand, string lastCommandTime);

        bool WriteSmokeControlDeviceCommand(ref DbSmokeControlDeviceCommand command);

        /// <summary>
        /// Widget configurations are read and rewritten here, never added.
        /// </summary>
        MatrixDBList<DbSmokeControlWidgetConfiguration> GetSmokeControlWidgetConfigurationList();

        bool WriteSmokeControlWidgetConfiguration(ref DbSmokeControlWidgetConfiguration widget);

        MatrixDBList<DbSmokeControlZone> SmokeControlZoneGetList();

        /// <summary>
        /// The color comes before the object id in these arguments.
        /// </summary>
        bool SmokeControlZoneNew(ref DbSmokeControlZone zone, int screenId, int color, int objectId, int pattern);

        bool WriteSmokeControlZone(ref DbSmokeControlZone zone);

        bool SmokeControlZoneDelete(ref DbSmokeControlZone zone);
    }

    /// <summary>
    /// Adapters over two IMatrixDB calls for other calling styles.
    /// </summary>
    public static class MatrixDBExtensions
    {
        /// <summary>GetScreen for callers that take the record as out.</summary>
        public static bool GetScreen(this IMatrixDB db, out DbScreen screen, int screenKey)
        {
            // The default record is passed by ref, so when no screen is found the out value is
            // that default.
            screen = default(DbScreen);
            return db.GetScreen(ref screen, screenKey);
        }

        /// <summary>NewIconLink for callers that hold the link type as the enum.</summary>
        public static bool NewIconLink(this IMatrixDB db, ref DbIconLink link, int iconKey, string fileName, DbIconLinkTypeEnum type)
        {
            // The enum is passed on as its int value.
            return db.NewIconLink(ref link, iconKey, fileName, (int)type);
        }
    }

    /// <summary>Records read by a GetXList call; the callers dispose it when done.</summary>
    public class MatrixDBList<T> : IEnumerable<T>, IDisposable
    {
        /// <summary>
        /// Private and filled only by the constructor, so the list never changes afterwards.
        /// </summary>
        private readonly List<T> items;

        /// <summary>
        /// Copies the items, so a lazy sequence is enumerated here, once; being internal, only this
        /// assembly makes lists.
        /// </summary>
        internal MatrixDBList(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public int Count => items.Count;

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Does nothing: the rows are already in memory, so the result is the same whether or not
        /// callers dispose the list.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A named list type for GetScreenList(parentKey); it adds nothing to the base.
    /// </summary>
    public sealed class ScreenMatrixDBList : MatrixDBList<DbScreen>
    {
        internal ScreenMatrixDBList(IEnumerable<DbScreen> items)
            : base(items)
        {
        }
    }

    /// <summary>
    /// A named list type for GetIconList; it adds nothing to the base.
    /// </summary>
    public sealed class IconMatrixDBList : MatrixDBList<DbIcon>
    {
        internal IconMatrixDBList(IEnumerable<DbIcon> items)
            : base(items)
        {
        }
    }

    /// <summary>
    /// A named list type for the device icon queries by icon or by device; it adds nothing to the
    /// base.
    /// </summary>
    public sealed class DeviceIconMatrixDBList : MatrixDBList<DbDeviceIcon>
    {
        internal DeviceIconMatrixDBList(IEnumerable<DbDeviceIcon> items)
            : base(items)
        {
        }
    }

    /// <summary>
    /// A named list type for BuildingDetailsGetList; it adds nothing to the base.
    /// </summary>
    public sealed class BuildingDetailsMatrixDBList : MatrixDBList<DbBuildingDetails>
    {
        internal BuildingDetailsMatrixDBList(IEnumerable<DbBuildingDetails> items)
            : base(items)
        {
        }
    }
}
