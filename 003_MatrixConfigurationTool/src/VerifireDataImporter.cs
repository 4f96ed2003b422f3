/*
 * Imports panel and device data from a Verifire tools database into the Matrix database. The
 * static Import tries the classic importer first and the NUP importer second, runs whichever
 * reports a valid database, and wraps the outcome in PanelDatabaseImportResult. The abstract base
 * holds the shared steps: ImportNode creates missing nodes with addresses such as N005 and adds
 * each node's panel point, and ImportDevice creates or updates points whose address comes from the
 * device class. Subclasses must call InitializeImport before ImportNode and import nodes before
 * devices, because devices whose node is absent from the Matrix database are skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Events;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// IsDataImported is true once a recognized database was found and its import ran, even if that
    /// import threw; HasError records the throw.
    /// </summary>
    internal class PanelDatabaseImportResult
    {
        #region Public Properties
        public Boolean IsDataImported { get; }
        public Boolean HasError { get; }
        #endregion

        #region Constructor
        public PanelDatabaseImportResult(Boolean isDataImported, Boolean hasError)
        {
            IsDataImported = isDataImported;
            HasError = hasError;
        }
        #endregion
    }
    /// <summary>
    /// Panel record read from a source table; NodeType holds an NfnNodeType value that ImportNode
    /// translates through NodeTypeMap.
    /// </summary>
    internal abstract class VerifireNode
    {
        #region Fields
        internal Int32 NodeNumber;
        internal Int32 NodeType;
        internal String PanelLabel;
        #endregion
    }
    /// <summary>
    /// Point record read from a source table. DeviceClass holds a VerifireDeviceClass value, the
    /// meaning of Address1 to Address3 depends on it as GetPointAddress shows, and TypeId feeds the
    /// per-panel type maps.
    /// </summary>
    internal class VerifireDevice
    {
        #region Fields
        internal Int32 Node;
        internal Int32 Address1;
        internal Int32 Address2;
        internal Int32 Address3;
        internal Int32 DeviceClass;
        internal Int32 TypeId;
        internal String Label;
        #endregion
    }
    internal abstract class VerifireDataImporter : IDisposable
    {
        #region Constants
        /// <summary>
        /// Evaluated once when the type is first used and passed to every AdoDatabase this class
        /// creates.
        /// </summary>
        public static String verifierDatabasePassword = DecryptConfiguration.Decrypt("verifierDbPw");
        protected const String SqlSelectStarFrom = "SELECT * FROM ";
        #endregion

        #region Protected Properties
        /// <summary>
        /// Keyed by node number; Dictionary.Add throws ArgumentException if the same node number is
        /// imported twice, which ends the import as an error.
        /// </summary>
        protected Dictionary<Int32, String> NodeLabels { get; } = new Dictionary<Int32, String>();
        #endregion

        #region Instance Variables
        private IMatrixFileSystem FileSystem { get; }
        protected Int32 NetworkNumber { get; }
        protected IDataStore DataStore { get; }
        protected IDatabase VerifierToolsDatabase { get; }
        protected Dispatcher Dispatcher { get; }
        protected IProgressReporter ProgressMonitor { get; }
        /// <summary>
        /// Null until InitializeImport loads it, and ImportNode reads it, so that call must come
        /// first.
        /// </summary>
        protected KeyValueFile NodeTypeMap { get; set; }
        #endregion

        #region Constructor
        protected VerifireDataImporter(IDataStore dataStore, IMatrixFileSystem fileSystem, String dbPath, Int32 networkNumber, Dispatcher uiDispatcher, IProgressReporter progressMonitor)
        {
            ProgressMonitor = progressMonitor;
            Dispatcher = uiDispatcher;
            DataStore = dataStore;
            FileSystem = fileSystem;
            NetworkNumber = networkNumber;
            // Only constructs the database object; subclasses open and close it around each use.
            VerifierToolsDatabase = new AdoDatabase(dbPath, verifierDatabasePassword);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each candidate importer is created, probed and disposed in turn; the first valid one
        /// runs and returns at once, so the NUP importer is only constructed when the classic probe
        /// fails.
        /// </summary>
        internal static PanelDatabaseImportResult Import(
                                                            IDataStore dataStore, IDialogService dialogService, IMatrixFileSystem fileSystem, IEventAggregator eventAggregator,
                                                            String dbPath, Int32 networkNumber, Dispatcher uiDispatcher, IProgressReporter progressMonitor
                                                        )
        {
            Boolean hasError = false;
            try
            {
                using (var dbAm2020 = new ClassicVerifireDataImporter(dataStore, fileSystem, dbPath, networkNumber, uiDispatcher, progressMonitor))
                {
                    if (dbAm2020.IsValidDb)
                    {
                        // A failure inside the import still reports the data as imported, with
                        // HasError set, so the caller knows the database was recognized.
                        try
                        {
                            dbAm2020.Import();
                        }
                        catch (Exception ex)
                        {
                            hasError = true;
                            LoggerProvider.Current.Log(ex);
                        }
                        return new PanelDatabaseImportResult(true, hasError);
                    }
                }
                using (var dbNup4 = new NupVerifireDataImporter(dataStore, dialogService, fileSystem, dbPath, networkNumber, uiDispatcher, progressMonitor))
                {
                    if (dbNup4.IsValidDb)
                    {
                        try
                        {
                            dbNup4.Import();
                        }
                        catch (Exception ex)
                        {
                            hasError = true;
                            LoggerProvider.Current.Log(ex);
                        }
                        return new PanelDatabaseImportResult(true, hasError);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers construction, the validity probes and disposal; such
                // failures are logged and fall through to a not-imported result without setting
                // HasError themselves.
                LoggerProvider.Current.Log(ex);
            }
            // Reached when neither importer recognizes the database.
            return new PanelDatabaseImportResult(false, hasError);
        }
        /// <summary>
        /// Zero-padded to at least three digits: 5 gives N005, 42 gives N042, 1234 gives N1234.
        /// </summary>
        protected String GetNodeAddress(Int32 nodeNum)
        {
            return String.Format("N{0:000}", nodeNum);
        }
        /// <summary>
        /// Each imported node gets a point of class Panel, which GetPointAddress turns into the
        /// address Panel and TryGetTypeIdFromDeviceClass into a trouble summary point type.
        /// </summary>
        protected void InstantiatePanelDevice(VerifireNode vNode)
        {
            ImportDevice(new VerifireDevice
            {
                Address1 = vNode.NodeNumber,
                DeviceClass = (Int32)VerifireDeviceClass.Panel,
                Node = vNode.NodeNumber
            });
        }
        /// <summary>
        /// Loads the NFN-to-Matrix node type map; must run before ImportNode, and Dispose releases
        /// it.
        /// </summary>
        protected void InitializeImport()
        {
            NodeTypeMap = new KeyValueFile(FileSystem.Applications.NfnToMatrixNodeTypeMapFile);
        }
        protected void ImportNode(VerifireNode vNode)
        {
            // Udact nodes are skipped entirely: no label, no node and no panel point, so unless
            // the node already exists their devices are later dropped by ImportDevice's node
            // check.
            if (vNode.NodeType == (int)NfnNodeType.Udact)
            {
                return;
            }
            var nnum = GetNodeAddress(vNode.NodeNumber);
            NodeLabels.Add(vNode.NodeNumber, vNode.PanelLabel);
            var node = new DbNode();
            // An existing node keeps its name and type; only a missing node is created.
            if (!DataStore.MatrixDb.GetNode(ref node, NetworkNumber, nnum))
            {
                var Name = vNode.PanelLabel.Trim();
                if (Name.Length == 0)
                {
                    // A blank label falls back to the number, so node 7 becomes Node 7.
                    Name = String.Format("Node {0}", vNode.NodeNumber);
                }
                // The source type number is looked up as a decimal string; an unmapped type yields
                // 0, and a non-numeric map value makes Int32.Parse throw.
                var nodeType = Int32.Parse(NodeTypeMap.Get(vNode.NodeType.ToString(), "0"));
                DataStore.MatrixDb.NewNode(ref node, NetworkNumber, nnum, Name, nodeType);
            }
            // Runs for existing and new nodes alike, so the panel point is checked on every
            // import.
            InstantiatePanelDevice(vNode);
        }

        /// <summary>
        /// Imports a given <paramref name="vDevice"/> into the Matrix Database
        /// </summary>
        /// <param name="vDevice">
        /// The <see cref="VerifireDevice"/> to be imported
        /// </param>
        protected void ImportDevice(VerifireDevice vDevice)
        {
            // Computed before the node checks, so the subclass mapping runs even for devices that
            // are then skipped.
            var mDevType = TranslateDeviceType(vDevice);
            var node = new DbNode();
            var nnum = GetNodeAddress(vDevice.Node);
            // Node 0 is never imported.
            if (vDevice.Node == 0)
            {
                return;
            }
            // A device whose node is not in the Matrix database is dropped rather than creating
            // the node.
            if (!DataStore.MatrixDb.GetNode(ref node, NetworkNumber, nnum))
            {
                return;
            }
            var pnum = GetPointAddress(vDevice);

            // Get point address returns null for point types that are not yet supported.
            if (pnum == null)
            {
                return;
            }
            var device = new DbDevice();
            // An existing point is written back only when its type or description differs, so
            // re-importing unchanged data causes no writes.
            if (DataStore.MatrixDb.GetDevice(ref device, NetworkNumber, nnum, pnum))
            {
                if (device.DeviceType != mDevType || device.Description != vDevice.Label)
                {
                    device.Description = vDevice.Label;
                    device.DeviceType = mDevType;
                    DataStore.MatrixDb.WriteDevice(ref device);
                }
            }
            else
            {
                // New points use the label both as description and as the last argument.
                DataStore.MatrixDb.NewDevice(ref device, NetworkNumber, nnum, pnum, vDevice.Label, mDevType, -2, vDevice.Label);
            }

        }
        /// <summary>
        /// Fixed mappings for classes whose Matrix type does not depend on the panel model; for the
        /// rest, such as Detector and Module, it returns false with typeId 0 and the subclass maps
        /// them through its per-panel files.
        /// </summary>
        protected Boolean TryGetTypeIdFromDeviceClass(VerifireDeviceClass devType, out Int32 typeId)
        {
            switch(devType)
            {
                case VerifireDeviceClass.Acs:
                    typeId = (Int32)DeviceTypes.DT_SPEAKER_CIRCUIT;
                    return true;
                case VerifireDeviceClass.DalSpeakerPoint:
                    typeId = (Int32)DeviceTypes.DT_SPEAKER;
                    return true;
                case VerifireDeviceClass.DvcPamPoint:
                case VerifireDeviceClass.DvcNetworkPoint:
                case VerifireDeviceClass.DvcAllSpeakers:
                    typeId = (Int32)DeviceTypes.DT_PRERECORD_ANNUNCIATOR;
                    return true;
                case VerifireDeviceClass.ReleaseZone:
                    typeId = (Int32)DeviceTypes.DT_FORCED_ZONE;
                    return true;
                case VerifireDeviceClass.Zone:
                case VerifireDeviceClass.SpecialZone:
                case VerifireDeviceClass.TroubleZone:
                    typeId = (Int32)DeviceTypes.DT_AUTO_ZONE;
                    return true;
                case VerifireDeviceClass.LogicZone:
                    typeId = (Int32)DeviceTypes.DT_LOGIC_ZONE;
                    return true;
                case VerifireDeviceClass.Panel:
                    typeId = (Int32)DeviceTypes.DT_PANEL_TROUBLE_SUMMARY_POINT;
                    return true;
                default:
                    typeId = 0;
                    return false;
            }
        }
        /// <summary>
        /// Builds the point address within a node from the device class: a Detector with Address1 3
        /// and Address2 17 gives L03D017, a PanelCircuit with 2 and 5 gives PC 02-5. Classes not
        /// listed return null, which ImportDevice skips.
        /// </summary>
        private static String GetPointAddress(VerifireDevice dev)
        {
            switch ((VerifireDeviceClass)dev.DeviceClass)
            {
                case VerifireDeviceClass.Detector:
                    return String.Format("L{0:00}D{1:000}", dev.Address1, dev.Address2);
                case VerifireDeviceClass.Module:
                    return String.Format("L{0:00}M{1:000}", dev.Address1, dev.Address2);
                case VerifireDeviceClass.Zone:
                    // Alarm, Monitor, and CO Zones.
                    return String.Format("Zone{0:000}", dev.Address2);
                case VerifireDeviceClass.SpecialZone:
                    // Waterflow Zone.
                    return String.Format("F-Zn{0:0000}", dev.Address2);
                case VerifireDeviceClass.ReleaseZone:
                    return String.Format("R-Zn{0:0000}", dev.Address2);
                case VerifireDeviceClass.BellCircuit:
                    return String.Format("BC {0:00}", dev.Address2);
                case VerifireDeviceClass.PanelCircuit:
                    return String.Format("PC {0:00}-{1:0}", dev.Address1, dev.Address2);
                case VerifireDeviceClass.Acs:
                    return String.Format("Ann{0:00}PT{1:00}", dev.Address1, dev.Address2);
                case VerifireDeviceClass.LogicZone:
                    return String.Format("L-Zn{0:0000}", dev.Address2);
                case VerifireDeviceClass.TroubleZone:
                    return String.Format("T-Zn{0:000}", dev.Address2);
                case VerifireDeviceClass.Panel:
                    return "Panel";
                case VerifireDeviceClass.DvcPamPoint:
                    // A PAM point with Address2 0 has no address; otherwise 12, 3 and 7 give
                    // 0012A037.
                    if (dev.Address2 == 0)
                    {
                        return null;
                    }
                    return String.Format("{0:0000}A{1:00}{2}", dev.Address1, dev.Address2, dev.Address3);
                case VerifireDeviceClass.DalSpeakerPoint:
                    // Speaker points need a nonzero Address2; 4 and 2 give A04SPK2.
                    if (dev.Address2 == 0)
                    {
                        return null;
                    }
                    return String.Format("A{0:00}SPK{1}", dev.Address1, dev.Address2);
                case VerifireDeviceClass.DvcNetworkPoint:
                case VerifireDeviceClass.DvcAllSpeakers:
                    // Both classes produce the same address for a given Address1, e.g. 5 gives
                    // I0005NET, so they map to the same Matrix point.
                    return String.Format("I{0:0000}NET", dev.Address1);
            }
            return null;
        }
        /// <summary>
        /// Unboxes the integer column types a recordset may return; any other value, including
        /// null, DBNull or a wider integer type, yields 0.
        /// </summary>
        internal static Int32 ToInt(Object obj)
        {
            if (obj is Int32)
            {
                return (Int32)obj;
            }
            if (obj is Int16)
            {
                return (Int16)obj;
            }
            if (obj is Byte)
            {
                return (Byte)obj;
            }
            return 0;
        }
        /// <summary>
        /// Float division truncated toward zero: 3 of 8 gives 37.5, then 37. The classic Import
        /// never passes a total of 0, because its loops then have no items.
        /// </summary>
        protected Int32 ProgressPercentage(Int32 current, Int32 total)
        {
            return (Int32)(((Single)current / (Single)total) * 100.0f);
        }
        /// <summary>
        /// Dispatcher.Invoke blocks until the action has run on the dispatcher's thread, so writes
        /// happen there one at a time and exceptions come back to the caller.
        /// </summary>
        protected void InvokeDispatcher(Action action)
        {
            Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Also marshalled synchronously, so the progress reporter is only touched on the
        /// dispatcher's thread.
        /// </summary>
        protected void SetProgress(Int32 progress)
        {
            Dispatcher.Invoke(new Action(() => ProgressMonitor.SetProgress(progress)));
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Reads the source database and writes it to the Matrix database; the static Import calls
        /// it only after IsValidDb returned true.
        /// </summary>
        protected abstract void Import();
        /// <summary>
        /// Probe that decides whether Import runs for this database.
        /// </summary>
        protected abstract Boolean IsValidDb { get; }
        /// <summary>
        /// Maps a source device to the Matrix device type value ImportDevice stores.
        /// </summary>
        protected abstract Int32 TranslateDeviceType(VerifireDevice dev);
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases the database and the node type map if it was loaded; subclasses holding more
        /// files override this and call it.
        /// </summary>
        public virtual void Dispose()
        {
            VerifierToolsDatabase?.Dispose();
            NodeTypeMap?.Dispose();
        }
        #endregion

    }
    internal sealed class ClassicVerifireDataImporter : VerifireDataImporter
    {
        #region Private Constants
        /// <summary>
        /// AFP-400 table rows, always typed Afp400.
        /// </summary>
        private sealed class Afp400SystemData : VerifireNode
        {
            internal const String TableName = "[Afp400 System Data]";

            public Afp400SystemData(IRecordset rs)
            {
                NodeType = (int)NfnNodeType.Afp400;
                NodeNumber = ToInt(rs["Node ID"]);
                PanelLabel = rs["Label"].ToString().Trim();
            }
        }
        /// <summary>
        /// The 2020 Database flag chooses between Am2020 and Afp1010; its unboxing cast throws if
        /// the column is not a boolean.
        /// </summary>
        private sealed class Am2020SystemData : VerifireNode
        {
            internal const String TableName = "[Am2020 System Data]";

            public Am2020SystemData(IRecordset rs)
            {
                var is2020Db = (Boolean)rs["2020 Database"];
                NodeNumber = ToInt(rs["Node ID"]);
                PanelLabel = rs["Job Name"].ToString().Trim();
                NodeType = is2020Db ? (int)NfnNodeType.Am2020 : (int)NfnNodeType.Afp1010;
            }
        }
        /// <summary>
        /// Loop ID becomes Address1 and Device ID Address2, while Address3 stays 0; the Am2020 row
        /// below uses the same columns.
        /// </summary>
        private sealed class Afp400DeviceData : VerifireDevice
        {
            internal const String TableName = "[Afp400 Device Data]";

            public Afp400DeviceData(IRecordset rs)
            {
                Node = ToInt(rs["Node ID"]);
                Address1 = ToInt(rs["Loop ID"]);
                Address2 = ToInt(rs["Device ID"]);
                DeviceClass = ToInt(rs["Type"]);
                Label = rs["Device Label"].ToString().Trim();
                TypeId = ToInt(rs["Type ID"]);
            }
        }
        private sealed class Am2020DeviceData : VerifireDevice
        {
            internal const String TableName = "[Am2020 Device Data]";

            public Am2020DeviceData(IRecordset rs)
            {
                Node = ToInt(rs["Node ID"]);
                Address1 = ToInt(rs["Loop ID"]);
                Address2 = ToInt(rs["Device ID"]);
                DeviceClass = ToInt(rs["Type"]);
                Label = rs["Device Label"].ToString().Trim();
                TypeId = ToInt(rs["Type ID"]);
            }

        }

        /// <summary>
        /// Sorts device rows by node, loop, class and device number, so each table is imported in
        /// that order.
        /// </summary>
        private const String DevicesOrderBy = " ORDER BY [Node ID], [Loop ID], [Type], [Device ID] ASC";
        #endregion

        #region Constructor
        internal ClassicVerifireDataImporter(IDataStore dataStore, IMatrixFileSystem fileSystem, String dbPath, Int32 importNet, Dispatcher uiDispatcher, IProgressReporter progressMonitor)
            : base(dataStore, fileSystem, dbPath, importNet, uiDispatcher, progressMonitor)
        {
            // Opened here even when IsValidDb later fails; Dispose releases them either way.
            Afp400File = new KeyValueFile(fileSystem.Applications.Afp400ToMatrixDeviceTypeMapFile);
            Am2020File = new KeyValueFile(fileSystem.Applications.Am2020ToMatrixDeviceTypeMapFile);
        }
        #endregion

        #region Instance Fields
        private KeyValueFile Afp400File { get; }
        private KeyValueFile Am2020File { get; }
        #endregion

        #region VerifireDataImporter Overrides
        public override void Dispose()
        {
            base.Dispose();
            Afp400File?.Dispose();
            Am2020File?.Dispose();
        }
        protected override void Import()
        {
            // All rows are read into memory before any Matrix writes, nodes first so each device
            // finds its node.
            VerifierToolsDatabase.Open();
            InitializeImport();
            var nodes = GetNodes();
            var devices = GetDevices();
            var current = 0;
            // Progress is reported before each item, so with a total of 4 it steps 0, 25, 50, 75
            // and never reaches 100 here.
            var total = nodes.Count + devices.Count;
            nodes.ForEach(node =>
            {
                SetProgress(ProgressPercentage(current, total));
                // Node and device writes run on the dispatcher thread through InvokeDispatcher.
                InvokeDispatcher(() => ImportNode(node));
                current++;
            });
            devices.ForEach(device =>
            {
                SetProgress(ProgressPercentage(current, total));
                InvokeDispatcher(() => ImportDevice(device));
                current++;
            });
            VerifierToolsDatabase.Close();
        }
        protected override Int32 TranslateDeviceType(VerifireDevice vtDev)
        {
            var typeId = 0;
            // Classes without a fixed mapping use a per-panel map: AFP400 nodes use the Afp400
            // file and all others the Am2020 file, keyed by TypeId as a decimal string with 0 when
            // unmapped.
            if (!TryGetTypeIdFromDeviceClass((VerifireDeviceClass)vtDev.DeviceClass, out typeId))
            {
                var node = new DbNode();
                // The node's type is read back from the Matrix database, so this relies on
                // ImportNode having created the node.
                DataStore.MatrixDb.GetNode(ref node, NetworkNumber, GetNodeAddress(vtDev.Node));
                var text = String.Empty;
                if (node.NodeType == (Int32)NodeType.NT_NFN_AFP400)
                {
                    text = Afp400File.Get(vtDev.TypeId.ToString(), "0");
                }
                else
                {
                    text = Am2020File.Get(vtDev.TypeId.ToString(), "0");
                }
                // Int32.Parse throws if the map value is not numeric.
                return Int32.Parse(text);
            }
            return typeId;
        }
        protected override Boolean IsValidDb
        {
            get
            {
                // Only the Am2020 system table is probed; any exception while opening or querying
                // marks the database as not classic, and the finally block closes it either way.
                var isValid = true;
                try
                {
                    VerifierToolsDatabase.Open();
                    VerifierToolsDatabase.GetRecordset($"{SqlSelectStarFrom}{Am2020SystemData.TableName}");
                }
                catch
                {
                    isValid = false;
                }
                finally
                {
                    VerifierToolsDatabase.Close();
                }
                return isValid;
            }
        }
        #endregion

        #region Methods
        private List<VerifireNode> GetNodes()
        {
            var nodes = new List<VerifireNode>();
            // AFP-400 nodes come first, then Am2020 nodes, and the import keeps that order.
            GetAfp400Nodes(nodes);
            GetAm2020Nodes(nodes);
            return nodes;
        }
        private void GetAfp400Nodes(List<VerifireNode> nodes)
        {
            // Reads every row until end of file; the recordset is disposed afterwards.
            using (var rs = VerifierToolsDatabase.GetRecordset($"{SqlSelectStarFrom}{Afp400SystemData.TableName}"))
            {
                while (!rs.IsEof)
                {
                    nodes.Add(new Afp400SystemData(rs));
                    rs.MoveNext();
                }
            }
        }
        private void GetAm2020Nodes(List<VerifireNode> nodes)
        {
            using (var rs = VerifierToolsDatabase.GetRecordset($"{SqlSelectStarFrom}{Am2020SystemData.TableName}"))
            {
                while (!rs.IsEof)
                {
                    nodes.Add(new Am2020SystemData(rs));
                    rs.MoveNext();
                }
            }
        }
        private List<VerifireDevice> GetDevices()
        {
            var devices = new List<VerifireDevice>();
            // AFP-400 devices precede Am2020 devices, each table sorted by DevicesOrderBy.
            GetAfp400Devices(devices);
            GetAm2020Devices(devices);
            return devices;
        }
        private void GetAfp400Devices(List<VerifireDevice> devices)
        {
            using (var rs = VerifierToolsDatabase.GetRecordset($"{SqlSelectStarFrom}{Afp400DeviceData.TableName}{DevicesOrderBy}"))
            {
                while (!rs.IsEof)
                {
                    devices.Add(new Afp400DeviceData(rs));
                    rs.MoveNext();
                }
            }
        }
        private void GetAm2020Devices(List<VerifireDevice> devices)
        {
            using (var rs = VerifierToolsDatabase.GetRecordset($"{SqlSelectStarFrom}{Am2020DeviceData.TableName}{DevicesOrderBy}"))
            {
                while (!rs.IsEof)
                {
                    devices.Add(new Am2020DeviceData(rs));
                    rs.MoveNext();
                }
            }
        }
        #endregion
    }
}
