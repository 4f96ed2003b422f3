using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Imports data from a verifire .nup file.
    /// </summary>
    internal sealed class NupVerifireDataImporter : VerifireDataImporter
    {
        /// <summary>
        /// The minimum supported version of the .nup database.
        /// </summary>
        private const float MinVersion = 5.7f;

        /// <summary>
        /// The sort order used when reading devices.
        /// </summary>
        private const string DevicesOrderBy = " ORDER BY [NodeAddress], [LoopSelection], [DeviceType], [DeviceAddress] ASC";

        /// <summary>
        /// Creates a new instance of the <see cref="NupVerifireDataImporter"/> class.
        /// </summary>
        /// <param name="dataStore">The data store being imported to.</param>
        /// <param name="dialogService">The dialog to display information to the user.</param>
        /// <param name="fileSystem">For locating local configuration files.</param>
        /// <param name="dbPath">The .nup file to import.</param>
        /// <param name="importNet">The network node will be imported to.</param>
        /// <param name="uiDispatcher">Used to invoke ui operations.</param>
        /// <param name="progressMonitor">The progress monitor.</param>
        internal NupVerifireDataImporter(IDataStore dataStore, IDialogService dialogService,
            IMatrixFileSystem fileSystem, string dbPath, int importNet, Dispatcher uiDispatcher, IProgressReporter progressMonitor)
            : base(dataStore, fileSystem, dbPath, importNet, uiDispatcher, progressMonitor)
        {
            this.DialogService = dialogService;
            this.NupKvFile = new KeyValueFile(fileSystem.Applications.NupToMatrixDeviceTypeMapFile);
        }

        /// <summary>
        /// Gets the dialog service.
        /// </summary>
        private IDialogService DialogService { get; }

        /// <summary>
        /// Gets the .nup key-value file.
        /// </summary>
        private KeyValueFile NupKvFile { get; }

        /// <summary>
        /// Gets or sets the version of the verifire database.
        /// </summary>
        private double Version { get; set; }

        /// <summary>
        /// Gets or sets the device point mapping list database.
        /// </summary>
        private StringDictionary Ccbe { get; set; }

        /// <summary>
        /// Gets or sets the verifire to Nup map.
        /// </summary>
        private Dictionary<int, int> VerifierToNupMap { get; set; }

        /// <inheritdoc />
        public override void Dispose()
        {
            base.Dispose();
            this.NupKvFile?.Dispose();
        }

        /// <inheritdoc />
        protected override void Import()
        {
            // The database stays open for every read below and is closed only after the last
            // import step, so all recordset reads must happen before line 181.
            this.VerifierToolsDatabase.Open();
            this.InitializeImport();

            // Nodes are imported before any device so that each device's node already exists in
            // the model when its device is imported.
            List<VerifireNode> nodes = this.GetNodes();
            List<VerifireDevice> devices = this.GetDevices();
            // Logic zone devices are appended after the ordered system devices, so they are
            // imported last among the regular devices.
            devices.AddRange(this.GetLogicZoneDevices());

            List<DvcAudioMatrixPoints> pamPoints = new List<DvcAudioMatrixPoints>();
            List<VerifireDevice> daaDevices = new List<VerifireDevice>();

            int current = 0;
            // The progress total starts with nodes and devices only; audio points and amplifier
            // speakers are added below only when the DVC tables exist.
            int total = nodes.Count + devices.Count;
            // The type map is built before any device is imported because TranslateDeviceType
            // reads it for every non-zone device.
            this.VerifierToNupMap = this.GetVerifireToNupMap();

            if (this.HasDvcData())
            {
                pamPoints = this.GetPamPoints();
                daaDevices = this.GetDaaDevices();
                total += pamPoints.Count + daaDevices.Count;
            }

            nodes.ForEach(node =>
            {
                this.SetProgress(ProgressPercentage(current, total));
                this.InvokeDispatcher(() => this.ImportNode(node));
                ++current;
            });

            // The mapping list and the mapped zone labels are read only after the nodes have been
            // imported, and only the zone cases in the loop below use them.
            this.Ccbe = this.GetCcbe();
            List<string> mappedZoneLabels = this.GetACSMappedZoneLabels();

            foreach (VerifireDevice device in devices)
            {
                switch (device.DeviceClass)
                {
                    case (int)VerifireDeviceClass.Zone:
                    case (int)VerifireDeviceClass.ZoneTextDisplay:
                    case (int)VerifireDeviceClass.ZoneForeign:
                    case (int)VerifireDeviceClass.ZoneRemote:
                        // A zone found in the point mapping list is always imported; only zones
                        // absent from it are checked against the mapped zone labels.
                        string key = GetZoneCcbeKey(device.Node, device.DeviceClass, device.Address2);
                        {
                            if (!this.Ccbe.ContainsKey(key))
                            {
                                string zoneType = string.Empty;
                                switch (device.DeviceClass)
                                {
                                    case (int)VerifireDeviceClass.Zone:
                                        zoneType = "Z";
                                        break;
                                    case (int)VerifireDeviceClass.ZoneTextDisplay:
                                        zoneType = "ZT";
                                        break;
                                    case (int)VerifireDeviceClass.ZoneForeign:
                                        zoneType = "ZF";
                                        break;
                                    case (int)VerifireDeviceClass.ZoneRemote:
                                        zoneType = "ZR";
                                        break;
                                }

                                // remove unmapped device from import
                                string zoneLabel = string.Concat((device.Node != 0 ? "N" + device.Node : ""), zoneType, device.Address2);
                                if (mappedZoneLabels.FindIndex(x => x == zoneLabel) == -1)
                                {
                                    // A skipped zone is removed from the total rather than
                                    // counted, so the percentage still reaches the end without the
                                    // skipped items.
                                    --total;
                                    this.SetProgress(ProgressPercentage(current, total));
                                    continue;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                this.SetProgress(ProgressPercentage(current, total));
                this.InvokeDispatcher(() => this.ImportDevice(device));
                ++current;
            }

            // This repeats the schema probe so that the lists, which are empty unless the DVC
            // tables exist, are imported only in that case.
            if (this.HasDvcData())
            {
                pamPoints.ForEach(vtPam =>
                {
                    this.SetProgress(ProgressPercentage(current, total));
                    this.InvokeDispatcher(() => this.ImportDevice(vtPam));
                    ++current;
                });

                daaDevices.ForEach(vtDal =>
                {
                    this.SetProgress(ProgressPercentage(current, total));
                    this.InvokeDispatcher(() => this.ImportDevice(vtDal));
                    ++current;
                });
            }

            this.VerifierToolsDatabase.Close();
        }

        /// <inheritdoc />
        protected override int TranslateDeviceType(VerifireDevice dev)
        {
            int matrixType;

            // Check if this a zone or danalarm
            if (!this.TryGetTypeIdFromDeviceClass((VerifireDeviceClass)dev.DeviceClass, out matrixType))
            {
                // Get the verifire to nup map
                if (this.VerifierToNupMap.TryGetValue(dev.TypeId, out int symbolId))
                {
                    // Going to be pointing to a .kv file for device conversion.
                    matrixType = int.Parse(this.NupKvFile.Get(symbolId.ToString(), "0"));
                }
                else
                {
                    matrixType = (int)MatrixDeviceTypes.NotSupported;
                }
            }

            return matrixType;
        }

        /// <inheritdoc />
        protected override bool IsValidDb
        {
            get
            {
                bool isValid = true;
                try
                {
                    // The database is opened and closed here on its own, so the check does not
                    // depend on Import having opened it.
                    this.VerifierToolsDatabase.Open();
                    Globals globals = new Globals(this.VerifierToolsDatabase);
                    // The version is stored even when it is too old, because GetDaaDevices later
                    // compares it against 6.0.
                    this.Version = globals.Version;
                    if (globals.Version < MinVersion)
                    {
                        this.InvokeDispatcher(() => this.DialogService.OpenMessage("Database requires update using Verifire Tools 5.7 or later".Translate(9939), string.Empty));
                        isValid = false;
                    }
                }
                catch
                {
                    isValid = false;
                }

                this.VerifierToolsDatabase.Close();
                return isValid;
            }
        }

        /// <summary>
        /// Checks the .nup database to see if data for DVC systems are available.
        /// </summary>
        /// <returns>True if .nup has dvc data.</returns>
        private bool HasDvcData()
        {
            bool isValid = true;

            try
            {
                // The probe queries only confirm that the DVC tables and columns exist; an
                // exception from either one means there is no DVC data.
                this.VerifierToolsDatabase.GetRecordset("SELECT NodeID, DaaNumber, SpeakerCircuitAInstalled, SpeakerCircuitDInstalled, PointLabelCircuitA, ExtendedLabelCircuitA, PointLabelCircuitD FROM DaaSystemData");
            }
            catch
            {
                isValid = false;
            }

            if (isValid)
            {
                try
                {
                    this.VerifierToolsDatabase.GetRecordset("SELECT NodeAddress, InputNumber, AmplifierNumber, SpeakerCircuitNumber FROM DvcAudioMatrixPoints");
                }
                catch
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Gets the list of system nodes.
        /// </summary>
        /// <returns>List of <see cref="SystemGenData"/>.</returns>
        private List<VerifireNode> GetNodes()
        {
            List<VerifireNode> nodes = new List<VerifireNode>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + SystemGenData.TableName))
            {
                while (!rs.IsEof)
                {
                    nodes.Add(new SystemGenData(rs));
                    rs.MoveNext();
                }
            }

            return nodes;
        }

        /// <summary>
        /// Makes and returns the verifire to Nup map from the DeviceTypeID.
        /// </summary>
        /// <returns>Returns the Verifire to Nup Device Map Dictionary.</returns>
        private Dictionary<int, int> GetVerifireToNupMap()
        {
            Dictionary<int, int> map = new Dictionary<int, int>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + DeviceTypeId.TableName))
            {
                while (!rs.IsEof)
                {
                    DeviceTypeId typeId = new DeviceTypeId(rs);
                    // The clip id goes in the high bits and the label id in the low 8 bits, for
                    // example clip 2 and label 5 give (2 << 8) + 5 = 517. This assumes the label
                    // id is below 256.
                    int nupLabelFormat = (typeId.ClipId << 8) + typeId.LabelId;
                    // A TypeID that appears twice makes Dictionary.Add throw and stops the import.
                    map.Add(typeId.TypeId, nupLabelFormat);
                    rs.MoveNext();
                }
            }

            return map;
        }

        /// <summary>
        /// Gets the list of devices from the .nup file.
        /// </summary>
        /// <returns>Returns the devices found in .nup.</returns>
        private List<VerifireDevice> GetDevices()
        {
            List<VerifireDevice> systemDevices = new List<VerifireDevice>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + SystemDeviceData.TableName + DevicesOrderBy))
            {
                while (!rs.IsEof)
                {
                    systemDevices.Add(new SystemDeviceData(rs));
                    rs.MoveNext();
                }
            }

            return systemDevices;
        }

        /// <summary>
        /// Gets the list of logic zone devices from the .nup file.
        /// </summary>
        /// <returns>Returns the logic zone devices found in .nup.</returns>
        private List<VerifireDevice> GetLogicZoneDevices()
        {
            List<VerifireDevice> systemDevices = new List<VerifireDevice>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + LogicZoneDeviceData.TableName + " ORDER BY [NodeAddress], [LogicZone] ASC"))
            {
                while (!rs.IsEof)
                {
                    systemDevices.Add(new LogicZoneDeviceData(rs));
                    rs.MoveNext();
                }
            }

            return systemDevices;
        }

        /// <summary>
        /// Gets the mapping list.
        /// </summary>
        /// <returns>Returns the mapping list of devices found in .nup.</returns>
        private StringDictionary GetCcbe()
        {
            StringDictionary ccbeMap = new StringDictionary();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + DevicePointMappingList.TableName))
            {
                while (!rs.IsEof)
                {
                    DevicePointMappingList list = new DevicePointMappingList(rs);
                    switch (list.MappedType)
                    {
                        case (int)VerifireDeviceClass.Zone:
                        case (int)VerifireDeviceClass.ZoneTextDisplay:
                        case (int)VerifireDeviceClass.ZoneForeign:
                        case (int)VerifireDeviceClass.ZoneRemote:
                        case (int)VerifireDeviceClass.LogicZone:
                            // A mapped node of 0 means the mapping points to its own node, so the
                            // row's NodeAddress is used instead.
                            int node = list.MappedNode == 0 ? list.NodeAddress : list.MappedNode;
                            if (node > 0 && list.MappedSubAddress >= 0)
                            {
                                string key = GetZoneCcbeKey(node, list.MappedType, list.MappedSubAddress);
                                if (!ccbeMap.ContainsKey(key))
                                {
                                    // Only the key matters here; the dictionary is used as a set.
                                    ccbeMap.Add(key, null);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    rs.MoveNext();
                }
            }

            return ccbeMap;
        }

        /// <summary>
        /// Gets the point labels for each point address.
        /// </summary>
        /// <returns>The list of point addresses.</returns>
        private List<DvcAudioMatrixPoints> GetPamPoints()
        {
            List<DvcAudioMatrixPoints> pamPoints = new List<DvcAudioMatrixPoints>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + DvcAudioMatrixPoints.TableName))
            {
                while (!rs.IsEof)
                {
                    pamPoints.Add(new DvcAudioMatrixPoints(rs));
                    rs.MoveNext();
                }
            }

            return pamPoints;
        }

        /// <summary>
        /// Gets the daa devices used in .nup.
        /// </summary>
        /// <returns>The list of <see cref="VerifireDevice"/>.</returns>
        private List<VerifireDevice> GetDaaDevices()
        {
            List<VerifireDevice> devices = new List<VerifireDevice>();
            List<DaaSystemData> daaSystemData = new List<DaaSystemData>();
            using (IRecordset rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + DaaSystemData.TableName))
            {
                while (!rs.IsEof)
                {
                    daaSystemData.Add(new DaaSystemData(rs));
                    rs.MoveNext();
                }
            }

            daaSystemData.ForEach(daaSysData =>
            {
                // Version 2 boards expose 8 circuits while the rest expose 4.
                bool isV2 = Version >= 6.0 && daaSysData.BoardId == "12289";
                int circuitsPerDaa = isV2 ? 8 : 4;

                for (int i = 0; i < circuitsPerDaa; ++i)
                {
                    if (daaSysData.HasSpeaker[i])
                    {
                        VerifireDevice device = new VerifireDevice
                        {
                            DeviceClass = (int)VerifireDeviceClass.Amplifier,
                            Node = daaSysData.Node,
                            TypeId = 0,
                            Address1 = daaSysData.Daa,
                            Address2 = i + 1,
                        };

                        if (isV2)
                        {
                            device.Label = $"Speaker {device.Address2}";
                        }
                        else
                        {
                            device.Label = daaSysData.Label[i];
                        }

                        devices.Add(device);
                    }
                }
            });

            return devices;
        }

        private static string GetZoneCcbeKey(int node, int zoneType, int zone)
        {
            return $"{node}-{zoneType}-{zone}";
        }

        private List<string> GetACSMappedZoneLabels()
        {
            List<string> labels = new List<string>();

            // Only rows with DSNumValue2 equal to 64 or 208 count as mapped zones.
            using (var rs = this.VerifierToolsDatabase.GetRecordset(SqlSelectStarFrom + "[ACSPointsExt]" + " where DSNumValue2=64 or DSNumValue2=208 "))
            {
                while (!rs.IsEof)
                {
                    ACSPointsData point = new ACSPointsData(rs);

                    string zoneLabel = point.SourceLabel;

                    if (!labels.Contains(zoneLabel))
                    {
                        labels.Add(zoneLabel);
                    }

                    rs.MoveNext();
                }
            }

            return labels;
        }

        /// <summary>
        /// The .nup global data.
        /// </summary>
        private sealed class Globals
        {
            /// <summary>
            /// Creates a new instance of the <see cref="Globals"/> class.
            /// </summary>
            /// <param name="db">The database to read from.</param>
            internal Globals(IDatabase db)
            {
                IRecordset rs = db.GetRecordset("SELECT [Product ID] FROM [Globals]");
                if (!rs.IsEof)
                {
                    string productName = rs[0].ToString();
                    // The product string must start with "VeriFire Tools "; the rest is parsed as
                    // the version number, for example "VeriFire Tools 6.0" gives 6.0.
                    productName = productName.Remove(0, "VeriFire Tools ".Length);
                    // When the Globals table has no rows, Version stays 0, so the database fails
                    // the minimum version check.
                    this.Version = double.Parse(productName.Trim(), CultureInfo.InvariantCulture);
                }

                rs.Close();
            }

            /// <summary>
            /// Gets the version of the .nup database.
            /// </summary>
            internal double Version { get; }
        }

        /// <summary>
        /// SystemGenData from verifire db.
        /// </summary>
        private sealed class SystemGenData : VerifireNode
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "[SystemGenData]";

            /// <summary>
            /// Initializes a new instance of the <see cref="SystemGenData"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has node data.</param>
            public SystemGenData(IRecordset rs)
            {
                this.NodeNumber = ToInt(rs["NodeAddress"]);
                this.PanelLabel = rs["SystemNormalMessage"].ToString().Trim();
                this.NodeType = ToInt(rs["HardwareID"]);
            }
        }

        /// <summary>
        /// Component types mapping from VerifIreTools .nup -> symbol.kv file.
        /// Used with "NupIdMap.kv" file that maps to a symbol found in the kv file.
        /// </summary>
        private sealed class DeviceTypeId
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "[DeviceTypeID]";

            /// <summary>
            /// Initializes a new instance of the <see cref="DeviceTypeId"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has device type data.</param>
            public DeviceTypeId(IRecordset rs)
            {
                this.TypeId = ToInt(rs["TypeID"]);
                this.ClipId = ToInt(rs["ClipID"]);
                this.LabelId = ToInt(rs["TypeCodeLabelID"]);
            }

            /// <summary>
            /// Gets the device type id.
            /// </summary>
            public int TypeId { get; }

            /// <summary>
            /// Gets the device clip id.
            /// </summary>
            public int ClipId { get; }

            /// <summary>
            /// Gets the device label id.
            /// </summary>
            public int LabelId { get; }
        }

        /// <summary>
        /// Defines the SystemDeviceData database table.
        /// </summary>
        private sealed class SystemDeviceData : VerifireDevice
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "[SystemDeviceData]";

            /// <summary>
            /// Initializes a new instance of the <see cref="SystemDeviceData"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has device data.</param>
            public SystemDeviceData(IRecordset rs)
            {
                this.Node = ToInt(rs["NodeAddress"]);
                this.Address1 = ToInt(rs["LoopSelection"]);
                this.Address2 = ToInt(rs["DeviceAddress"]);
                this.DeviceClass = ToInt(rs["DeviceType"]);
                this.TypeId = ToInt(rs["TypeID"]);

                // These two reads cast to AdoRecordset, so SystemDeviceData works only with that
                // recordset type.
                string devLabel = ((AdoRecordset)rs)["DeviceLabel"].ToString();
                string extendedLabel = ((AdoRecordset)rs)["ExtendedLabel"].ToString();
                this.Label = (devLabel.Trim() + " " + extendedLabel.Trim()).Trim();
            }
        }

        /// <summary>
        /// Defines the LogicZoneDeviceData database table.
        /// </summary>
        private sealed class LogicZoneDeviceData : VerifireDevice
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "[LogicEquations]";

            /// <summary>
            /// Initializes a new instance of the <see cref="LogicZoneDeviceData"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has device data.</param>
            public LogicZoneDeviceData(IRecordset rs)
            {
                this.Node = ToInt(rs["NodeAddress"]);
                this.Address2 = ToInt(rs["LogicZone"]);
                this.DeviceClass = (int)VerifireDeviceClass.LogicZone;
                this.TypeId = 0;
                this.Label = "";
            }
        }

        private sealed class DevicePointMappingList
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "DevicePointMappingList";

            /// <summary>
            /// Initializes a new instance of the <see cref="DevicePointMappingList"/> class.
            /// </summary>
            /// <param name="reader">The recordset that has device data.</param>
            public DevicePointMappingList(IRecordset reader)
            {
                this.NodeAddress = ToInt(reader["NodeAddress"]);
                this.MappedNode = ToInt(reader["MappedNode"]);
                this.MappedSubAddress = ToInt(reader["MappedSubAddress"]);
                this.MappedType = ToInt(reader["MappedType"]);
            }

            /// <summary>
            /// Gets the node address.
            /// </summary>
            public int NodeAddress { get; }

            /// <summary>
            /// Gets the mapped node address.
            /// </summary>
            public int MappedNode { get; }

            /// <summary>
            /// Gets the mapped sub address.
            /// </summary>
            public int MappedSubAddress { get; }

            /// <summary>
            /// Gets the mapped type.
            /// </summary>
            public int MappedType { get; }
        }

        /// <summary>
        /// Contains Pam devices from .nup database.
        /// </summary>
        private sealed class DvcAudioMatrixPoints : VerifireDevice
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "DvcAudioMatrixPoints";

            /// <summary>
            /// Initializes a new instance of the <see cref="DvcAudioMatrixPoints"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has device data.</param>
            public DvcAudioMatrixPoints(IRecordset rs)
            {
                this.Node = ToInt(rs["NodeAddress"]);
                this.Address1 = ToInt(rs["InputNumber"]);
                this.Address2 = ToInt(rs["AmplifierNumber"]);
                this.Address3 = ToInt(rs["SpeakerCircuitNumber"]);

                // SIGNAL/ALARM
                //// SIGNAL/ALARM is used to indicate the amps ability to handle any input in the PAM and route it to its associated speaker.
                if (this.Address2 == 33)
                {
                    this.DeviceClass = (int)VerifireDeviceClass.AmpSignalInput;
                    this.Label = string.Format("I{0:0000}NET", this.Address1);
                }

                // C_ALL
                //// C_ALL is used to indicate the amps ability to handle any zone that has a speaker associated with it.
                else if (this.Address2 == 63)
                {
                    this.DeviceClass = (int)VerifireDeviceClass.AmpTemporalInput;
                    this.Label = string.Format("I{0:0000}ALL", this.Address1);
                }
                else
                {
                    this.DeviceClass = (int)VerifireDeviceClass.AmpZoneSpecific;
                    this.Label = string.Format("Input {0} Amplifier {1} Speaker {2}", this.Address1, this.Address2, this.Address3);
                }
            }
        }

        /// <summary>
        /// Contains Daa devices from .nup file.
        /// </summary>
        private sealed class DaaSystemData
        {
            /// <summary>
            /// The table name.
            /// </summary>
            internal const string TableName = "DaaSystemData";

            /// <summary>
            /// Initializes a new instance of the <see cref="DaaSystemData"/> class.
            /// </summary>
            /// <param name="rs">The recordset that has device data.</param>
            public DaaSystemData(IRecordset rs)
            {
                this.Node = ToInt(rs["NodeID"]);
                this.Daa = ToInt(rs["DaaNumber"]);
                this.BoardId = rs["BoardID"].ToString();

                // A version 2 board (12289) has circuits E through H as well.
                for (int i = 0; i < (this.BoardId == "12289" ? 8 : 4); ++i)
                {
                    // 65 + i gives the circuit letters A through H, which name the circuit
                    // columns.
                    string circuit = ((char)(65 + i)).ToString();
                    this.HasSpeaker[i] = (bool)rs["SpeakerCircuit" + circuit + "Installed"];
                    if (this.HasSpeaker[i])
                    {
                        StringBuilder labelBuilder = new StringBuilder();
                        labelBuilder.Append(rs["PointLabelCircuit" + circuit]);
                        labelBuilder.Append(" ");
                        labelBuilder.Append(rs["ExtendedLabelCircuit" + circuit]);
                        Label[i] = labelBuilder.ToString().Trim();
                    }
                }
            }

            /// <summary>
            /// Gets the node address.
            /// </summary>
            public int Node { get; }

            /// <summary>
            /// Gets the DAA address.
            /// </summary>
            public int Daa { get; }

            /// <summary>
            /// Gets the board id.
            /// </summary>
            public string BoardId { get; }

            /// <summary>
            /// Gets the speakers installed.
            /// </summary>
            public bool[] HasSpeaker { get; } = new bool[8];

            /// <summary>
            /// Gets the speaker labels.
            /// </summary>
            public string[] Label { get; } = new string[8];
        }
    }
}
