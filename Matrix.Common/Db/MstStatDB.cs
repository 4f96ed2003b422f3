using System;
using System.Collections.Generic;
using System.Linq;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The product's catalog (MstStat.mdb): the types of application, node and device and the
    /// status classes. A lookup that finds nothing gives null.
    /// </summary>
    public interface IMstStatDB : IDisposable
    {
        AppType GetAppType(int id);

        IEnumerable<AppType> GetAppTypes();

        NodeType GetNodeType(int id);

        IEnumerable<NodeType> GetNodeTypes();

        DeviceType GetDeviceType(int id);

        IEnumerable<DeviceType> GetDeviceTypes();

        IEnumerable<PointTypeCategory> GetPointTypeCategories();

        MstStatusClass GetStatusClass(int id);

        IEnumerable<Status> GetStatuses();

        Status GetStatus(int id);

        /// <summary>The priorities that the statuses take in particular system modes.</summary>
        IEnumerable<StatusOverride> GetStatusOverrides();

        IEnumerable<FloorAreas> GetFloorAreas();

        MstBrand GetBrand(int id);
    }

    /// <summary>An application type: a kind of network, program or appliance.</summary>
    public sealed class AppType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>The program that configures an appliance of the type (e.g. gatewayconfigtool.exe); empty when none.</summary>
        public string ConfigToolExeName { get; set; }

        /// <summary>The type's short name, as lists show it.</summary>
        public string ShortName { get; set; }

        public AppClass AppClass { get; set; }

        /// <summary>The program of the type, under its folder of Applications; empty when none.</summary>
        public string ExecutableName { get; set; }

        /// <summary>Whether the workstation starts the program when it launches the applications.</summary>
        public bool CanRunAtStartup { get; set; }
    }

    /// <summary>A brand that a hardware key licenses.</summary>
    public sealed class MstBrand
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }

    /// <summary>The class of an application type; class 2 are the panel networks.</summary>
    public sealed class AppClass
    {
        public int Id { get; set; }
    }

    /// <summary>A kind of node (panel); AppName names its plug-in menu file.</summary>
    public sealed class NodeType
    {
        public const int Undefined = 0;

        /// <summary>The node types of the panels that run smoke control (NFS family).</summary>
        public static readonly int[] SmokeControlNodeTypes = { 20, 21, 22, 23 };

        /// <summary>An AFP400 panel on an NFN network.</summary>
        public const int NT_NFN_AFP400 = 9;

        /// <summary>The fire panels of an NFN network (AFP400 and the NFS family), whose objects the NFN properties browse.</summary>
        public static readonly int[] NfnClassicNodeTypes = { NT_NFN_AFP400, 20, 21, 22, 23 };

        /// <summary>A gateway of a panel network (the suite's own number); it is never reset or silenced.</summary>
        public const int Gateway = 30;

        /// <summary>
        /// The NFN gateways (GM), the network annunciator (NCA), the network node and the BAT and
        /// backup nodes: the nodes that DCC shows under network control (the suite's own numbers).
        /// </summary>
        public const int Net = 31, Nca = 32, Gm = 33, Gm3 = 34, Gm4 = 35, GmVlan = 36, Bat = 37,
            Backup = 38, Backup2 = 39, Backup3 = 40, Backup4 = 41, Backup5 = 42, Backup6 = 43, Backup7 = 44, Backup8 = 45;

        public int Id { get; set; }

        public string Name { get; set; }

        public string AppName { get; set; }
    }

    /// <summary>A kind of device (point); Icon is its icon file without the extension.</summary>
    public sealed class DeviceType
    {
        public const int DeviceTypeUnavailable = 0;

        /// <summary>The workstation itself, as the device of the events that it raises.</summary>
        public const int Workstation = 203;

        /// <summary>A device of the workstation's client (its page microphone): the workstation's type.</summary>
        public const int Client = Workstation;

        /// <summary>A smoke-control operation, which the zones drawn on screens are linked to.</summary>
        public const int SmokeControl_Operation = 200;

        public const int SmokeControl_Fan = 201;

        public const int SmokeControl_Damper = 202;

        /// <summary>The timers of the workstation, as the device of the trouble events they raise (the suite's own number).</summary>
        public const int Clock = 204;

        /// <summary>The PC's fan and CPU temperature, as the device of the PC monitor's trouble events (the suite's own number).</summary>
        public const int Fan = 205;

        /// <summary>The zone types as the panel importers give them (DeviceTypes): a special (function)
        /// zone and a trouble zone are general (auto) zones, a releasing zone a forced one.</summary>
        public const int GeneralZone = (int)DeviceTypes.DT_AUTO_ZONE;

        public const int FunctionZone = GeneralZone;

        public const int TroubleZone = GeneralZone;

        public const int LogicZone = (int)DeviceTypes.DT_LOGIC_ZONE;

        public const int ReleasingZone = (int)DeviceTypes.DT_FORCED_ZONE;

        /// <summary>The audio points as the panel importers give them: a PAM point of a digital voice
        /// command is a prerecorded-message annunciator.</summary>
        public const int PamPoint = (int)DeviceTypes.DT_PRERECORD_ANNUNCIATOR;

        public const int Speaker = (int)DeviceTypes.DT_SPEAKER;

        /// <summary>The PointTypeCategory of the smoke-control devices (the suite's own number).</summary>
        public const int SmokeControl = 200;

        public DeviceType()
        {
        }

        /// <summary>A type that the catalog lacks; the catalog keeps no column for isCustom.</summary>
        public DeviceType(int id, string description, int numDescription = int.MaxValue, string icon = null, bool isCustom = false, int categoryKey = 0)
        {
            Id = id;
            Description = description;
            NumDescription = numDescription;
            Icon = icon;
            CategoryKey = categoryKey;
        }

        public int Id { get; set; }

        public string Description { get; set; }

        /// <summary>The string number of the description.</summary>
        public int NumDescription { get; set; }

        public string Icon { get; set; }

        /// <summary>The PointTypeCategory of the type.</summary>
        public int CategoryKey { get; set; }
    }

    /// <summary>A group of device types.</summary>
    public sealed class PointTypeCategory
    {
        /// <summary>The category that holds every device type.</summary>
        public const int AllDeviceCategory = 0;

        public int Id { get; set; }

        public string Description { get; set; }

        /// <summary>The string number of the description.</summary>
        public int ResourceNumber { get; set; }
    }

    /// <summary>A status class as the product delivers it.</summary>
    public sealed class MstStatusClass
    {
        public int Id { get; set; }

        public string DefaultAudioFile { get; set; }
    }

    /// <summary>An event status of the panels and the status class it belongs to.</summary>
    public sealed class Status
    {
        /// <summary>The activations of non-fire points (a monitored input, a control output, an
        /// addressable input). The source fixes no numbers: these are the suite's own, apart from the
        /// silence and reset codes (140-181) that the cloud gateway's test events name.</summary>
        public const int PointActive = 101;

        public const int ControlPointOn = 102;

        public const int AddressableInputOn = 103;

        public const int ZoneOn = 104;

        /// <summary>A trouble and a fault of a device; the workstation raises them of its own too.</summary>
        public const int Trouble = 105;

        public const int Fault = 106;

        /// <summary>A notice about the network (a command not delivered ...): shown, never stored.</summary>
        public const int Advise = 107;

        /// <summary>The markers that a reset sends an event back to history with (of a panel, of the mass
        /// notification system).</summary>
        public const int ResetToHistory = 108;

        public const int MNResetToHistory = 109;

        /// <summary>A system reset (the cloud gateway's code).</summary>
        public const int Reset = 180;

        /// <summary>The statuses that the system uses within itself rather than as events of devices.</summary>
        public static readonly int[] InternalStatuses = { ResetToHistory, MNResetToHistory };

        /// <summary>The alarms that are acknowledged one at a time (the suite's own numbers).</summary>
        public const int FireAlarm = 100;

        public const int MassNotificationAlarmHigh = 110;

        public const int MassNotificationAlarmLow = 111;

        /// <summary>The supervisory statuses of mass notification (the suite's own numbers).</summary>
        public const int MassNotificationSupervisoryHigh = 112;

        public const int MassNotificationSupervisoryLow = 113;

        /// <summary>A security point's armed and disarmed statuses (the suite's own numbers).</summary>
        public const int Armed = 120;

        public const int Disarmed = 121;

        public int Id { get; set; }

        public string OffNormalName { get; set; }

        /// <summary>The string number of the off-normal name.</summary>
        public int NumOffNormal { get; set; }

        /// <summary>The name of the status's return to normal, and its string number.</summary>
        public string NormalName { get; set; }

        public int NumNormal { get; set; }

        /// <summary>Whether an event of the status is deleted once acknowledged: it has no return to normal.</summary>
        public bool DeleteOnAck { get; set; }

        public int StatusClass { get; set; }

        /// <summary>The status's rank among events; the system mode may override it (StatusOverride).</summary>
        public int Priority { get; set; }
    }

    /// <summary>The priority of a status in a system mode (SystemModeEnum as a number).</summary>
    public sealed class StatusOverride
    {
        public int StatusId { get; set; }

        public int SystemModeId { get; set; }

        public int Priority { get; set; }
    }

    /// <summary>A kind of column of a building schematic (staircase, floor area, fans ...).</summary>
    public sealed class FloorAreas
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }

    public sealed class MstStatDB : IMstStatDB
    {
        public MstStatDB(string filePath)
        {
            Database = new DaoDatabase(filePath);
        }

        private DaoDatabase Database { get; }

        /// <summary>Makes an empty catalog file, or adds the tables and fields that it lacks.</summary>
        public static void Create(string filePath)
        {
            using (var database = new DaoDatabase(filePath, null, false, true))
            {
                Apply(database, new[]
                {
                    Table("AppType", Long("Id"), Text("Name"), Text("ConfigToolExeName"), Text("ShortName"), Long("AppClass"), Text("ExecutableName"), YesNo("CanRunAtStartup")),
                    Table("NodeType", Long("Id"), Text("Name"), Text("AppName")),
                    Table("DeviceType", Long("Id"), Text("Description"), Long("NumDescription"), Text("Icon"), Long("CategoryKey")),
                    Table("PointTypeCategory", Long("Id"), Text("Description"), Long("ResourceNumber")),
                    Table("StatusClass", Long("Id"), Text("DefaultAudioFile")),
                    Table("Status", Long("Id"), Text("OffNormalName"), Long("NumOffNormal"), Long("StatusClass"), Long("Priority"), Text("NormalName"), Long("NumNormal"), YesNo("DeleteOnAck")),
                    Table("StatusOverride", Long("StatusId"), Long("SystemModeId"), Long("Priority")),
                    Table("FloorAreas", Long("Id"), Text("Description")),
                    Table("Brand", Long("Id"), Text("Description"))
                });
            }
        }

        public AppType GetAppType(int id) => Read(ReadAppType, "SELECT * FROM [AppType] WHERE [Id] = @p0", id).FirstOrDefault();

        public IEnumerable<AppType> GetAppTypes() => Read(ReadAppType, "SELECT * FROM [AppType] ORDER BY [Id]");

        public NodeType GetNodeType(int id) => Read(ReadNodeType, "SELECT * FROM [NodeType] WHERE [Id] = @p0", id).FirstOrDefault();

        public IEnumerable<NodeType> GetNodeTypes() => Read(ReadNodeType, "SELECT * FROM [NodeType] ORDER BY [Id]");

        public DeviceType GetDeviceType(int id) => Read(ReadDeviceType, "SELECT * FROM [DeviceType] WHERE [Id] = @p0", id).FirstOrDefault();

        public IEnumerable<DeviceType> GetDeviceTypes() => Read(ReadDeviceType, "SELECT * FROM [DeviceType] ORDER BY [Id]");

        public IEnumerable<PointTypeCategory> GetPointTypeCategories() =>
            Read(rs => new PointTypeCategory { Id = (int)rs["Id"], Description = (string)rs["Description"], ResourceNumber = (int)rs["ResourceNumber"] }, "SELECT * FROM [PointTypeCategory] ORDER BY [Id]");

        public MstStatusClass GetStatusClass(int id) =>
            Read(rs => new MstStatusClass { Id = (int)rs["Id"], DefaultAudioFile = (string)rs["DefaultAudioFile"] }, "SELECT * FROM [StatusClass] WHERE [Id] = @p0", id).FirstOrDefault();

        public IEnumerable<Status> GetStatuses() => Read(ReadStatus, "SELECT * FROM [Status] ORDER BY [Id]");

        public Status GetStatus(int id) => Read(ReadStatus, "SELECT * FROM [Status] WHERE [Id] = @p0", id).FirstOrDefault();

        public IEnumerable<StatusOverride> GetStatusOverrides() =>
            Read(rs => new StatusOverride { StatusId = (int)rs["StatusId"], SystemModeId = (int)rs["SystemModeId"], Priority = (int)rs["Priority"] }, "SELECT * FROM [StatusOverride]");

        public IEnumerable<FloorAreas> GetFloorAreas() =>
            Read(rs => new FloorAreas { Id = (int)rs["Id"], Description = (string)rs["Description"] }, "SELECT * FROM [FloorAreas] ORDER BY [Id]");

        public MstBrand GetBrand(int id) =>
            Read(rs => new MstBrand { Id = (int)rs["Id"], Description = (string)rs["Description"] }, "SELECT * FROM [Brand] WHERE [Id] = @p0", id).FirstOrDefault();

        public void Dispose() => Database.Dispose();

        private static NodeType ReadNodeType(IRecordset rs) => new NodeType { Id = (int)rs["Id"], Name = (string)rs["Name"], AppName = (string)rs["AppName"] };

        private static Status ReadStatus(IRecordset rs) =>
            new Status { Id = (int)rs["Id"], OffNormalName = (string)rs["OffNormalName"], NumOffNormal = (int)rs["NumOffNormal"], StatusClass = (int)rs["StatusClass"], Priority = (int)rs["Priority"],
                NormalName = rs["NormalName"] as string ?? string.Empty, NumNormal = (int)rs["NumNormal"], DeleteOnAck = (bool)rs["DeleteOnAck"] };

        private static AppType ReadAppType(IRecordset rs) => new AppType { Id = (int)rs["Id"], Name = (string)rs["Name"], ConfigToolExeName = rs["ConfigToolExeName"] as string ?? string.Empty,
            ShortName = rs["ShortName"] as string ?? string.Empty, AppClass = new AppClass { Id = (int)rs["AppClass"] },
            ExecutableName = rs["ExecutableName"] as string ?? string.Empty, CanRunAtStartup = (bool)rs["CanRunAtStartup"] };

        private static DeviceType ReadDeviceType(IRecordset rs) => new DeviceType
        {
            Id = (int)rs["Id"],
            Description = (string)rs["Description"],
            NumDescription = (int)rs["NumDescription"],
            Icon = (string)rs["Icon"],
            CategoryKey = (int)rs["CategoryKey"]
        };

        private List<T> Read<T>(Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            using (var rs = Database.Query(sql, parameters))
            {
                return rs.Select(read).ToList();
            }
        }
    }
}
