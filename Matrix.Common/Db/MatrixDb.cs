/*
 * Implements IMatrixDB over one DaoDatabase, turning each Get, New, Write and Delete call into
 * parameterized SQL whose arguments fill @p0, @p1 and so on in order. Read fills the caller's
 * record from the first row, and ReadList copies every row into a MatrixDBList. Both map rows
 * through the static ReadX methods, where fields such as NetworkKey or LocationKey become members
 * such as NetworkNum or NodeKey. New methods insert a row and then set the record from their
 * arguments and the key that Insert returns. Devices and the rows tied to them are named by
 * network, node and point, which joins with DeviceLocations and MatrixDevice turn into keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common.Db;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common
{
    /// <summary>
    /// The system database, Matrix.mdb of a system folder: an SQLite file whose tables and fields
    /// keep the names that the suite's SQL uses (Network, BaseGateway, BaseScreen, DeviceLocations,
    /// MatrixDevice, Icon, IconScreen ...). New values are passed as parameters.
    /// </summary>
    public sealed partial class MatrixDb : IMatrixDB
    {
        /// <summary>The devices with the network and address of their node.</summary>
        private const string DeviceQuery = "SELECT [MatrixDevice].*, [DeviceLocations].[Net], [DeviceLocations].[Node] FROM [MatrixDevice] INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MatrixDevice].[LocationKey]";

        /// <summary>The device icons with the network, node and point address of their device.</summary>
        private const string DeviceIconQuery = "SELECT [DeviceIcon].[IconKey], [DeviceIcon].[DeviceKey], [Net], [Node], [Point] FROM ([DeviceIcon] INNER JOIN [MatrixDevice] ON [MatrixDevice].[DeviceKey] = [DeviceIcon].[DeviceKey]) INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MatrixDevice].[LocationKey]";

        /// <summary>The device links with the network, node and point address of their device.</summary>
        private const string DeviceLinkQuery = "SELECT [MatrixDeviceLinks].*, [Net], [Node], [Point] FROM ([MatrixDeviceLinks] INNER JOIN [MatrixDevice] ON [MatrixDevice].[DeviceKey] = [MatrixDeviceLinks].[DeviceKey]) INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MatrixDevice].[LocationKey]";

        /// <summary>The node that stands for the smoke control system on the site network: node 0, which no panel has.</summary>
        public const string SmokeControlNodeAddress = "N000";

        /// <summary>The description that node is given.</summary>
        public const string SmokeControlNodeDescription = "Smoke Control";

        /// <summary>
        /// The status classes (StatusClassNum) of a device in no off-normal state and of a trouble.
        /// </summary>
        public const int NormalStatusClassId = 0;

        public const int TroubleStatusClassId = 8;

        /// <summary>
        /// Each instance owns one DaoDatabase for the file, and every method of the instance goes
        /// through it until Dispose releases it. The file's tables are not checked here: Create
        /// builds them, and MatrixDBVersion.Verify tells whether a file is current.
        /// </summary>
        public MatrixDb(string filePath)
        {
            Database = new DaoDatabase(filePath, MatDBPwd);
        }

        /// <summary>
        /// The configured database password. SQLite has no password, so the wrappers accept it and
        /// ignore it.
        /// </summary>
        public static string MatDBPwd => DecryptConfiguration.Decrypt("matrixDbPw");

        /// <summary>
        /// Private, so callers reach the file only through the IMatrixDB methods and never run SQL
        /// of their own on it.
        /// </summary>
        private DaoDatabase Database { get; }

        /// <summary>
        /// Makes the Matrix.mdb of a new system: creates the file with every table, the site
        /// network (1), the home screen and the current version. On an existing file it adds only
        /// the tables and fields that are missing, and sets the version.
        /// </summary>
        public static void Create(string filePath)
        {
            // The two flags go to DaoDatabase as given. The using block disposes the database when
            // Create returns or throws.
            using (var database = new DaoDatabase(filePath, MatDBPwd, false, true))
            {
                // Apply comes first, so the counts and inserts below find the Network, BaseScreen
                // and Version tables whether the file is new or older.
                Apply(database, GetSchema());

                // The count is matched as a long, and only a count of 0 adds network 1 named Site.
                // Running Create again therefore keeps whatever network 1 has become. A result of
                // any other type also skips the insert.
                if (database.ExecuteScalar("SELECT COUNT(*) FROM [Network] WHERE [NetworkKey] = 1") is long networks && networks == 0)
                    database.ExecuteNonQuery("INSERT INTO [Network] ([NetworkKey], [Description], [AppType]) VALUES (1, @p0, 0)", "Site");
                // The same test guards the home screen. It gets the fixed key and parent from
                // DbScreen, building 0, and an empty background and auto id; no ScreenOrder is
                // given.
                if (database.ExecuteScalar("SELECT COUNT(*) FROM [BaseScreen] WHERE [ScreenKey] = @p0", DbScreen.HomeScreenId) is long screens && screens == 0)
                    database.ExecuteNonQuery("INSERT INTO [BaseScreen] ([ScreenKey], [ParentKey], [BuildingID], [Description], [BackgroundImage], [AutoId]) VALUES (@p0, @p1, 0, @p2, '', '')", DbScreen.HomeScreenId, DbScreen.HomeScreenParentId, "Home");
                // ExecuteNonQuery gives the number of rows changed. On an empty Version table the
                // UPDATE changes 0 rows and the single row is inserted; otherwise every row
                // present is set to MatrixDBVersion.Current.
                if (database.ExecuteNonQuery("UPDATE [Version] SET [VersionNo] = @p0", MatrixDBVersion.Current) == 0)
                    database.ExecuteNonQuery("INSERT INTO [Version] ([VersionNo]) VALUES (@p0)", MatrixDBVersion.Current);
            }
        }

        /// <summary>
        /// The tables and fields that Apply brings the file up to. Key fields are the row keys that
        /// the New methods take from Database.Insert. Tables without one, such as DeviceIcon,
        /// IconScreen, MacroOptions and AudioPoints, have their rows found by combinations of
        /// fields instead, so identical rows there are updated and deleted together.
        /// </summary>
        private static IEnumerable<TableDefinition> GetSchema()
        {
            // One text field, read by MatrixDBVersion.Verify and set by Create.
            yield return Table("Version", Text("VersionNo"));
            // NetworkKey is the network number (DbNetwork.NetworkNum) and AppType its type;
            // network 1 is the site network that Create adds.
            yield return Table("Network", Key("NetworkKey"), Text("Description"), Long("AppType"));
            yield return Table("BaseGateway", Key("GatewayKey"), Long("NetworkKey"), Text("IPAddress"));
            // ParentKey makes the screens a tree. ScreenOrder is the one-based place among
            // siblings; it is written only by NewScreen and MoveScreen and used only for sorting.
            yield return Table("BaseScreen", Key("ScreenKey"), Long("ParentKey"), Long("BuildingID"), Text("Description"), Text("BackgroundImage"), Text("AutoId"), Long("ScreenOrder"));
            yield return Table("ScreenProperty", Key("ScreenPropertyKey"), Long("ScreenKey"), Text("PropertyName"), Memo("PropertyValue"));
            yield return Table("ScreenLink", Key("ScreenLinkKey"), Long("ScreenKey"), Text("LinkedFile"));
            // The nodes: Net is the network number, Node the address text, and LocationKey the key
            // that MatrixDevice and MonitoringAssignments point to.
            yield return Table("DeviceLocations", Key("LocationKey"), Long("Net"), Text("Node"), Text("Description"), Long("NodeType"));
            // A device holds no network or node of its own; DeviceQuery gets them through
            // LocationKey. Point is the device's address on the node.
            yield return Table("MatrixDevice", Key("DeviceKey"), Long("LocationKey"), Text("Point"), Text("Description"), Long("DeviceType"), Long("AutoNavigate"), Text("PointAlias"), Long("SCSWeeklyTestTimeOut"));
            // FilePath is read into DbIcon.IconPath. The other Long fields hold the keys that
            // NewIcon and WriteIcon store from the record.
            yield return Table("Icon", Key("IconKey"), Text("FilePath"), Text("Caption"), Long("ChemicalKey"), Long("ScreenKey"), Long("MacroKey"), Long("AudioGroupKey"), Long("SmokeControlOperationId"), Long("ScreenPropertyScreenKey"));
            yield return Table("DeviceIcon", Long("IconKey"), Long("DeviceKey"));
            yield return Table("IconProperty", Key("IconPropertyKey"), Long("IconKey"), Text("PropertyName"), Memo("PropertyValue"));
            // One row per icon per screen, holding its position and size; the pair of IconKey and
            // ScreenKey picks the row.
            yield return Table("IconScreen", Long("IconKey"), Long("ScreenKey"), Double("IconLeft"), Double("IconTop"), Double("IconWidth"), Double("IconHeight"));
            yield return Table("IconScreenProperty", Long("IconKey"), Long("ScreenPropertyKey"));
            yield return Table("IconLink", Key("IconLinkKey"), Long("IconKey"), Long("LinkType"), Text("LinkedFile"));
            // No key: these rows are only inserted and read as a whole list, told apart by device,
            // status class and link type.
            yield return Table("MatrixDeviceLinks", Long("DeviceKey"), Long("StatusClass"), Long("LinkType"), Text("LinkedFile"), YesNo("PlayOnAlarm"));
            // One image per icon and status class, read back as DbIconImage with IconPath as
            // FileName.
            yield return Table("IconStatusClass", Long("IconKey"), Long("StatusClassNum"), Text("IconPath"));
            yield return Table("Chemical", Key("ChemicalKey"), Text("Name"), Long("HealthHazard"), Long("Flammability"), Long("Reactivity"), Text("File"), Text("CustomSpecialHazard"),
                YesNo("AvoidWater"), YesNo("IsOxidizer"), YesNo("IsSimpleAsphyxiant"), YesNo("IsCorrosive"), YesNo("IsPoisonous"), YesNo("IsCryogenic"), YesNo("IsRadioactive"), YesNo("IsAcid"), YesNo("IsAlkaline"), YesNo("IsCombustionToxic"));
            yield return Table("DefaultDeviceIcon", Long("DeviceTypeKey"), Text("IconPath"));
            yield return Table("Macros", Key("MacroKey"), Text("Description"), YesNo("RequireConfirmation"), Long("MultiFunctionAction"), Text("MacroGroup"));
            yield return Table("MacroOptions", Long("MacroKey"), Long("DeviceKey"), Long("Action"));
            yield return Table("AudioGroups", Key("AudioGroupKey"), Text("Name"), Long("Type"), Long("Input"));
            yield return Table("AudioPoints", Long("AudioGroupKey"), Long("LinkType"), Text("LinkKey"), Long("ZoneNum"));
            // Input is the input number set by the caller, not generated. It serves as the row's
            // key in WriteDvcInput and DeleteDvcInput.
            yield return Table("DvcInputs", Long("Input"), Text("Description"), Long("Priority"), Long("InputType"));
            yield return Table("OutputAppliance", Key("OutputKey"), Text("Description"), Text("IPAddress"), Long("AType"));
            // StatusClass is the class number, with no generated key and no New method here.
            // Position and Allowed are neither read nor written by this class. Allowed alone is
            // declared directly, with DefaultValue true.
            yield return Table("StatusClass", Long("StatusClass"), Text("Description"), Long("NumDescription"), Long("IconColor"), Text("WaveFile"), YesNo("HasSound"), YesNo("Visible"),
                Long("Position"), new FieldDefinition("Allowed", FieldTypeDefinition.YESNO, false) { DefaultValue = true });
            yield return Table("ControlProfiles", Key("ControlProfileKey"), Text("Description"));
            yield return Table("ControlProfileNodes", Long("ControlProfileKey"), Long("Net"), Text("Node"));
            yield return Table("MonitoringProfiles", Key("ProfileKey"), Text("Name"));
            // LocationKey names the node; NewMonitoringProfileStatusAssignment stores 0 there for
            // an assignment of a status alone.
            yield return Table("MonitoringAssignments", Long("ProfileKey"), Long("LocationKey"), Long("Status"));
            yield return Table("Users", Key("UserKey"), Text("FirstName"), Long("PasswordAlgorithm"), Text("PasswordHash"), Long("MonitoringProfileKey"), Long("ControlProfileKey"), Long("SecurityOptions"));
            yield return Table("BuildingDetails", Key("ID"), Text("Description"), Long("FloorCount"), Long("BasementCount"));
            yield return Table("FloorMapping", Key("ID"), Long("BuildingID"), Text("Description"), Long("FloorLevel"));
            yield return Table("BuildingSchematicsLayout", Key("ID"), Long("BuildingID"), Long("ColumnNumber"), Text("ColumnName"), Long("ColumnType"));
            // DeviceID is given by the caller; SmokeControlDeviceNew stores ZoneID as 0.
            yield return Table("SmokeControlDevice", Long("DeviceID"), Long("FloorID"), Long("FloorAreaID"), Long("ZoneID"));
            yield return Table("SmokeControlDeviceTimeOut", Long("DeviceID"), Long("SCSTimeOut"), Text("Expiry"));
            yield return Table("SmokeControlDeviceCommand", Long("DeviceID"), Long("LastCommand"), Text("LastCommandTime"));
            // There is no New method for this table here: its rows are only read and rewritten.
            yield return Table("SmokeControlWidgetConfiguration", Key("Id"), Text("Description"), Long("ResId"), Long("DeviceType"),
                Text("OnLEDText"), Long("OnLEDColor"), Text("OffLEDText"), Long("OffLEDColor"), Text("NormalLEDText"), Long("NormalLEDColor"),
                Text("FaultLEDText"), Long("FaultLEDColor"), Text("Switch4LEDText"), Long("Switch4LEDColor"),
                Text("AutoButtonText"), Text("OnButtonText"), Text("OffButtonText"), Text("Switch4ButtonText"));
            // ZoneID is the key that SmokeControlZoneNew takes from Insert.
            yield return Table("SmokeControlZone", Key("ZoneID"), Long("ScreenID"), Long("ObjectID"), Long("Color"), Long("Pattern"));
        }

        #region Networks and gateways

        /// <summary>
        /// All networks in key order, copied out before the recordset closes.
        /// </summary>
        public MatrixDBList<DbNetwork> GetNetworkList() => ReadList(ReadNetwork, "SELECT * FROM [Network] ORDER BY [NetworkKey]");

        public bool GetNetworkByKey(ref DbNetwork network, string key)
        {
            // The key is compared as given, the form that GetNetworkKey makes from the number.
            // When no row matches, the record stays unchanged and the result is false.
            return Read(ref network, ReadNetwork, "SELECT * FROM [Network] WHERE [NetworkKey] = @p0", key);
        }

        /// <summary>A network's key is its number.</summary>
        public string GetNetworkKey(ref DbNetwork network) => ToKey(network.NetworkNum);

        /// <summary>
        /// Only the number, description and type are set; any other member of the record keeps the
        /// value it had.
        /// </summary>
        public bool NewNetwork(ref DbNetwork network, string description, int networkType)
        {
            // Insert's result is the new row's key, which is the network number, so the database
            // picks it.
            network.NetworkNum = Database.Insert("INSERT INTO [Network] ([Description], [AppType]) VALUES (@p0, @p1)", description, networkType);
            network.Description = description;
            network.NetworkType = networkType;
            return true;
        }

        public MatrixDBList<DbGateway> GetGatewayList(int networkNum)
        {
            // The gateways of one network, in key order; an unknown network gives an empty list.
            return ReadList(ReadGateway, "SELECT * FROM [BaseGateway] WHERE [NetworkKey] = @p0 ORDER BY [GatewayKey]", networkNum);
        }

        public bool GetGateway(ref DbGateway gateway, int networkNum, string ipAddress)
        {
            // Network and IP address together find the gateway; with several matches, the first
            // returned row fills the record.
            return Read(ref gateway, ReadGateway, "SELECT * FROM [BaseGateway] WHERE [NetworkKey] = @p0 AND [IPAddress] = @p1", networkNum, ipAddress);
        }

        public bool NewGateway(ref DbGateway gateway, int networkNum, string ipAddress)
        {
            // The network is not checked, so a gateway can be stored under a number that has no
            // Network row.
            gateway.GatewayKey = Database.Insert("INSERT INTO [BaseGateway] ([NetworkKey], [IPAddress]) VALUES (@p0, @p1)", networkNum, ipAddress);
            gateway.NetworkNum = networkNum;
            gateway.IPAddress = ipAddress;
            return true;
        }

        /// <summary>
        /// Field and member names differ: NetworkKey becomes NetworkNum and AppType becomes
        /// NetworkType. WriteNetwork and NewNetwork use the same mapping, so a change must reach
        /// all three.
        /// </summary>
        private static DbNetwork ReadNetwork(IRecordset rs) => new DbNetwork
        {
            NetworkNum = (int)rs["NetworkKey"],
            Description = (string)rs["Description"],
            NetworkType = (int)rs["AppType"]
        };

        /// <summary>
        /// The gateway's NetworkKey becomes NetworkNum, the same number as the network's key.
        /// </summary>
        private static DbGateway ReadGateway(IRecordset rs) => new DbGateway
        {
            GatewayKey = (int)rs["GatewayKey"],
            NetworkNum = (int)rs["NetworkKey"],
            IPAddress = (string)rs["IPAddress"]
        };

        #endregion

        #region Screens

        /// <summary>
        /// Every screen in key order, whatever its parent and its place among its siblings.
        /// </summary>
        public MatrixDBList<DbScreen> GetScreenList() => ReadList(ReadScreen, "SELECT * FROM [BaseScreen] ORDER BY [ScreenKey]");

        /// <summary>The children of the screen in their order; those of HomeScreenParentId are the home screen.</summary>
        public ScreenMatrixDBList GetScreenList(int parentKey)
        {
            // ScreenOrder sorts first and ScreenKey breaks ties, so siblings with the same order
            // number keep the order in which they were created.
            return new ScreenMatrixDBList(ReadList(ReadScreen, "SELECT * FROM [BaseScreen] WHERE [ParentKey] = @p0 ORDER BY [ScreenOrder], [ScreenKey]", parentKey));
        }

        public bool GetScreen(ref DbScreen screen, int screenKey)
        {
            return Read(ref screen, ReadScreen, "SELECT * FROM [BaseScreen] WHERE [ScreenKey] = @p0", screenKey);
        }

        /// <summary>The new screen comes last among the parent's children.</summary>
        public bool NewScreen(ref DbScreen screen, int parentKey, int buildingID, string description, string backgroundImage, string autoId)
        {
            // The subquery gives the next place under the parent. With siblings at orders 1, 2 and
            // 5 the new screen gets 6; with no siblings it gets 1. The subquery reads the rows
            // present before this insert.
            screen.ScreenKey = Database.Insert(
                "INSERT INTO [BaseScreen] ([ParentKey], [BuildingID], [Description], [BackgroundImage], [AutoId], [ScreenOrder]) VALUES (@p0, @p1, @p2, @p3, @p4, (SELECT COALESCE(MAX([ScreenOrder]), 0) + 1 FROM [BaseScreen] WHERE [ParentKey] = @p0))",
                parentKey, buildingID, description, backgroundImage, autoId);
            // ScreenOrder is not part of the record; it shows only in the order of
            // GetScreenList(parentKey).
            screen.ParentKey = parentKey;
            screen.BuildingID = buildingID;
            screen.Description = description;
            screen.BackgroundImage = backgroundImage;
            screen.AutoId = autoId;
            return true;
        }

        public bool WriteScreen(ref DbScreen screen)
        {
            // ParentKey is written but ScreenOrder is not. A screen given a new parent here keeps
            // its old order number among its new siblings, whereas MoveScreen renumbers them.
            return Database.ExecuteNonQuery(
                "UPDATE [BaseScreen] SET [ParentKey] = @p1, [BuildingID] = @p2, [Description] = @p3, [BackgroundImage] = @p4, [AutoId] = @p5 WHERE [ScreenKey] = @p0",
                screen.ScreenKey, screen.ParentKey, screen.BuildingID, screen.Description, screen.BackgroundImage, screen.AutoId) > 0;
        }

        /// <summary>
        /// Example: under parent 7, screens A, B and C hold orders 1, 2 and 3, and X is moved there
        /// to position 2. The keys become A, X, B, C and are stored with orders 1, 2, 3 and 4. The
        /// screens left under X's former parent keep their numbers, gap included, which sorting
        /// still handles.
        /// </summary>
        public bool MoveScreen(DbScreen screen, int parentKey, int position)
        {
            // The moved screen is left out of its target siblings, so a move within the same
            // parent does not list it twice.
            var keys = ReadList(rs => (int)rs["ScreenKey"], "SELECT [ScreenKey] FROM [BaseScreen] WHERE [ParentKey] = @p0 AND [ScreenKey] <> @p1 ORDER BY [ScreenOrder], [ScreenKey]", parentKey, screen.ScreenKey).ToList();
            // The one-based position becomes the index position - 1 in the sibling list.
            keys.InsertSafe(position - 1, screen.ScreenKey);
            // The parent changes before any renumbering. When no row has the screen's key, the
            // result is false and no sibling is touched.
            if (Database.ExecuteNonQuery("UPDATE [BaseScreen] SET [ParentKey] = @p1 WHERE [ScreenKey] = @p0", screen.ScreenKey, parentKey) == 0)
                return false;
            // Every sibling, the moved one included, is rewritten with its list index plus one,
            // using one UPDATE per screen.
            for (var i = 0; i < keys.Count; i++)
                Database.ExecuteNonQuery("UPDATE [BaseScreen] SET [ScreenOrder] = @p1 WHERE [ScreenKey] = @p0", keys[i], i + 1);
            return true;
        }

        /// <summary>
        /// Children are deleted first, depth first, so a whole subtree goes with its root.
        /// </summary>
        public bool DeleteScreen(DbScreen screen)
        {
            // The children are read into a list before any of them is deleted, and the using block
            // disposes the list afterwards.
            using (var children = GetScreenList(screen.ScreenKey))
            {
                foreach (var child in children)
                    DeleteScreen(child);
            }
            // The icon uses of the screen's properties go before the properties themselves. The
            // subquery finds them through ScreenProperty rows, which the next step deletes.
            Database.ExecuteNonQuery("DELETE FROM [IconScreenProperty] WHERE [ScreenPropertyKey] IN (SELECT [ScreenPropertyKey] FROM [ScreenProperty] WHERE [ScreenKey] = @p0)", screen.ScreenKey);
            // The table names are fixed here; only the screen key is a parameter.
            foreach (var table in new[] { "ScreenProperty", "ScreenLink", "IconScreen" })
            {
                Database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [ScreenKey] = @p0", screen.ScreenKey);
            }
            // The navigation icons that open the screen go with it: no link is left to a missing screen.
            foreach (var iconKey in ReadList(rs => (int)rs["IconKey"], "SELECT [IconKey] FROM [Icon] WHERE [ScreenKey] = @p0", screen.ScreenKey).ToList())
            {
                // DeleteIcon reads only IconKey, so a record holding just the key is enough.
                var icon = new DbIcon { IconKey = iconKey };
                DeleteIcon(ref icon);
            }
            // The result tells only whether the screen row itself existed; the dependent deletes
            // above run either way.
            return Database.ExecuteNonQuery("DELETE FROM [BaseScreen] WHERE [ScreenKey] = @p0", screen.ScreenKey) > 0;
        }

        public MatrixDBList<DbScreenProperty> GetScreenPropertyList(int screenKey)
        {
            return ReadList(ReadScreenProperty, "SELECT * FROM [ScreenProperty] WHERE [ScreenKey] = @p0 ORDER BY [ScreenPropertyKey]", screenKey);
        }

        public bool GetScreenProperty(ref DbScreenProperty property, int screenPropertyKey)
        {
            return Read(ref property, ReadScreenProperty, "SELECT * FROM [ScreenProperty] WHERE [ScreenPropertyKey] = @p0", screenPropertyKey);
        }

        public bool NewScreenProperty(ref DbScreenProperty property, string name, string value, int screenKey)
        {
            // Insert's result is the new property's key; no icon shows the property yet.
            property.ScreenPropertyKey = Database.Insert("INSERT INTO [ScreenProperty] ([ScreenKey], [PropertyName], [PropertyValue]) VALUES (@p0, @p1, @p2)", screenKey, name, value);
            property.ScreenKey = screenKey;
            property.PropertyName = name;
            property.PropertyValue = value;
            return true;
        }

        public bool WriteScreenProperty(ref DbScreenProperty property)
        {
            // ScreenKey is written too, so this can move a property to another screen; its
            // IconScreenProperty rows keep pointing at it.
            return Database.ExecuteNonQuery(
                "UPDATE [ScreenProperty] SET [ScreenKey] = @p1, [PropertyName] = @p2, [PropertyValue] = @p3 WHERE [ScreenPropertyKey] = @p0",
                property.ScreenPropertyKey, property.ScreenKey, property.PropertyName, property.PropertyValue) > 0;
        }

        /// <summary>Also removes the property from the icons that show it.</summary>
        public bool DeleteScreenProperty(ref DbScreenProperty property)
        {
            // Icon uses go first, so none is left pointing at a deleted property.
            Database.ExecuteNonQuery("DELETE FROM [IconScreenProperty] WHERE [ScreenPropertyKey] = @p0", property.ScreenPropertyKey);
            return Database.ExecuteNonQuery("DELETE FROM [ScreenProperty] WHERE [ScreenPropertyKey] = @p0", property.ScreenPropertyKey) > 0;
        }

        public MatrixDBList<DbScreenLink> GetScreenLinkList(int screenKey)
        {
            return ReadList(ReadScreenLink, "SELECT * FROM [ScreenLink] WHERE [ScreenKey] = @p0 ORDER BY [ScreenLinkKey]", screenKey);
        }

        public bool GetScreenLink(ref DbScreenLink link, int screenLinkKey)
        {
            return Read(ref link, ReadScreenLink, "SELECT * FROM [ScreenLink] WHERE [ScreenLinkKey] = @p0", screenLinkKey);
        }

        public bool NewScreenLink(ref DbScreenLink link, int screenKey, string fileName)
        {
            // Insert's result is the new link's key; the file name is stored in LinkedFile.
            link.ScreenLinkKey = Database.Insert("INSERT INTO [ScreenLink] ([ScreenKey], [LinkedFile]) VALUES (@p0, @p1)", screenKey, fileName);
            link.ScreenKey = screenKey;
            link.FileName = fileName;
            return true;
        }

        public bool WriteScreenLink(ref DbScreenLink link)
        {
            // The record's FileName is stored in LinkedFile, and ScreenKey can move the link to
            // another screen.
            return Database.ExecuteNonQuery("UPDATE [ScreenLink] SET [ScreenKey] = @p1, [LinkedFile] = @p2 WHERE [ScreenLinkKey] = @p0", link.ScreenLinkKey, link.ScreenKey, link.FileName) > 0;
        }

        public bool DeleteScreenLink(ref DbScreenLink link)
        {
            return Database.ExecuteNonQuery("DELETE FROM [ScreenLink] WHERE [ScreenLinkKey] = @p0", link.ScreenLinkKey) > 0;
        }

        /// <summary>
        /// ScreenOrder is not read; the place among siblings shows only in the order of
        /// GetScreenList(parentKey).
        /// </summary>
        private static DbScreen ReadScreen(IRecordset rs) => new DbScreen
        {
            ScreenKey = (int)rs["ScreenKey"],
            ParentKey = (int)rs["ParentKey"],
            BuildingID = (int)rs["BuildingID"],
            Description = (string)rs["Description"],
            BackgroundImage = (string)rs["BackgroundImage"],
            AutoId = (string)rs["AutoId"]
        };

        private static DbScreenProperty ReadScreenProperty(IRecordset rs) => new DbScreenProperty
        {
            ScreenPropertyKey = (int)rs["ScreenPropertyKey"],
            ScreenKey = (int)rs["ScreenKey"],
            PropertyName = (string)rs["PropertyName"],
            PropertyValue = (string)rs["PropertyValue"]
        };

        /// <summary>
        /// LinkedFile becomes the record's FileName; the list of every screen's links is read
        /// through this method too.
        /// </summary>
        private static DbScreenLink ReadScreenLink(IRecordset rs) => new DbScreenLink
        {
            ScreenLinkKey = (int)rs["ScreenLinkKey"],
            ScreenKey = (int)rs["ScreenKey"],
            FileName = (string)rs["LinkedFile"]
        };

        #endregion

        #region Nodes and devices

        public MatrixDBList<DbNode> GetNodeList(int networkNum)
        {
            // The nodes of one network, in key order.
            return ReadList(ReadNode, "SELECT * FROM [DeviceLocations] WHERE [Net] = @p0 ORDER BY [LocationKey]", networkNum);
        }

        public bool GetNode(ref DbNode node, int networkNum, string address)
        {
            // A node is named by its network number and address text; the first matching row fills
            // the record.
            return Read(ref node, ReadNode, "SELECT * FROM [DeviceLocations] WHERE [Net] = @p0 AND [Node] = @p1", networkNum, address);
        }

        public bool GetNodeByKey(ref DbNode node, string key)
        {
            // The key is LocationKey as text, the form that GetNodeKey gives.
            return Read(ref node, ReadNode, "SELECT * FROM [DeviceLocations] WHERE [LocationKey] = @p0", key);
        }

        /// <summary>The key of the node with the record's network and address in this database, or null.</summary>
        public string GetNodeKey(ref DbNode node)
        {
            // A scratch record, so the caller's record is only read, never overwritten.
            var row = default(DbNode);
            // The record's own NodeKey is ignored and only network and address count. A record
            // from another database therefore yields this database's key for the same node.
            return GetNode(ref row, node.NetworkNum, node.Address) ? ToKey(row.NodeKey) : null;
        }

        public bool NewNode(ref DbNode node, int networkNum, string address, string description, int nodeType)
        {
            // There is no check for an existing node with the same network and address; with two
            // of them, GetNode finds only one.
            node.NodeKey = Database.Insert("INSERT INTO [DeviceLocations] ([Net], [Node], [Description], [NodeType]) VALUES (@p0, @p1, @p2, @p3)", networkNum, address, description, nodeType);
            node.NetworkNum = networkNum;
            node.Address = address;
            node.Description = description;
            node.NodeType = nodeType;
            return true;
        }

        public bool DeleteNode(ref DbNode node)
        {
            // Only the DeviceLocations row goes. Devices that point to it drop out of every
            // DeviceQuery read, since that query joins on LocationKey.
            return Database.ExecuteNonQuery("DELETE FROM [DeviceLocations] WHERE [Net] = @p0 AND [Node] = @p1", node.NetworkNum, node.Address) > 0;
        }

        /// <summary>
        /// The inner join leaves out any device whose LocationKey names no node.
        /// </summary>
        public MatrixDBList<DbDevice> GetDeviceList() => ReadList(ReadDevice, DeviceQuery + " ORDER BY [DeviceKey]");

        public MatrixDBList<DbDevice> GetDeviceListByLocation(int networkNum, string nodeAddress)
        {
            // The devices of one node, named by network and node address, in key order.
            return ReadList(ReadDevice, DeviceQuery + " WHERE [Net] = @p0 AND [Node] = @p1 ORDER BY [DeviceKey]", networkNum, nodeAddress);
        }

        public bool GetDevice(ref DbDevice device, int networkNum, string nodeAddress, string address)
        {
            // Network, node address and point address together name one device; the first match
            // fills the record.
            return Read(ref device, ReadDevice, DeviceQuery + " WHERE [Net] = @p0 AND [Node] = @p1 AND [Point] = @p2", networkNum, nodeAddress, address);
        }

        public bool GetDeviceByKey(ref DbDevice device, string key)
        {
            // The key is DeviceKey as text.
            return Read(ref device, ReadDevice, DeviceQuery + " WHERE [DeviceKey] = @p0", key);
        }

        /// <summary>The key of the device with the record's network, node and address in this database, else the record's own (0 for none).</summary>
        public string GetDeviceKey(ref DbDevice device)
        {
            // A scratch record, so the caller's record is only read.
            var row = default(DbDevice);
            // Example: take a record with DeviceKey 12 whose network, node and point are found
            // here as key 40; the result is "40". If they are not found the result is "12", and an
            // empty record gives "0".
            return GetDevice(ref row, device.NetworkNum, device.NodeAddress, device.Address) ? ToKey(row.DeviceKey) : ToKey(device.DeviceKey);
        }

        /// <summary>The device's node must exist; without it nothing is added.</summary>
        public bool NewDevice(ref DbDevice device, int networkNum, string nodeAddress, string address, string description, int deviceType, int autoNavigate, string pointAlias)
        {
            var node = default(DbNode);
            // The node's LocationKey is what MatrixDevice stores. A missing node returns false and
            // leaves the record untouched.
            if (!GetNode(ref node, networkNum, nodeAddress))
                return false;

            // The insert sets neither SCSWeeklyTestTimeOut nor any field other than these six.
            device.DeviceKey = Database.Insert(
                "INSERT INTO [MatrixDevice] ([LocationKey], [Point], [Description], [DeviceType], [AutoNavigate], [PointAlias]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                node.NodeKey, address, description, deviceType, autoNavigate, pointAlias);
            // The record is filled from the arguments and the node that was found, not read back
            // from the row.
            device.NodeKey = node.NodeKey;
            device.NetworkNum = networkNum;
            device.NodeAddress = nodeAddress;
            device.Address = address;
            device.Description = description;
            device.DeviceType = deviceType;
            device.AutoNavigate = autoNavigate;
            device.PointAlias = pointAlias;
            return true;
        }

        /// <summary>Moves the device to another node, which must exist, under a new address.</summary>
        public bool MoveDeviceNode(ref DbDevice device, int networkNum, string nodeAddress, string address)
        {
            var node = default(DbNode);
            // The || stops at a missing node, so no UPDATE runs; an unknown DeviceKey makes the
            // UPDATE change 0 rows. Either way the record stays as it was.
            if (!GetNode(ref node, networkNum, nodeAddress)
                || Database.ExecuteNonQuery("UPDATE [MatrixDevice] SET [LocationKey] = @p1, [Point] = @p2 WHERE [DeviceKey] = @p0", device.DeviceKey, node.NodeKey, address) == 0)
                return false;

            // The record follows the row only after the update succeeded.
            device.NodeKey = node.NodeKey;
            device.NetworkNum = networkNum;
            device.NodeAddress = nodeAddress;
            device.Address = address;
            return true;
        }

        /// <summary>Writes the description, type, navigation and alias; MoveDeviceNode changes the address.</summary>
        public bool WriteDevice(ref DbDevice device)
        {
            // The device's key picks the row; LocationKey and Point are left alone.
            return Database.ExecuteNonQuery(
                "UPDATE [MatrixDevice] SET [Description] = @p1, [DeviceType] = @p2, [AutoNavigate] = @p3, [PointAlias] = @p4 WHERE [DeviceKey] = @p0",
                device.DeviceKey, device.Description, device.DeviceType, device.AutoNavigate, device.PointAlias) > 0;
        }

        public bool DeleteDevice(ref DbDevice device)
        {
            // Dependent rows in these fixed tables go first, matched by DeviceKey.
            foreach (var table in new[] { "DeviceIcon", "MatrixDeviceLinks", "MacroOptions" })
            {
                Database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [DeviceKey] = @p0", device.DeviceKey);
            }
            // True only when the device row itself existed.
            return Database.ExecuteNonQuery("DELETE FROM [MatrixDevice] WHERE [DeviceKey] = @p0", device.DeviceKey) > 0;
        }

        /// <summary>
        /// Field names differ from members: LocationKey is NodeKey, Net is NetworkNum and Node is
        /// Address.
        /// </summary>
        private static DbNode ReadNode(IRecordset rs) => new DbNode
        {
            NodeKey = (int)rs["LocationKey"],
            NetworkNum = (int)rs["Net"],
            Address = (string)rs["Node"],
            Description = (string)rs["Description"],
            NodeType = (int)rs["NodeType"]
        };

        /// <summary>
        /// Net and Node are not MatrixDevice fields; they come from the join in DeviceQuery, so
        /// this reader fits only rows of that query.
        /// </summary>
        private static DbDevice ReadDevice(IRecordset rs) => new DbDevice
        {
            DeviceKey = (int)rs["DeviceKey"],
            NodeKey = (int)rs["LocationKey"],
            NetworkNum = (int)rs["Net"],
            NodeAddress = (string)rs["Node"],
            Address = (string)rs["Point"],
            Description = (string)rs["Description"],
            DeviceType = (int)rs["DeviceType"],
            AutoNavigate = (int)rs["AutoNavigate"],
            PointAlias = (string)rs["PointAlias"],
            SCSWeeklyTestTimeOut = (int)rs["SCSWeeklyTestTimeOut"]
        };

        #endregion

        #region Icons

        /// <summary>
        /// Every icon in key order, wrapped in the typed list.
        /// </summary>
        public IconMatrixDBList GetIconList() => new IconMatrixDBList(ReadList(ReadIcon, "SELECT * FROM [Icon] ORDER BY [IconKey]"));

        public bool GetIcon(ref DbIcon icon, int iconKey)
        {
            return Read(ref icon, ReadIcon, "SELECT * FROM [Icon] WHERE [IconKey] = @p0", iconKey);
        }

        public bool NewIcon(ref DbIcon icon, string iconPath, string caption, int chemicalKey, int screenKey, int macroKey, int audioGroupKey, int smokeControlOperationId, int screenPropertyScreenKey)
        {
            // A new record replaces the caller's, so nothing left in it survives; the key is set
            // once the row exists.
            icon = new DbIcon
            {
                IconPath = iconPath,
                Caption = caption,
                ChemicalKey = chemicalKey,
                ScreenKey = screenKey,
                MacroKey = macroKey,
                AudioGroupKey = audioGroupKey,
                SmokeControlOperationId = smokeControlOperationId,
                ScreenPropertyScreenKey = screenPropertyScreenKey
            };
            // FilePath takes iconPath. The key arguments are stored as given, without checking
            // that the chemical, screen or macro exists.
            icon.IconKey = Database.Insert(
                "INSERT INTO [Icon] ([FilePath], [Caption], [ChemicalKey], [ScreenKey], [MacroKey], [AudioGroupKey], [SmokeControlOperationId], [ScreenPropertyScreenKey]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                iconPath, caption, chemicalKey, screenKey, macroKey, audioGroupKey, smokeControlOperationId, screenPropertyScreenKey);
            return true;
        }

        public bool WriteIcon(ref DbIcon icon)
        {
            // Every stored field of the icon is rewritten from the record, keyed by IconKey.
            return Database.ExecuteNonQuery(
                "UPDATE [Icon] SET [FilePath] = @p1, [Caption] = @p2, [ChemicalKey] = @p3, [ScreenKey] = @p4, [MacroKey] = @p5, [AudioGroupKey] = @p6, [SmokeControlOperationId] = @p7, [ScreenPropertyScreenKey] = @p8 WHERE [IconKey] = @p0",
                icon.IconKey, icon.IconPath, icon.Caption, icon.ChemicalKey, icon.ScreenKey, icon.MacroKey, icon.AudioGroupKey, icon.SmokeControlOperationId, icon.ScreenPropertyScreenKey) > 0;
        }

        /// <summary>Deletes the icon together with the rows that belong to it.</summary>
        public bool DeleteIcon(ref DbIcon icon)
        {
            // All rows tied to the icon by IconKey in these six tables go before the icon;
            // DeleteScreen relies on this when it removes navigation icons.
            foreach (var table in new[] { "DeviceIcon", "IconProperty", "IconScreen", "IconScreenProperty", "IconLink", "IconStatusClass" })
            {
                Database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [IconKey] = @p0", icon.IconKey);
            }
            // True only when the icon row existed.
            return Database.ExecuteNonQuery("DELETE FROM [Icon] WHERE [IconKey] = @p0", icon.IconKey) > 0;
        }

        /// <summary>
        /// With no ORDER BY, the rows come in whatever order SQLite returns the join. Device icons
        /// whose device or node is missing are left out.
        /// </summary>
        public MatrixDBList<DbDeviceIcon> GetDeviceIconList() => ReadList(ReadDeviceIcon, DeviceIconQuery);

        public DeviceIconMatrixDBList GetDeviceIconListByIcon(int iconKey)
        {
            // Every device that the icon is assigned to, with their addresses.
            return new DeviceIconMatrixDBList(ReadList(ReadDeviceIcon, DeviceIconQuery + " WHERE [DeviceIcon].[IconKey] = @p0", iconKey));
        }

        public DeviceIconMatrixDBList GetDeviceIconListByDevice(int networkNum, string nodeAddress, string pointAddress)
        {
            // Every icon assigned to the device at that network, node and point.
            return new DeviceIconMatrixDBList(ReadList(ReadDeviceIcon, DeviceIconQuery + " WHERE [Net] = @p0 AND [Node] = @p1 AND [Point] = @p2", networkNum, nodeAddress, pointAddress));
        }

        public bool GetDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress)
        {
            // The assignment of this icon to this device, found through the device's address.
            return Read(ref deviceIcon, ReadDeviceIcon, DeviceIconQuery + " WHERE [DeviceIcon].[IconKey] = @p0 AND [Net] = @p1 AND [Node] = @p2 AND [Point] = @p3",
                iconKey, networkNum, nodeAddress, pointAddress);
        }

        /// <summary>The device must exist; without it nothing is added.</summary>
        public bool NewDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress)
        {
            var device = default(DbDevice);
            // The address is turned into a DeviceKey first. A missing device returns false and
            // leaves the record as it was.
            if (!GetDevice(ref device, networkNum, nodeAddress, pointAddress))
                return false;

            // There is no check for an existing pair. The same assignment made twice gives two
            // rows, which DeleteDeviceIcon then removes together.
            Database.ExecuteNonQuery("INSERT INTO [DeviceIcon] ([IconKey], [DeviceKey]) VALUES (@p0, @p1)", iconKey, device.DeviceKey);
            // The record is replaced, not merged.
            deviceIcon = new DbDeviceIcon
            {
                IconKey = iconKey,
                DeviceKey = device.DeviceKey,
                NetworkNum = networkNum,
                NodeAddress = nodeAddress,
                PointAddress = pointAddress
            };
            return true;
        }

        public bool DeleteDeviceIcon(ref DbDeviceIcon deviceIcon)
        {
            // The row is matched by icon key and device key, so the record's NodeAddress and
            // PointAddress are not used.
            return Database.ExecuteNonQuery("DELETE FROM [DeviceIcon] WHERE [IconKey] = @p0 AND [DeviceKey] = @p1", deviceIcon.IconKey, deviceIcon.DeviceKey) > 0;
        }

        /// <summary>
        /// All device links, with no ORDER BY, joined to their device's address.
        /// </summary>
        public MatrixDBList<DbDeviceLink> GetDeviceLinkList() => ReadList(ReadDeviceLink, DeviceLinkQuery);

        /// <summary>The device must exist; without it nothing is added.</summary>
        public bool NewDeviceLink(ref DbDeviceLink link, int networkNum, string nodeAddress, string pointAddress, int statusClassNum, DbIconLinkTypeEnum type, string fileName, bool playOnAlarm)
        {
            var device = default(DbDevice);
            // A missing device returns false and adds nothing.
            if (!GetDevice(ref device, networkNum, nodeAddress, pointAddress))
                return false;

            // The enum goes in as its int value, and playOnAlarm as a bool parameter.
            Database.ExecuteNonQuery(
                "INSERT INTO [MatrixDeviceLinks] ([DeviceKey], [StatusClass], [LinkType], [LinkedFile], [PlayOnAlarm]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                device.DeviceKey, statusClassNum, (int)type, fileName, playOnAlarm);
            // The record names the device by address only; neither it nor the MatrixDeviceLinks
            // row has a key of its own.
            link = new DbDeviceLink
            {
                NetworkNum = networkNum,
                NodeAddress = nodeAddress,
                PointAddress = pointAddress,
                StatusClassNum = statusClassNum,
                Type = type,
                FileName = fileName,
                PlayOnAlarm = playOnAlarm
            };
            return true;
        }

        public MatrixDBList<DbIconProperty> GetIconPropertyList(int iconKey)
        {
            // The properties of one icon, in key order.
            return ReadList(ReadIconProperty, "SELECT * FROM [IconProperty] WHERE [IconKey] = @p0 ORDER BY [IconPropertyKey]", iconKey);
        }

        public bool GetIconProperty(ref DbIconProperty property, int iconPropertyKey)
        {
            return Read(ref property, ReadIconProperty, "SELECT * FROM [IconProperty] WHERE [IconPropertyKey] = @p0", iconPropertyKey);
        }

        public bool NewIconProperty(ref DbIconProperty property, string name, string value, int iconKey)
        {
            // Insert's result is the new property's key.
            property.IconPropertyKey = Database.Insert("INSERT INTO [IconProperty] ([IconKey], [PropertyName], [PropertyValue]) VALUES (@p0, @p1, @p2)", iconKey, name, value);
            property.IconKey = iconKey;
            property.PropertyName = name;
            property.PropertyValue = value;
            return true;
        }

        public bool WriteIconProperty(ref DbIconProperty property)
        {
            // IconKey is written too, so this can move a property to another icon.
            return Database.ExecuteNonQuery(
                "UPDATE [IconProperty] SET [IconKey] = @p1, [PropertyName] = @p2, [PropertyValue] = @p3 WHERE [IconPropertyKey] = @p0",
                property.IconPropertyKey, property.IconKey, property.PropertyName, property.PropertyValue) > 0;
        }

        public bool DeleteIconProperty(ref DbIconProperty property)
        {
            // Only the property row goes; it has no dependent rows.
            return Database.ExecuteNonQuery("DELETE FROM [IconProperty] WHERE [IconPropertyKey] = @p0", property.IconPropertyKey) > 0;
        }

        /// <summary>
        /// Every placement, sorted by icon and then by screen.
        /// </summary>
        public MatrixDBList<DbIconScreen> GetIconScreenList() => ReadList(ReadIconScreen, "SELECT * FROM [IconScreen] ORDER BY [IconKey], [ScreenKey]");

        public MatrixDBList<DbIconScreen> GetIconScreenListByIcon(int iconKey)
        {
            // Every screen the icon is placed on, sorted by screen key.
            return ReadList(ReadIconScreen, "SELECT * FROM [IconScreen] WHERE [IconKey] = @p0 ORDER BY [ScreenKey]", iconKey);
        }

        public bool GetIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey)
        {
            // The icon key and the screen key together pick the placement; the first match fills
            // the record.
            return Read(ref iconScreen, ReadIconScreen, "SELECT * FROM [IconScreen] WHERE [IconKey] = @p0 AND [ScreenKey] = @p1", iconKey, screenKey);
        }

        public bool NewIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey, double height, double width, double top, double left)
        {
            // The arguments arrive as height, width, top, left but are bound in the column order
            // left, top, width, height. Callers must follow the parameter order, not the column
            // order.
            Database.ExecuteNonQuery(
                "INSERT INTO [IconScreen] ([IconKey], [ScreenKey], [IconLeft], [IconTop], [IconWidth], [IconHeight]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                iconKey, screenKey, left, top, width, height);
            // The record is replaced with the stored values.
            iconScreen = new DbIconScreen { IconKey = iconKey, ScreenKey = screenKey, Left = left, Top = top, Width = width, Height = height };
            return true;
        }

        /// <summary>The row is the one of the icon on the screen.</summary>
        public bool WriteIconScreen(ref DbIconScreen iconScreen)
        {
            // Only position and size change; the icon and screen keys pick the row.
            return Database.ExecuteNonQuery(
                "UPDATE [IconScreen] SET [IconLeft] = @p2, [IconTop] = @p3, [IconWidth] = @p4, [IconHeight] = @p5 WHERE [IconKey] = @p0 AND [ScreenKey] = @p1",
                iconScreen.IconKey, iconScreen.ScreenKey, iconScreen.Left, iconScreen.Top, iconScreen.Width, iconScreen.Height) > 0;
        }

        /// <summary>Places the icon on another screen where it stood on this one.</summary>
        public bool MoveIconScreen(ref DbIconScreen iconScreen, int screenKey)
        {
            // The old screen key is @p1 and the new one @p2. Zero rows changed means the icon had
            // no placement on the old screen, and then the record keeps its screen.
            if (Database.ExecuteNonQuery("UPDATE [IconScreen] SET [ScreenKey] = @p2 WHERE [IconKey] = @p0 AND [ScreenKey] = @p1", iconScreen.IconKey, iconScreen.ScreenKey, screenKey) == 0)
                return false;
            iconScreen.ScreenKey = screenKey;
            return true;
        }

        public bool DeleteIconScreen(ref DbIconScreen iconScreen)
        {
            return Database.ExecuteNonQuery("DELETE FROM [IconScreen] WHERE [IconKey] = @p0 AND [ScreenKey] = @p1", iconScreen.IconKey, iconScreen.ScreenKey) > 0;
        }

        public MatrixDBList<DbIconScreenProperty> GetIconScreenPropertyListByIcon(int iconKey)
        {
            // The screen properties that this icon shows, with no ORDER BY.
            return ReadList(ReadIconScreenProperty, "SELECT * FROM [IconScreenProperty] WHERE [IconKey] = @p0", iconKey);
        }

        public bool GetIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey)
        {
            // The pair of keys picks the row.
            return Read(ref property, ReadIconScreenProperty, "SELECT * FROM [IconScreenProperty] WHERE [IconKey] = @p0 AND [ScreenPropertyKey] = @p1", iconKey, screenPropertyKey);
        }

        public bool NewIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey)
        {
            // There is no check that the icon or the property exists, nor for a duplicate pair.
            Database.ExecuteNonQuery("INSERT INTO [IconScreenProperty] ([IconKey], [ScreenPropertyKey]) VALUES (@p0, @p1)", iconKey, screenPropertyKey);
            property = new DbIconScreenProperty { IconKey = iconKey, ScreenPropertyKey = screenPropertyKey };
            return true;
        }

        public bool DeleteIconScreenProperty(ref DbIconScreenProperty property)
        {
            return Database.ExecuteNonQuery("DELETE FROM [IconScreenProperty] WHERE [IconKey] = @p0 AND [ScreenPropertyKey] = @p1", property.IconKey, property.ScreenPropertyKey) > 0;
        }

        public MatrixDBList<DbIconLink> GetIconLinkList(int iconKey)
        {
            // The links of one icon, in key order.
            return ReadList(ReadIconLink, "SELECT * FROM [IconLink] WHERE [IconKey] = @p0 ORDER BY [IconLinkKey]", iconKey);
        }

        public bool GetIconLink(ref DbIconLink link, int iconKey, int type)
        {
            // The icon's link of one type; when there are several, the first row returned fills
            // the record.
            return Read(ref link, ReadIconLink, "SELECT * FROM [IconLink] WHERE [IconKey] = @p0 AND [LinkType] = @p1", iconKey, type);
        }

        public bool NewIconLink(ref DbIconLink link, int iconKey, string fileName, int type)
        {
            // LinkType is stored as the int given, and the record gets it back as the enum.
            link.IconLinkKey = Database.Insert("INSERT INTO [IconLink] ([IconKey], [LinkType], [LinkedFile]) VALUES (@p0, @p1, @p2)", iconKey, type, fileName);
            link.IconKey = iconKey;
            link.FileName = fileName;
            link.Type = (DbIconLinkTypeEnum)type;
            return true;
        }

        public bool WriteIconLink(ref DbIconLink link)
        {
            // IconKey is rewritten too, so a link can move to another icon.
            return Database.ExecuteNonQuery(
                "UPDATE [IconLink] SET [IconKey] = @p1, [LinkType] = @p2, [LinkedFile] = @p3 WHERE [IconLinkKey] = @p0",
                link.IconLinkKey, link.IconKey, link.Type, link.FileName) > 0;
        }

        public bool DeleteIconLink(ref DbIconLink link)
        {
            return Database.ExecuteNonQuery("DELETE FROM [IconLink] WHERE [IconLinkKey] = @p0", link.IconLinkKey) > 0;
        }

        public MatrixDBList<DbIconImage> GetIconImageList(int iconKey)
        {
            // IconPath in IconStatusClass becomes FileName in the record; images come sorted by
            // status class.
            return ReadList(
                rs => new DbIconImage { IconKey = (int)rs["IconKey"], StatusClassNum = (int)rs["StatusClassNum"], FileName = (string)rs["IconPath"] },
                "SELECT * FROM [IconStatusClass] WHERE [IconKey] = @p0 ORDER BY [StatusClassNum]", iconKey);
        }

        public bool NewIconImage(ref DbIconImage image, int iconKey, int statusClassNum, string fileName)
        {
            // There is no check for an image already set for that status class.
            Database.ExecuteNonQuery("INSERT INTO [IconStatusClass] ([IconKey], [StatusClassNum], [IconPath]) VALUES (@p0, @p1, @p2)", iconKey, statusClassNum, fileName);
            image = new DbIconImage { IconKey = iconKey, StatusClassNum = statusClassNum, FileName = fileName };
            return true;
        }

        public MatrixDBList<DbDefaultDeviceIcon> GetDefaultDeviceIconList() => ReadList(ReadDefaultDeviceIcon, "SELECT * FROM [DefaultDeviceIcon] ORDER BY [DeviceTypeKey]");

        public bool GetDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey)
        {
            // DeviceTypeKey is the only identity of a default icon.
            return Read(ref defaultDeviceIcon, ReadDefaultDeviceIcon, "SELECT * FROM [DefaultDeviceIcon] WHERE [DeviceTypeKey] = @p0", deviceTypeKey);
        }

        public bool NewDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey, string iconPath)
        {
            // There is no check for a default already stored for the device type.
            Database.ExecuteNonQuery("INSERT INTO [DefaultDeviceIcon] ([DeviceTypeKey], [IconPath]) VALUES (@p0, @p1)", deviceTypeKey, iconPath);
            defaultDeviceIcon = new DbDefaultDeviceIcon { DeviceTypeKey = deviceTypeKey, IconPath = iconPath };
            return true;
        }

        public bool WriteDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon)
        {
            // Only the path changes; the device type picks the row.
            return Database.ExecuteNonQuery("UPDATE [DefaultDeviceIcon] SET [IconPath] = @p1 WHERE [DeviceTypeKey] = @p0", defaultDeviceIcon.DeviceTypeKey, defaultDeviceIcon.IconPath) > 0;
        }

        public bool DeleteDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon)
        {
            return Database.ExecuteNonQuery("DELETE FROM [DefaultDeviceIcon] WHERE [DeviceTypeKey] = @p0", defaultDeviceIcon.DeviceTypeKey) > 0;
        }

        /// <summary>
        /// FilePath is read into IconPath, the same mapping that NewIcon and WriteIcon use.
        /// </summary>
        private static DbIcon ReadIcon(IRecordset rs) => new DbIcon
        {
            IconKey = (int)rs["IconKey"],
            IconPath = (string)rs["FilePath"],
            Caption = (string)rs["Caption"],
            ChemicalKey = (int)rs["ChemicalKey"],
            ScreenKey = (int)rs["ScreenKey"],
            MacroKey = (int)rs["MacroKey"],
            AudioGroupKey = (int)rs["AudioGroupKey"],
            SmokeControlOperationId = (int)rs["SmokeControlOperationId"],
            ScreenPropertyScreenKey = (int)rs["ScreenPropertyScreenKey"]
        };

        /// <summary>
        /// Net, Node and Point come from the join in DeviceIconQuery.
        /// </summary>
        private static DbDeviceIcon ReadDeviceIcon(IRecordset rs) => new DbDeviceIcon
        {
            IconKey = (int)rs["IconKey"],
            DeviceKey = (int)rs["DeviceKey"],
            NetworkNum = (int)rs["Net"],
            NodeAddress = (string)rs["Node"],
            PointAddress = (string)rs["Point"]
        };

        /// <summary>
        /// Like ReadDeviceIcon, this needs the joined Net, Node and Point. StatusClass becomes
        /// StatusClassNum, and LinkType becomes the enum.
        /// </summary>
        private static DbDeviceLink ReadDeviceLink(IRecordset rs) => new DbDeviceLink
        {
            NetworkNum = (int)rs["Net"],
            NodeAddress = (string)rs["Node"],
            PointAddress = (string)rs["Point"],
            StatusClassNum = (int)rs["StatusClass"],
            Type = (DbIconLinkTypeEnum)(int)rs["LinkType"],
            FileName = (string)rs["LinkedFile"],
            PlayOnAlarm = (bool)rs["PlayOnAlarm"]
        };

        private static DbIconProperty ReadIconProperty(IRecordset rs) => new DbIconProperty
        {
            IconPropertyKey = (int)rs["IconPropertyKey"],
            IconKey = (int)rs["IconKey"],
            PropertyName = (string)rs["PropertyName"],
            PropertyValue = (string)rs["PropertyValue"]
        };

        /// <summary>
        /// The fields carry an Icon prefix that the members drop: IconLeft becomes Left, and so on.
        /// </summary>
        private static DbIconScreen ReadIconScreen(IRecordset rs) => new DbIconScreen
        {
            IconKey = (int)rs["IconKey"],
            ScreenKey = (int)rs["ScreenKey"],
            Left = (double)rs["IconLeft"],
            Top = (double)rs["IconTop"],
            Width = (double)rs["IconWidth"],
            Height = (double)rs["IconHeight"]
        };

        private static DbIconScreenProperty ReadIconScreenProperty(IRecordset rs) => new DbIconScreenProperty
        {
            IconKey = (int)rs["IconKey"],
            ScreenPropertyKey = (int)rs["ScreenPropertyKey"]
        };

        /// <summary>
        /// LinkType is stored as an int and read back as the enum.
        /// </summary>
        private static DbIconLink ReadIconLink(IRecordset rs) => new DbIconLink
        {
            IconLinkKey = (int)rs["IconLinkKey"],
            IconKey = (int)rs["IconKey"],
            FileName = (string)rs["LinkedFile"],
            Type = (DbIconLinkTypeEnum)(int)rs["LinkType"]
        };

        private static DbDefaultDeviceIcon ReadDefaultDeviceIcon(IRecordset rs) => new DbDefaultDeviceIcon
        {
            DeviceTypeKey = (int)rs["DeviceTypeKey"],
            IconPath = (string)rs["IconPath"]
        };

        #endregion

        #region Chemicals

        /// <summary>
        /// Sorted by name, not by key.
        /// </summary>
        public MatrixDBList<DbChemical> GetChemicalList() => ReadList(ReadChemical, "SELECT * FROM [Chemical] ORDER BY [Name]");

        public bool GetChemical(ref DbChemical chemical, int chemicalKey)
        {
            return Read(ref chemical, ReadChemical, "SELECT * FROM [Chemical] WHERE [ChemicalKey] = @p0", chemicalKey);
        }

        public bool NewChemical(ref DbChemical chemical, string name, int healthHazard, int flammability, int reactivity, string file, string customSpecialHazard, bool avoidWater, bool isOxidizer, bool isSimpleAsphyxiant, bool isCorrosive, bool isPoisonous, bool isCryogenic, bool isRadioactive, bool isAcid, bool isAlkaline, bool isCombustionToxic)
        {
            // The caller's record is replaced; the key is set once the row is inserted.
            chemical = new DbChemical
            {
                Name = name,
                HealthHazard = healthHazard,
                Flammability = flammability,
                Reactivity = reactivity,
                File = file,
                CustomSpecialHazard = customSpecialHazard,
                AvoidWater = avoidWater,
                IsOxidizer = isOxidizer,
                IsSimpleAsphyxiant = isSimpleAsphyxiant,
                IsCorrosive = isCorrosive,
                IsPoisonous = isPoisonous,
                IsCryogenic = isCryogenic,
                IsRadioactive = isRadioactive,
                IsAcid = isAcid,
                IsAlkaline = isAlkaline,
                IsCombustionToxic = isCombustionToxic
            };
            // The insert names only the chemical, and every other field comes from WriteChemical
            // right after, so both must keep the same field list.
            chemical.ChemicalKey = Database.Insert("INSERT INTO [Chemical] ([Name]) VALUES (@p0)", name);
            // The result is WriteChemical's: true when the update found the row just inserted.
            // Otherwise the row stays with only its name.
            return WriteChemical(ref chemical);
        }

        public bool WriteChemical(ref DbChemical chemical)
        {
            // Every field but the key is written, keyed by ChemicalKey, which is @p0 although it
            // comes first.
            return Database.ExecuteNonQuery(
                "UPDATE [Chemical] SET [Name] = @p1, [HealthHazard] = @p2, [Flammability] = @p3, [Reactivity] = @p4, [File] = @p5, [CustomSpecialHazard] = @p6, [AvoidWater] = @p7, [IsOxidizer] = @p8, " +
                "[IsSimpleAsphyxiant] = @p9, [IsCorrosive] = @p10, [IsPoisonous] = @p11, [IsCryogenic] = @p12, [IsRadioactive] = @p13, [IsAcid] = @p14, [IsAlkaline] = @p15, [IsCombustionToxic] = @p16 WHERE [ChemicalKey] = @p0",
                chemical.ChemicalKey, chemical.Name, chemical.HealthHazard, chemical.Flammability, chemical.Reactivity, chemical.File, chemical.CustomSpecialHazard, chemical.AvoidWater, chemical.IsOxidizer,
                chemical.IsSimpleAsphyxiant, chemical.IsCorrosive, chemical.IsPoisonous, chemical.IsCryogenic, chemical.IsRadioactive, chemical.IsAcid, chemical.IsAlkaline, chemical.IsCombustionToxic) > 0;
        }

        public bool DeleteChemical(ref DbChemical chemical)
        {
            return Database.ExecuteNonQuery("DELETE FROM [Chemical] WHERE [ChemicalKey] = @p0", chemical.ChemicalKey) > 0;
        }

        private static DbChemical ReadChemical(IRecordset rs) => new DbChemical
        {
            ChemicalKey = (int)rs["ChemicalKey"],
            Name = (string)rs["Name"],
            HealthHazard = (int)rs["HealthHazard"],
            Flammability = (int)rs["Flammability"],
            Reactivity = (int)rs["Reactivity"],
            File = (string)rs["File"],
            CustomSpecialHazard = (string)rs["CustomSpecialHazard"],
            AvoidWater = (bool)rs["AvoidWater"],
            IsOxidizer = (bool)rs["IsOxidizer"],
            IsSimpleAsphyxiant = (bool)rs["IsSimpleAsphyxiant"],
            IsCorrosive = (bool)rs["IsCorrosive"],
            IsPoisonous = (bool)rs["IsPoisonous"],
            IsCryogenic = (bool)rs["IsCryogenic"],
            IsRadioactive = (bool)rs["IsRadioactive"],
            IsAcid = (bool)rs["IsAcid"],
            IsAlkaline = (bool)rs["IsAlkaline"],
            IsCombustionToxic = (bool)rs["IsCombustionToxic"]
        };

        #endregion

        #region Macros, audio groups, DVC inputs and output appliances

        public MatrixDBList<DbMacro> GetMacroList()
        {
            // All macros, in key order.
            return ReadList(ReadMacro, "SELECT * FROM [Macros] ORDER BY [MacroKey]");
        }

        public bool GetMacro(ref DbMacro macro, int macroKey)
        {
            return Read(ref macro, ReadMacro, "SELECT * FROM [Macros] WHERE [MacroKey] = @p0", macroKey);
        }

        public bool WriteMacro(ref DbMacro macro)
        {
            // Description, confirmation, multi-function action and group are rewritten; the
            // macro's options stay as they are.
            return Database.ExecuteNonQuery(
                "UPDATE [Macros] SET [Description] = @p1, [RequireConfirmation] = @p2, [MultiFunctionAction] = @p3, [MacroGroup] = @p4 WHERE [MacroKey] = @p0",
                macro.MacroKey, macro.Description, macro.RequireConfirmation, macro.MultiFunctionAction, macro.MacroGroup) > 0;
        }

        /// <summary>Deletes the macro with its options.</summary>
        public bool DeleteMacro(ref DbMacro macro)
        {
            // The options go first, so none outlives its macro; the result reflects the macro row.
            Database.ExecuteNonQuery("DELETE FROM [MacroOptions] WHERE [MacroKey] = @p0", macro.MacroKey);
            return Database.ExecuteNonQuery("DELETE FROM [Macros] WHERE [MacroKey] = @p0", macro.MacroKey) > 0;
        }

        public MatrixDBList<DbMacroOption> GetMacroOptionList(int macroKey)
        {
            // Options are stored by DeviceKey and read back with the device's network, node and
            // point through two joins. Options of a device that has no node row are left out.
            return ReadList(
                rs => new DbMacroOption { MacroKey = (int)rs["MacroKey"], NetworkNum = (int)rs["Net"], NodeAddress = (string)rs["Node"], PointAddress = (string)rs["Point"], MacroAction = (int)rs["Action"] },
                "SELECT [MacroOptions].*, [Net], [Node], [Point] FROM ([MacroOptions] INNER JOIN [MatrixDevice] ON [MatrixDevice].[DeviceKey] = [MacroOptions].[DeviceKey]) INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MatrixDevice].[LocationKey] WHERE [MacroKey] = @p0",
                macroKey);
        }

        /// <summary>The device must exist; without it nothing is added.</summary>
        public bool NewMacroOption(ref DbMacroOption option, int macroKey, int networkNum, string nodeAddress, string pointAddress, int macroAction)
        {
            var device = default(DbDevice);
            // The device's address is turned into its DeviceKey; a missing device returns false.
            if (!GetDevice(ref device, networkNum, nodeAddress, pointAddress))
                return false;

            // There is no duplicate check on macro and device.
            Database.ExecuteNonQuery("INSERT INTO [MacroOptions] ([MacroKey], [DeviceKey], [Action]) VALUES (@p0, @p1, @p2)", macroKey, device.DeviceKey, macroAction);
            option = new DbMacroOption { MacroKey = macroKey, NetworkNum = networkNum, NodeAddress = nodeAddress, PointAddress = pointAddress, MacroAction = macroAction };
            return true;
        }

        public bool DeleteMacroOption(ref DbMacroOption option)
        {
            var device = default(DbDevice);
            // The option's address is resolved again. If the device is gone, the result is false
            // and no row is removed.
            return GetDevice(ref device, option.NetworkNum, option.NodeAddress, option.PointAddress)
                && Database.ExecuteNonQuery("DELETE FROM [MacroOptions] WHERE [MacroKey] = @p0 AND [DeviceKey] = @p1", option.MacroKey, device.DeviceKey) > 0;
        }

        public bool NewMacro(ref DbMacro macro, string description)
        {
            var key = Database.Insert("INSERT INTO [Macros] ([Description]) VALUES (@p0)", description);
            // Only the key, the description and an empty group are set; RequireConfirmation and
            // MultiFunctionAction keep their default values in the record.
            macro = new DbMacro { MacroKey = key, Description = description, MacroGroup = string.Empty };
            return true;
        }

        public MatrixDBList<DbAudioGroup> GetAudioGroupList()
        {
            // Name in AudioGroups is Description in the record.
            return ReadList(
                rs => new DbAudioGroup { AudioGroupKey = (int)rs["AudioGroupKey"], Description = (string)rs["Name"], Type = (int)rs["Type"], Input = (int)rs["Input"] },
                "SELECT * FROM [AudioGroups] ORDER BY [AudioGroupKey]");
        }

        public bool NewAudioGroup(ref DbAudioGroup audioGroup, string description, int type, int input)
        {
            // Insert's result is the group's key.
            var key = Database.Insert("INSERT INTO [AudioGroups] ([Name], [Type], [Input]) VALUES (@p0, @p1, @p2)", description, type, input);
            audioGroup = new DbAudioGroup { AudioGroupKey = key, Description = description, Type = type, Input = input };
            return true;
        }

        public MatrixDBList<DbAudioPoint> GetAudioPointList(int audioGroupKey)
        {
            // The points of one group, with no ORDER BY.
            return ReadList(
                rs => new DbAudioPoint { AudioGroupKey = (int)rs["AudioGroupKey"], LinkType = (int)rs["LinkType"], LinkKey = (string)rs["LinkKey"], ZoneNum = (int)rs["ZoneNum"] },
                "SELECT * FROM [AudioPoints] WHERE [AudioGroupKey] = @p0", audioGroupKey);
        }

        public bool NewAudioPoint(ref DbAudioPoint point, int audioGroupKey, int linkType, string linkKey, int zoneNum)
        {
            // There is no key and no duplicate check; DeleteAudioPoint matches all four fields.
            Database.ExecuteNonQuery("INSERT INTO [AudioPoints] ([AudioGroupKey], [LinkType], [LinkKey], [ZoneNum]) VALUES (@p0, @p1, @p2, @p3)", audioGroupKey, linkType, linkKey, zoneNum);
            point = new DbAudioPoint { AudioGroupKey = audioGroupKey, LinkType = linkType, LinkKey = linkKey, ZoneNum = zoneNum };
            return true;
        }

        public MatrixDBList<DbDvcInput> GetDvcInputList()
        {
            // Sorted by input number.
            return ReadList(
                rs => new DbDvcInput { Input = (int)rs["Input"], Description = (string)rs["Description"], Priority = (int)rs["Priority"], InputType = (int)rs["InputType"] },
                "SELECT * FROM [DvcInputs] ORDER BY [Input]");
        }

        public bool NewDvcInput(ref DbDvcInput input, string description, int inputNumber, int priority, int inputType)
        {
            // The caller supplies the input number, and nothing stops two inputs from having the
            // same number.
            Database.ExecuteNonQuery("INSERT INTO [DvcInputs] ([Input], [Description], [Priority], [InputType]) VALUES (@p0, @p1, @p2, @p3)", inputNumber, description, priority, inputType);
            input = new DbDvcInput { Input = inputNumber, Description = description, Priority = priority, InputType = inputType };
            return true;
        }

        public MatrixDBList<DbOutputAppliance> GetOutputApplianceList() => ReadList(ReadOutputAppliance, "SELECT * FROM [OutputAppliance] ORDER BY [OutputKey]");

        public bool GetOutputAppliance(ref DbOutputAppliance appliance, string ipAddress, int aType)
        {
            // IP address and type together pick the appliance; the first match fills the record.
            return Read(ref appliance, ReadOutputAppliance, "SELECT * FROM [OutputAppliance] WHERE [IPAddress] = @p0 AND [AType] = @p1", ipAddress, aType);
        }

        public bool NewOutputAppliance(ref DbOutputAppliance appliance, string description, string ipAddress, int aType)
        {
            // Insert's result is OutputKey.
            var key = Database.Insert("INSERT INTO [OutputAppliance] ([Description], [IPAddress], [AType]) VALUES (@p0, @p1, @p2)", description, ipAddress, aType);
            appliance = new DbOutputAppliance { OutputKey = key, Description = description, IPAddress = ipAddress, AType = aType };
            return true;
        }

        public bool WriteOutputAppliance(ref DbOutputAppliance appliance)
        {
            // The appliance's key picks the row; description, address and type are rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [OutputAppliance] SET [Description] = @p1, [IPAddress] = @p2, [AType] = @p3 WHERE [OutputKey] = @p0",
                appliance.OutputKey, appliance.Description, appliance.IPAddress, appliance.AType) > 0;
        }

        public bool DeleteOutputAppliance(ref DbOutputAppliance appliance)
        {
            return Database.ExecuteNonQuery("DELETE FROM [OutputAppliance] WHERE [OutputKey] = @p0", appliance.OutputKey) > 0;
        }

        /// <summary>
        /// MultiFunctionAction is stored as an int and cast to its enum.
        /// </summary>
        private static DbMacro ReadMacro(IRecordset rs) => new DbMacro
        {
            MacroKey = (int)rs["MacroKey"],
            Description = (string)rs["Description"],
            RequireConfirmation = (bool)rs["RequireConfirmation"],
            MultiFunctionAction = (DbMacroMultiFunctionActionEnum)(int)rs["MultiFunctionAction"],
            MacroGroup = (string)rs["MacroGroup"]
        };

        private static DbOutputAppliance ReadOutputAppliance(IRecordset rs) => new DbOutputAppliance
        {
            OutputKey = (int)rs["OutputKey"],
            Description = (string)rs["Description"],
            IPAddress = (string)rs["IPAddress"],
            AType = (int)rs["AType"]
        };

        #endregion

        #region Status classes

        /// <summary>
        /// Sorted by class number.
        /// </summary>
        public MatrixDBList<DbStatusClass> GetStatusClassList() => ReadList(ReadStatusClass, "SELECT * FROM [StatusClass] ORDER BY [StatusClass]");

        public bool GetStatusClass(ref DbStatusClass statusClass, int statusClassNum)
        {
            // The class number is the StatusClass field.
            return Read(ref statusClass, ReadStatusClass, "SELECT * FROM [StatusClass] WHERE [StatusClass] = @p0", statusClassNum);
        }

        public bool WriteStatusClass(ref DbStatusClass statusClass)
        {
            // Members map to other field names: ResId to NumDescription, Color to IconColor,
            // SoundFile to WaveFile and IsVisible to Visible. Position and Allowed are left as
            // stored.
            return Database.ExecuteNonQuery(
                "UPDATE [StatusClass] SET [Description] = @p1, [NumDescription] = @p2, [IconColor] = @p3, [WaveFile] = @p4, [HasSound] = @p5, [Visible] = @p6 WHERE [StatusClass] = @p0",
                statusClass.StatusClassNum, statusClass.Description, statusClass.ResId, statusClass.Color, statusClass.SoundFile, statusClass.HasSound, statusClass.IsVisible) > 0;
        }

        private static DbStatusClass ReadStatusClass(IRecordset rs) => new DbStatusClass
        {
            StatusClassNum = (int)rs["StatusClass"],
            Description = (string)rs["Description"],
            ResId = (int)rs["NumDescription"],
            Color = (int)rs["IconColor"],
            SoundFile = (string)rs["WaveFile"],
            HasSound = (bool)rs["HasSound"],
            IsVisible = (bool)rs["Visible"]
        };

        #endregion

        #region Profiles and users

        public MatrixDBList<DbControlProfile> GetControlProfileList() => ReadList(ReadControlProfile, "SELECT * FROM [ControlProfiles] ORDER BY [ControlProfileKey]");

        public bool GetControlProfile(ref DbControlProfile profile, int controlProfileKey)
        {
            return Read(ref profile, ReadControlProfile, "SELECT * FROM [ControlProfiles] WHERE [ControlProfileKey] = @p0", controlProfileKey);
        }

        public bool NewControlProfile(ref DbControlProfile profile, string description)
        {
            // Insert's result is the profile key; other members of the record keep their values.
            profile.ControlProfileKey = Database.Insert("INSERT INTO [ControlProfiles] ([Description]) VALUES (@p0)", description);
            profile.Description = description;
            return true;
        }

        public bool WriteControlProfile(ref DbControlProfile profile)
        {
            return Database.ExecuteNonQuery("UPDATE [ControlProfiles] SET [Description] = @p1 WHERE [ControlProfileKey] = @p0", profile.ControlProfileKey, profile.Description) > 0;
        }

        /// <summary>Deletes the profile with its nodes.</summary>
        public bool DeleteControlProfile(ref DbControlProfile profile)
        {
            // The profile's nodes go first; the result reflects the profile row.
            Database.ExecuteNonQuery("DELETE FROM [ControlProfileNodes] WHERE [ControlProfileKey] = @p0", profile.ControlProfileKey);
            return Database.ExecuteNonQuery("DELETE FROM [ControlProfiles] WHERE [ControlProfileKey] = @p0", profile.ControlProfileKey) > 0;
        }

        public MatrixDBList<DbControlProfileNode> GetControlProfileNodeList(int controlProfileKey)
        {
            // Sorted by network, then by node address as text.
            return ReadList(ReadControlProfileNode, "SELECT * FROM [ControlProfileNodes] WHERE [ControlProfileKey] = @p0 ORDER BY [Net], [Node]", controlProfileKey);
        }

        public bool GetControlProfileNode(ref DbControlProfileNode node, int controlProfileKey, int networkNum, string nodeAddress)
        {
            return Read(ref node, ReadControlProfileNode, "SELECT * FROM [ControlProfileNodes] WHERE [ControlProfileKey] = @p0 AND [Net] = @p1 AND [Node] = @p2", controlProfileKey, networkNum, nodeAddress);
        }

        public bool NewControlProfileNode(ref DbControlProfileNode node, int controlProfileKey, int networkNum, string nodeAddress)
        {
            // Control profile nodes are stored by network and address directly, not by
            // LocationKey, so the node need not exist.
            Database.ExecuteNonQuery("INSERT INTO [ControlProfileNodes] ([ControlProfileKey], [Net], [Node]) VALUES (@p0, @p1, @p2)", controlProfileKey, networkNum, nodeAddress);
            node = new DbControlProfileNode { ControlProfileKey = controlProfileKey, NetworkNum = networkNum, NodeAddress = nodeAddress };
            return true;
        }

        public bool DeleteControlProfileNode(ref DbControlProfileNode node)
        {
            // All three fields must match.
            return Database.ExecuteNonQuery("DELETE FROM [ControlProfileNodes] WHERE [ControlProfileKey] = @p0 AND [Net] = @p1 AND [Node] = @p2", node.ControlProfileKey, node.NetworkNum, node.NodeAddress) > 0;
        }

        public MatrixDBList<DbMonitoringProfile> GetMonitoringProfileList()
        {
            return ReadList(ReadMonitoringProfile, "SELECT * FROM [MonitoringProfiles] ORDER BY [ProfileKey]");
        }

        public bool GetMonitoringProfile(ref DbMonitoringProfile profile, int monitoringProfileKey)
        {
            return Read(ref profile, ReadMonitoringProfile, "SELECT * FROM [MonitoringProfiles] WHERE [ProfileKey] = @p0", monitoringProfileKey);
        }

        public bool WriteMonitoringProfile(ref DbMonitoringProfile profile)
        {
            // The record's Description is stored in Name.
            return Database.ExecuteNonQuery("UPDATE [MonitoringProfiles] SET [Name] = @p1 WHERE [ProfileKey] = @p0", profile.MonitoringProfileKey, profile.Description) > 0;
        }

        /// <summary>Deletes the profile with its assignments.</summary>
        public bool DeleteMonitoringProfile(ref DbMonitoringProfile profile)
        {
            // The assignments go first; the result reflects the profile row.
            Database.ExecuteNonQuery("DELETE FROM [MonitoringAssignments] WHERE [ProfileKey] = @p0", profile.MonitoringProfileKey);
            return Database.ExecuteNonQuery("DELETE FROM [MonitoringProfiles] WHERE [ProfileKey] = @p0", profile.MonitoringProfileKey) > 0;
        }

        public bool NewMonitoringProfile(ref DbMonitoringProfile profile, string name)
        {
            // Insert's result is ProfileKey; Name is returned as Description.
            var key = Database.Insert("INSERT INTO [MonitoringProfiles] ([Name]) VALUES (@p0)", name);
            profile = new DbMonitoringProfile { MonitoringProfileKey = key, Description = name };
            return true;
        }

        public MatrixDBList<DbMonitoringProfileAssignment> GetMonitoringProfileAssignmentList(int monitoringProfileKey)
        {
            // Node assignments come back with the node's network and address through a join on
            // LocationKey. Rows whose LocationKey names no node are left out, including status
            // assignments stored with 0 when no node has that key.
            return ReadList(
                rs => new DbMonitoringProfileAssignment { MonitoringProfileKey = (int)rs["ProfileKey"], NetworkNum = (int)rs["Net"], NodeAddress = (string)rs["Node"], Status = (int)rs["Status"] },
                "SELECT [MonitoringAssignments].[ProfileKey], [Net], [Node], [Status] FROM [MonitoringAssignments] INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MonitoringAssignments].[LocationKey] WHERE [ProfileKey] = @p0",
                monitoringProfileKey);
        }

        /// <summary>The node must exist; without it nothing is added.</summary>
        public bool NewMonitoringProfileAssignment(ref DbMonitoringProfileAssignment assignment, int monitoringProfileKey, int status, int networkNum, string nodeAddress)
        {
            var node = default(DbNode);
            if (!GetNode(ref node, networkNum, nodeAddress))
                return false;

            // The node's LocationKey is stored, not its address.
            Database.ExecuteNonQuery("INSERT INTO [MonitoringAssignments] ([ProfileKey], [LocationKey], [Status]) VALUES (@p0, @p1, @p2)", monitoringProfileKey, node.NodeKey, status);
            // The record carries the address, not the LocationKey.
            assignment = new DbMonitoringProfileAssignment { MonitoringProfileKey = monitoringProfileKey, NetworkNum = networkNum, NodeAddress = nodeAddress, Status = status };
            return true;
        }

        /// <summary>The assignments of the profile that name a status and no node.</summary>
        public MatrixDBList<DbMonitoringProfileAssignment> GetMonitoringProfileStatusAssignmentList(int monitoringProfileKey)
        {
            // LocationKey 0 marks an assignment of a status alone; the record's node fields stay
            // empty.
            return ReadList(
                rs => new DbMonitoringProfileAssignment { MonitoringProfileKey = (int)rs["ProfileKey"], Status = (int)rs["Status"] },
                "SELECT * FROM [MonitoringAssignments] WHERE [ProfileKey] = @p0 AND [LocationKey] = 0",
                monitoringProfileKey);
        }

        public bool NewMonitoringProfileStatusAssignment(ref DbMonitoringProfileAssignment assignment, int monitoringProfileKey, int status)
        {
            Database.ExecuteNonQuery("INSERT INTO [MonitoringAssignments] ([ProfileKey], [LocationKey], [Status]) VALUES (@p0, 0, @p1)", monitoringProfileKey, status);
            assignment = new DbMonitoringProfileAssignment { MonitoringProfileKey = monitoringProfileKey, Status = status };
            return true;
        }

        /// <summary>Deletes the node's assignment, or with no node the status assignment.</summary>
        public bool DeleteMonitoringProfileAssignment(ref DbMonitoringProfileAssignment assignment)
        {
            // A null NodeAddress means a status assignment. Only the rows of that profile and
            // status with LocationKey 0 are removed.
            if (assignment.NodeAddress == null)
                return Database.ExecuteNonQuery("DELETE FROM [MonitoringAssignments] WHERE [ProfileKey] = @p0 AND [LocationKey] = 0 AND [Status] = @p1", assignment.MonitoringProfileKey, assignment.Status) > 0;

            var node = default(DbNode);
            // For a node, every assignment of the profile to it is removed, whatever its status. A
            // node no longer in DeviceLocations gives false.
            return GetNode(ref node, assignment.NetworkNum, assignment.NodeAddress)
                && Database.ExecuteNonQuery("DELETE FROM [MonitoringAssignments] WHERE [ProfileKey] = @p0 AND [LocationKey] = @p1", assignment.MonitoringProfileKey, node.NodeKey) > 0;
        }

        public void AddExclusion(int monitoringProfileId, int network, string node)
        {
            // The record is only filled by NewMonitoringProfileAssignment and then dropped.
            var assignment = default(DbMonitoringProfileAssignment);
            // An assignment of the node with any status counts as an existing exclusion; otherwise
            // the node is added with status 0. For a node that does not exist nothing is added,
            // and AddExclusion returns without a sign of it.
            if (!GetMonitoringProfileAssignmentList(monitoringProfileId).Any(a => a.NetworkNum == network && a.NodeAddress == node))
                NewMonitoringProfileAssignment(ref assignment, monitoringProfileId, 0, network, node);
        }

        public void DeleteExclusion(int monitoringProfileId, int network, string node)
        {
            // Status stays 0 and the node address is set, so the delete goes by node. A null node
            // instead removes the profile's status assignment with status 0.
            var assignment = new DbMonitoringProfileAssignment { MonitoringProfileKey = monitoringProfileId, NetworkNum = network, NodeAddress = node };
            DeleteMonitoringProfileAssignment(ref assignment);
        }

        public MatrixDBList<DbUser> GetUserList() => ReadList(ReadUser, "SELECT * FROM [Users] ORDER BY [UserKey]");

        public bool GetUser(ref DbUser user, int userKey)
        {
            return Read(ref user, ReadUser, "SELECT * FROM [Users] WHERE [UserKey] = @p0", userKey);
        }

        public bool NewUser(ref DbUser user, string firstName, int passwordAlgorithm, string passwordHash, int monitoringProfileKey, int controlProfileKey)
        {
            // SecurityOptions is not part of the insert; WriteUser sets it.
            var key = Database.Insert(
                "INSERT INTO [Users] ([FirstName], [PasswordAlgorithm], [PasswordHash], [MonitoringProfileKey], [ControlProfileKey]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                firstName, passwordAlgorithm, passwordHash, monitoringProfileKey, controlProfileKey);
            // The record is replaced, and its SecurityOptions keeps the default.
            user = new DbUser
            {
                UserKey = key,
                FirstName = firstName,
                PasswordAlgorithm = passwordAlgorithm,
                PasswordHash = passwordHash,
                MonitoringProfileKey = monitoringProfileKey,
                ControlProfileKey = controlProfileKey
            };
            return true;
        }

        public bool WriteUser(ref DbUser user)
        {
            // Every user field is rewritten, SecurityOptions included.
            return Database.ExecuteNonQuery(
                "UPDATE [Users] SET [FirstName] = @p1, [PasswordAlgorithm] = @p2, [PasswordHash] = @p3, [MonitoringProfileKey] = @p4, [ControlProfileKey] = @p5, [SecurityOptions] = @p6 WHERE [UserKey] = @p0",
                user.UserKey, user.FirstName, user.PasswordAlgorithm, user.PasswordHash, user.MonitoringProfileKey, user.ControlProfileKey, user.SecurityOptions) > 0;
        }

        /// <summary>
        /// Name is read into Description.
        /// </summary>
        private static DbMonitoringProfile ReadMonitoringProfile(IRecordset rs) => new DbMonitoringProfile
        {
            MonitoringProfileKey = (int)rs["ProfileKey"],
            Description = (string)rs["Name"]
        };

        private static DbUser ReadUser(IRecordset rs) => new DbUser
        {
            UserKey = (int)rs["UserKey"],
            FirstName = (string)rs["FirstName"],
            PasswordAlgorithm = (int)rs["PasswordAlgorithm"],
            PasswordHash = (string)rs["PasswordHash"],
            MonitoringProfileKey = (int)rs["MonitoringProfileKey"],
            ControlProfileKey = (int)rs["ControlProfileKey"],
            SecurityOptions = (int)rs["SecurityOptions"]
        };

        private static DbControlProfile ReadControlProfile(IRecordset rs) => new DbControlProfile
        {
            ControlProfileKey = (int)rs["ControlProfileKey"],
            Description = (string)rs["Description"]
        };

        /// <summary>
        /// Network and address are read directly from ControlProfileNodes, with no join.
        /// </summary>
        private static DbControlProfileNode ReadControlProfileNode(IRecordset rs) => new DbControlProfileNode
        {
            ControlProfileKey = (int)rs["ControlProfileKey"],
            NetworkNum = (int)rs["Net"],
            NodeAddress = (string)rs["Node"]
        };

        #endregion

        #region Building schematics and smoke control

        public BuildingDetailsMatrixDBList BuildingDetailsGetList()
        {
            // All buildings, in key order.
            return new BuildingDetailsMatrixDBList(ReadList(ReadBuildingDetails, "SELECT * FROM [BuildingDetails] ORDER BY [ID]"));
        }

        public bool BuildingDetailsNew(ref DbBuildingDetails building, uint floorCount, uint basementCount, string description)
        {
            // The counts are cast to int. In an unchecked context, a count of 4294967295 would be
            // stored as -1.
            var id = Database.Insert("INSERT INTO [BuildingDetails] ([Description], [FloorCount], [BasementCount]) VALUES (@p0, @p1, @p2)", description, (int)floorCount, (int)basementCount);
            building = new DbBuildingDetails { ID = id, Description = description, FloorCount = (int)floorCount, BasementCount = (int)basementCount };
            return true;
        }

        public bool WriteBuildingDetails(ref DbBuildingDetails building)
        {
            // The building's ID picks the row.
            return Database.ExecuteNonQuery(
                "UPDATE [BuildingDetails] SET [Description] = @p1, [FloorCount] = @p2, [BasementCount] = @p3 WHERE [ID] = @p0",
                building.ID, building.Description, building.FloorCount, building.BasementCount) > 0;
        }

        /// <summary>Deletes the building with its floors and layout columns.</summary>
        public bool BuildingDetailsDelete(ref DbBuildingDetails building)
        {
            // The floors and layout columns of the building go first; the result reflects the
            // building row.
            Database.ExecuteNonQuery("DELETE FROM [FloorMapping] WHERE [BuildingID] = @p0", building.ID);
            Database.ExecuteNonQuery("DELETE FROM [BuildingSchematicsLayout] WHERE [BuildingID] = @p0", building.ID);
            return Database.ExecuteNonQuery("DELETE FROM [BuildingDetails] WHERE [ID] = @p0", building.ID) > 0;
        }

        /// <summary>
        /// All floors of every building, in key order.
        /// </summary>
        public MatrixDBList<DbFloorMapping> FloorMappingGetList() => ReadList(ReadFloorMapping, "SELECT * FROM [FloorMapping] ORDER BY [ID]");

        /// <summary>The level is read as signed, so a basement passed as (uint)-1 is stored as -1.</summary>
        public bool FloorMappingNew(ref DbFloorMapping floor, uint buildingId, uint floorLevel, string description)
        {
            // Example: 4294967294, which is (uint)-2, gives level -2.
            var level = unchecked((int)floorLevel);
            // BuildingID is cast to int as well, and the building is not checked.
            var id = Database.Insert("INSERT INTO [FloorMapping] ([BuildingID], [Description], [FloorLevel]) VALUES (@p0, @p1, @p2)", (int)buildingId, description, level);
            floor = new DbFloorMapping { ID = id, BuildingID = (int)buildingId, Description = description, FloorLevel = level };
            return true;
        }

        public bool WriteFloorMapping(ref DbFloorMapping floor)
        {
            // BuildingID is rewritten too, so a floor can move to another building.
            return Database.ExecuteNonQuery(
                "UPDATE [FloorMapping] SET [BuildingID] = @p1, [Description] = @p2, [FloorLevel] = @p3 WHERE [ID] = @p0",
                floor.ID, floor.BuildingID, floor.Description, floor.FloorLevel) > 0;
        }

        public bool FloorMappingDelete(ref DbFloorMapping floor)
        {
            return Database.ExecuteNonQuery("DELETE FROM [FloorMapping] WHERE [ID] = @p0", floor.ID) > 0;
        }

        public MatrixDBList<DbBuildingSchematicsLayout> BuildingSchematicsLayoutGetList()
        {
            // All layout columns of every building, in key order.
            return ReadList(ReadBuildingSchematicsLayout, "SELECT * FROM [BuildingSchematicsLayout] ORDER BY [ID]");
        }

        public bool BuildingSchematicsLayoutNew(ref DbBuildingSchematicsLayout column, int buildingId, int columnNumber, string columnName, int columnType)
        {
            // Insert's result is the column's ID.
            var id = Database.Insert(
                "INSERT INTO [BuildingSchematicsLayout] ([BuildingID], [ColumnNumber], [ColumnName], [ColumnType]) VALUES (@p0, @p1, @p2, @p3)",
                buildingId, columnNumber, columnName, columnType);
            column = new DbBuildingSchematicsLayout { ID = id, BuildingID = buildingId, ColumnNumber = columnNumber, ColumnName = columnName, ColumnType = columnType };
            return true;
        }

        public bool BuildingSchematicsLayoutWrite(ref DbBuildingSchematicsLayout column)
        {
            // Every field but ID is rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [BuildingSchematicsLayout] SET [BuildingID] = @p1, [ColumnNumber] = @p2, [ColumnName] = @p3, [ColumnType] = @p4 WHERE [ID] = @p0",
                column.ID, column.BuildingID, column.ColumnNumber, column.ColumnName, column.ColumnType) > 0;
        }

        public bool BuildingSchematicsLayoutDelete(ref DbBuildingSchematicsLayout column)
        {
            return Database.ExecuteNonQuery("DELETE FROM [BuildingSchematicsLayout] WHERE [ID] = @p0", column.ID) > 0;
        }

        public MatrixDBList<DbSmokeControlDevice> SmokeControlDeviceGetList()
        {
            // All placements, sorted by device ID.
            return ReadList(
                rs => new DbSmokeControlDevice { DeviceID = (int)rs["DeviceID"], FloorID = (int)rs["FloorID"], FloorAreaID = (int)rs["FloorAreaID"], ZoneID = (int)rs["ZoneID"] },
                "SELECT * FROM [SmokeControlDevice] ORDER BY [DeviceID]");
        }

        public bool SmokeControlDeviceNew(ref DbSmokeControlDevice device, int deviceId, int floorId, int floorAreaId)
        {
            // ZoneID is stored as 0, matching the record's default; WriteSmokeControlDevice can
            // set it later.
            Database.ExecuteNonQuery("INSERT INTO [SmokeControlDevice] ([DeviceID], [FloorID], [FloorAreaID], [ZoneID]) VALUES (@p0, @p1, @p2, 0)", deviceId, floorId, floorAreaId);
            device = new DbSmokeControlDevice { DeviceID = deviceId, FloorID = floorId, FloorAreaID = floorAreaId };
            return true;
        }

        public bool WriteSmokeControlDevice(ref DbSmokeControlDevice device)
        {
            // DeviceID picks the row; floor, area and zone are rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [SmokeControlDevice] SET [FloorID] = @p1, [FloorAreaID] = @p2, [ZoneID] = @p3 WHERE [DeviceID] = @p0",
                device.DeviceID, device.FloorID, device.FloorAreaID, device.ZoneID) > 0;
        }

        public MatrixDBList<DbSmokeControlZone> SmokeControlZoneGetList()
        {
            // All zones, in key order.
            return ReadList(
                rs => new DbSmokeControlZone { ZoneID = (int)rs["ZoneID"], ScreenID = (int)rs["ScreenID"], ObjectID = (int)rs["ObjectID"], Color = (int)rs["Color"], Pattern = (int)rs["Pattern"] },
                "SELECT * FROM [SmokeControlZone] ORDER BY [ZoneID]");
        }

        public bool SmokeControlZoneNew(ref DbSmokeControlZone zone, int screenId, int color, int objectId, int pattern)
        {
            // The arguments come as screenId, color, objectId, pattern but are bound to ScreenID,
            // ObjectID, Color and Pattern.
            var id = Database.Insert("INSERT INTO [SmokeControlZone] ([ScreenID], [ObjectID], [Color], [Pattern]) VALUES (@p0, @p1, @p2, @p3)", screenId, objectId, color, pattern);
            zone = new DbSmokeControlZone { ZoneID = id, ScreenID = screenId, ObjectID = objectId, Color = color, Pattern = pattern };
            return true;
        }

        public bool WriteSmokeControlZone(ref DbSmokeControlZone zone)
        {
            // ZoneID picks the row; the other four fields are rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [SmokeControlZone] SET [ScreenID] = @p1, [ObjectID] = @p2, [Color] = @p3, [Pattern] = @p4 WHERE [ZoneID] = @p0",
                zone.ZoneID, zone.ScreenID, zone.ObjectID, zone.Color, zone.Pattern) > 0;
        }

        public bool SmokeControlZoneDelete(ref DbSmokeControlZone zone)
        {
            return Database.ExecuteNonQuery("DELETE FROM [SmokeControlZone] WHERE [ZoneID] = @p0", zone.ZoneID) > 0;
        }

        public MatrixDBList<DbFloorMapping> FloorMappingGetListByBuildingID(int buildingId)
        {
            // The floors of one building, in key order rather than by level.
            return ReadList(ReadFloorMapping, "SELECT * FROM [FloorMapping] WHERE [BuildingID] = @p0 ORDER BY [ID]", buildingId);
        }

        /// <summary>The placement of the device, or an empty record (DeviceID 0) when it has none.</summary>
        public DbSmokeControlDevice SmokeControlDeviceGetByID(int deviceId)
        {
            // Reads every placement and picks the first one with the device ID.
            return SmokeControlDeviceGetList().FirstOrDefault(d => d.DeviceID == deviceId);
        }

        public bool SmokeControlDeviceDelete(ref DbSmokeControlDevice device)
        {
            return Database.ExecuteNonQuery("DELETE FROM [SmokeControlDevice] WHERE [DeviceID] = @p0", device.DeviceID) > 0;
        }

        public MatrixDBList<DbSmokeControlDeviceTimeOut> GetSmokeControlTimeOutDeviceList()
        {
            return ReadList(
                rs => new DbSmokeControlDeviceTimeOut { DeviceID = (int)rs["DeviceID"], SCSTimeOut = (int)rs["SCSTimeOut"], Expiry = (string)rs["Expiry"] },
                "SELECT * FROM [SmokeControlDeviceTimeOut] ORDER BY [DeviceID]");
        }

        public bool NewSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device, int deviceId, int timeOut, string expiry)
        {
            // Expiry is stored as the text the caller formats; there is no check for a DeviceID
            // already present.
            Database.ExecuteNonQuery("INSERT INTO [SmokeControlDeviceTimeOut] ([DeviceID], [SCSTimeOut], [Expiry]) VALUES (@p0, @p1, @p2)", deviceId, timeOut, expiry);
            device = new DbSmokeControlDeviceTimeOut { DeviceID = deviceId, SCSTimeOut = timeOut, Expiry = expiry };
            return true;
        }

        public bool WriteSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device)
        {
            // DeviceID picks the row; timeout and expiry are rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [SmokeControlDeviceTimeOut] SET [SCSTimeOut] = @p1, [Expiry] = @p2 WHERE [DeviceID] = @p0",
                device.DeviceID, device.SCSTimeOut, device.Expiry) > 0;
        }

        public bool DeleteSmokeControlTimeOutDevice(ref DbSmokeControlDeviceTimeOut device)
        {
            return Database.ExecuteNonQuery("DELETE FROM [SmokeControlDeviceTimeOut] WHERE [DeviceID] = @p0", device.DeviceID) > 0;
        }

        public bool SmokeControlDeviceCommandNew(ref DbSmokeControlDeviceCommand command, uint deviceId, uint lastCommand, string lastCommandTime)
        {
            // The uint arguments are cast to int before binding, as in BuildingDetailsNew.
            Database.ExecuteNonQuery("INSERT INTO [SmokeControlDeviceCommand] ([DeviceID], [LastCommand], [LastCommandTime]) VALUES (@p0, @p1, @p2)", (int)deviceId, (int)lastCommand, lastCommandTime);
            command = new DbSmokeControlDeviceCommand { DeviceId = (int)deviceId, LastCommand = (int)lastCommand, LastCommandTime = lastCommandTime };
            return true;
        }

        public bool WriteSmokeControlDeviceCommand(ref DbSmokeControlDeviceCommand command)
        {
            // DeviceID picks the row; the last command and its time are rewritten.
            return Database.ExecuteNonQuery(
                "UPDATE [SmokeControlDeviceCommand] SET [LastCommand] = @p1, [LastCommandTime] = @p2 WHERE [DeviceID] = @p0",
                command.DeviceId, command.LastCommand, command.LastCommandTime) > 0;
        }

        public MatrixDBList<DbSmokeControlWidgetConfiguration> GetSmokeControlWidgetConfigurationList()
        {
            // Each field maps to the member of the same name.
            return ReadList(rs => new DbSmokeControlWidgetConfiguration
            {
                Id = (int)rs["Id"],
                Description = (string)rs["Description"],
                ResId = (int)rs["ResId"],
                DeviceType = (int)rs["DeviceType"],
                OnLEDText = (string)rs["OnLEDText"],
                OnLEDColor = (int)rs["OnLEDColor"],
                OffLEDText = (string)rs["OffLEDText"],
                OffLEDColor = (int)rs["OffLEDColor"],
                NormalLEDText = (string)rs["NormalLEDText"],
                NormalLEDColor = (int)rs["NormalLEDColor"],
                FaultLEDText = (string)rs["FaultLEDText"],
                FaultLEDColor = (int)rs["FaultLEDColor"],
                Switch4LEDText = (string)rs["Switch4LEDText"],
                Switch4LEDColor = (int)rs["Switch4LEDColor"],
                AutoButtonText = (string)rs["AutoButtonText"],
                OnButtonText = (string)rs["OnButtonText"],
                OffButtonText = (string)rs["OffButtonText"],
                Switch4ButtonText = (string)rs["Switch4ButtonText"]
            }, "SELECT * FROM [SmokeControlWidgetConfiguration] ORDER BY [Id]");
        }

        public bool WriteSmokeControlWidgetConfiguration(ref DbSmokeControlWidgetConfiguration widget)
        {
            // Every field but Id is rewritten from the record.
            return Database.ExecuteNonQuery(
                "UPDATE [SmokeControlWidgetConfiguration] SET [Description] = @p1, [ResId] = @p2, [DeviceType] = @p3, [OnLEDText] = @p4, [OnLEDColor] = @p5, " +
                "[OffLEDText] = @p6, [OffLEDColor] = @p7, [NormalLEDText] = @p8, [NormalLEDColor] = @p9, [FaultLEDText] = @p10, [FaultLEDColor] = @p11, " +
                "[Switch4LEDText] = @p12, [Switch4LEDColor] = @p13, [AutoButtonText] = @p14, [OnButtonText] = @p15, [OffButtonText] = @p16, [Switch4ButtonText] = @p17 WHERE [Id] = @p0",
                widget.Id, widget.Description, widget.ResId, widget.DeviceType, widget.OnLEDText, widget.OnLEDColor,
                widget.OffLEDText, widget.OffLEDColor, widget.NormalLEDText, widget.NormalLEDColor, widget.FaultLEDText, widget.FaultLEDColor,
                widget.Switch4LEDText, widget.Switch4LEDColor, widget.AutoButtonText, widget.OnButtonText, widget.OffButtonText, widget.Switch4ButtonText) > 0;
        }

        private static DbBuildingDetails ReadBuildingDetails(IRecordset rs) => new DbBuildingDetails
        {
            ID = (int)rs["ID"],
            Description = (string)rs["Description"],
            FloorCount = (int)rs["FloorCount"],
            BasementCount = (int)rs["BasementCount"]
        };

        private static DbFloorMapping ReadFloorMapping(IRecordset rs) => new DbFloorMapping
        {
            ID = (int)rs["ID"],
            BuildingID = (int)rs["BuildingID"],
            Description = (string)rs["Description"],
            FloorLevel = (int)rs["FloorLevel"]
        };

        private static DbBuildingSchematicsLayout ReadBuildingSchematicsLayout(IRecordset rs) => new DbBuildingSchematicsLayout
        {
            ID = (int)rs["ID"],
            BuildingID = (int)rs["BuildingID"],
            ColumnNumber = (int)rs["ColumnNumber"],
            ColumnName = (string)rs["ColumnName"],
            ColumnType = (int)rs["ColumnType"]
        };

        #endregion

        /// <summary>
        /// Releases the DaoDatabase that every method of the instance uses.
        /// </summary>
        public void Dispose() => Database.Dispose();

        /// <summary>
        /// The invariant culture keeps the key text the same on every machine, for the GetXByKey
        /// methods to compare with.
        /// </summary>
        private static string ToKey(int key) => key.ToString(CultureInfo.InvariantCulture);

        /// <summary>Fills <paramref name="record"/> from the first row of the query, if there is one.</summary>
        private bool Read<T>(ref T record, Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            // The recordset is disposed on both paths, found or not.
            using (var rs = Database.Query(sql, parameters))
            {
                // With no row, the record keeps what the caller put in it.
                if (rs.IsEof)
                    return false;
                // Only the first row is read; any further rows are ignored.
                record = read(rs);
                return true;
            }
        }

        private MatrixDBList<T> ReadList<T>(Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            // Enumerating the recordset moves its current row, and read copies each row into a
            // record. The list is built while the recordset is still open, and then the using
            // block closes it.
            using (var rs = Database.Query(sql, parameters))
            {
                return new MatrixDBList<T>(rs.Select(read).ToList());
            }
        }
    }
}
