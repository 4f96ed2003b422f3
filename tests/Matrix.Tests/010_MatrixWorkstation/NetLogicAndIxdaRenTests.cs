using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.IxdaRen;
using Matrix.Workstation.NetLogic;
using Matrix.Workstation.Users;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // NetLogic (equations, their evaluation and Formulas.mdb) and the IxdaRen explorer, as NetLogicModule and the explorer's
    // pane factory wire them (the modules' views don't load under Mono). Network North has node N1 (node type 9, whose menu NFS.cfg
    // offers Activate, 7) with devices L1D1 and L1D2.
    [Collection("MatrixApplication")]
    public sealed class NetLogicAndIxdaRenTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "NetLogicAndIxdaRenTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly KeyPermissions key;
        private readonly ClientTransport transport;
        private readonly IUserLoginService login;
        private readonly CommandLogger logger;
        private readonly CommandFileLocator locator;
        private readonly int north;
        private readonly string formulas;

        public NetLogicAndIxdaRenTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.PlugInFileDirectory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (9, 'Panel', 'NFS')");
            File.WriteAllLines(Path.Combine(fs.Applications.PlugInFileDirectory, "NFS.cfg"), new[] { "[1]", "Name=Activate", "CommandId=7" });
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            key = new KeyPermissions(new HardwareKey());
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "L1D1", "N1/L1D1", 5, 0, "");
                db.NewDevice(ref device, north, "N1", "L1D2", "N1/L1D2", 5, 0, "");
                cache.Load(db);
            }
            var user = new User(new DbUser { FirstName = "Ann" });
            login = new DataInitializationTests.Double<IUserLoginService>((n, a) => n == "get_UserChanged" ? new Subject<User>() : n == "get_User" ? user : null).Object;
            transport = new ClientTransport(cache, new Aggregator(), new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), key, data, login);
            logger = new CommandLogger(new SystemLogger(new HistoryWriter(null), new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data)), cache);
            locator = new CommandFileLocator(fs, mstStat);
            formulas = Path.Combine(root, "Formulas.mdb");
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        // A device command the seam recorded: action, network, node, device, and its sub code (1: the inverse).
        private static string[] Commands(Seam client) => client.Sent.Where(c => c.Name == "Send").Select(c =>
        {
            var message = (byte[])c.Arguments[1];
            var r = new MatrixTcpProtocolReader(message);
            return $"{r.Action} {c.Arguments[0]} {r.GetUnicode()} {r.GetValue()} {r.GetUnicode()} {message[4]}";
        }).ToArray();

        // An equation (inverted conditions and group, any-fields) serialises back to its own text; one cut short is refused
        // (no equation, no conditions). Saved through the equation cache into Formulas.mdb, it reads back with its outputs.
        [Fact]
        public void AnEquationRoundTripsThroughTheParserAndFormulasDatabase()
        {
            const string text = "~(X1.N2.D3.T4.E2555)+(X1.N*.D*.T*.E000*)~-((X2.NA.DB.T*.E2551)+~(X3.N*.D*.T7.E0002))";
            var parsed = new NetLogicEquationParser().Convert(text);
            Assert.Equal(text, new NetLogicEquationSerializer().Convert(parsed.Equation));
            Assert.Equal(new[] { "True 1 2 3 4 True 5", "False 1    False ", "False 2 A B  True 1", "True 3   7 False 2" },
                parsed.Conditions.Select(c => $"{c.IsInverted} {c.Network} {c.Node} {c.Device} {c.DeviceType} {c.IsOffnormal} {c.Status}"));
            var refused = new NetLogicEquationParser().Convert("(X1.N2.D3");
            Assert.Null(refused.Equation);
            Assert.Empty(refused.Conditions);

            NetLogicDB.Create(formulas);
            var output = new NetLogicOutput("Doors", north, "N1", "L1D2", true, 7, 1);
            new NetLogicEquationCache(new NetLogicDB(formulas))
                .Add(new Matrix.Workstation.NetLogic.NetLogicEquation("Doors", "Lobby", true, parsed.Equation, parsed.Conditions, new[] { output }));
            var read = new NetLogicEquationCache(new NetLogicDB(formulas));
            read.Load();
            var equation = read.Single();
            Assert.Equal(("Doors", "Lobby", true, text), (equation.Name, equation.Comments, equation.IsEnabled, new NetLogicEquationSerializer().Convert(equation.Logic)));
            Assert.Equal($"{north} N1 L1D2 True 7 1", string.Join(" ", equation.Outputs.Select(o => $"{o.Network} {o.Node} {o.Device} {o.IsTracking} {o.Action} {o.SequenceNumber}")));
        }

        // The V332 upgrade drops the old item list, the old indexed and unmapped fields of both tables, and keeps the
        // equations; run again it does nothing.
        [Fact]
        public void TheV332UpgradeDropsTheOldLayoutAndKeepsTheEquations()
        {
            var file = formulas;
            NetLogicDB.Create(file);
            new NetLogicDB(file).Write(new Matrix.Common.Db.NetLogicEquation("Doors", "(X1.N2.D3.T4.E255005)", true, ""));
            var old = new[] { "ActivateTimer", "SecondsUntil", "Pulsed", "SecondsWhile", "SecondarySite", "SecondaryNode", "SecondaryInput", "SecondaryOutput", "Activate", "QNormal", "ConditionState", "Repeat" };
            using (var db = new DaoDatabase(file, NetLogicDB.DatabasePassword))
            {
                var definition = new DaoDatabaseDefinition(db);
                db.Execute("CREATE TABLE [ItemList] ([Item] TEXT)");
                db.Execute("INSERT INTO [ItemList] ([Item]) VALUES ('x')");
                foreach (var field in old)
                    definition.AddField("Conditions", new FieldDefinition(field, FieldTypeDefinition.LONGINTEGER, false));
                foreach (var field in new[] { "SecondarySite", "SecondaryNode", "SecondaryInput" })
                    db.Execute($"CREATE INDEX [{field}] ON [Conditions] ([{field}])");
                foreach (var field in new[] { "Activate", "Queue", "Interval", "QTracking", "Active", "OnNormal", "OutputType", "OutputNodeType" })
                    definition.AddField("Output", new FieldDefinition(field, FieldTypeDefinition.LONGINTEGER, false));
            }

            for (var i = 0; i < 2; i++)
                using (var db = new DaoDatabase(file, NetLogicDB.DatabasePassword))
                {
                    var definition = new DaoDatabaseDefinition(db);
                    new NetLogicDatabaseV332Upgrade(db, definition).Upgrade();
                    Assert.False(definition.HasTable("ItemList"));
                    Assert.False(old.Any(f => definition.HasField("Conditions", f)) || definition.HasField("Output", "OutputNodeType"));
                }
            Assert.Equal("Doors", new NetLogicDB(file).GetEquations().Single().Name);
        }

        // The evaluator sets an equation's outputs from the device states: the first pass finds L1D1 normal and reverses
        // the tracking output; L1D1 going off-normal activates it; an output on a device not configured is skipped.
        [Fact]
        public void TheEvaluatorSetsTheOutputsFromTheDeviceStates()
        {
            var configuration = new NetLogicConfiguration(new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), cache, data);
            var client = new NetLogicClient(cache, configuration);
            // The licence stand-in refuses NetLogic, so no kernel client is made: the test gives it the seam's stand-in.
            var seam = new Seam();
            typeof(NetLogicClient).GetField("<Client>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, seam);
            var evaluator = new NetLogicEvaluator(client, new NetLogicCommandServiceFactory(locator, new CommandPermissions(cache, login, key)), logger, configuration);
            var parsed = new NetLogicEquationParser().Convert($"(X{north}.NN1.DL1D1.T*.E255*)");
            var equations = new[] { new Matrix.Workstation.NetLogic.NetLogicEquation("Doors", "", true, parsed.Equation, parsed.Conditions,
                new[] { new NetLogicOutput("Doors", north, "N1", "L1D2", true, 7, 1), new NetLogicOutput("Doors", north, "N1", "L9D9", true, 7, 2) }) };

            evaluator.EvaluateEquations(equations);
            seam.Deliver(new EvntPlStructEvent { Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" }, Status = new EvntPlStructStatus { Num = 3 } });
            seam.Service();
            evaluator.EvaluateEquations(equations);
            evaluator.EvaluateEquations(equations);

            Assert.Equal(new[] { $"7 {north} N1 9 L1D2 1", $"7 {north} N1 9 L1D2 0" }, Commands(seam));
        }

        // An equation added in the NetLogic pane (named through the prompt, its condition any off-normal state
        // of L1D1, its action Activate on L1D2) is saved into Formulas.mdb, shown by the pane when it loads again, and, read back
        // as NetLogicService reads the cache, evaluated: L1D1 going off-normal activates L1D2 through the client seam.
        [Fact]
        public void AnEquationAddedInTheNetLogicPaneIsSavedAndEvaluated()
        {
            NetLogicDB.Create(formulas);
            var factory = new NetLogicCommandServiceFactory(locator, new CommandPermissions(cache, login, key));
            var dialog = new DataInitializationTests.Double<IDialogService>((n, a) => n == "OpenTextInputPrompt" ? "Doors" : (object)null).Object;
            // The module's NetLogicService loads the equation cache that the pane shares.
            NetLogicEquationCache Equations()
            {
                var equations = new NetLogicEquationCache(new NetLogicDB(formulas));
                equations.Load();
                return equations;
            }
            NetLogicPaneViewModel Pane() => new NetLogicPaneViewModel(dialog, Equations(), new NetLogicEditorOptionCache(cache, factory, mstStat), data, null);

            var pane = Pane();
            pane.LoadCommand.Execute(null);
            pane.AddEquationCommand.Execute(null);
            var condition = pane.CurrentEquation.Conditions.Single();
            condition.Network = condition.Networks.Single(n => n.Id == north);
            condition.Node = condition.Network.Nodes.Single(n => n.Address == "N1");
            condition.Device = condition.Node.Devices.Single(d => d.Address == "L1D1");
            condition.OffnormalStatus = condition.OffnormalStatuses.Single(s => s.IsAny);
            pane.CurrentEquation.AddOutputCommand.Execute(null);
            var output = pane.CurrentEquation.Outputs.Single();
            output.Device = output.Devices.Single(d => d.Address == "L1D2");
            Assert.Equal("Activate", output.Action.Name);
            pane.SaveCommand.Execute(null);

            var reloaded = Pane();
            reloaded.LoadCommand.Execute(null);
            Assert.Equal("Doors", reloaded.Equations.Single().Name);
            var saved = Equations();
            var configuration = new NetLogicConfiguration(new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), cache, data);
            var client = new NetLogicClient(cache, configuration);
            var seam = new Seam();
            typeof(NetLogicClient).GetField("<Client>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, seam);
            var evaluator = new NetLogicEvaluator(client, factory, logger, configuration);
            evaluator.EvaluateEquations(saved.ToList());
            seam.Deliver(new EvntPlStructEvent { Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" }, Status = new EvntPlStructStatus { Num = 3 } });
            seam.Service();
            evaluator.EvaluateEquations(saved.ToList());

            Assert.Equal(new[] { $"7 {north} N1 9 L1D2 0" }, Commands(seam));

            // A new equation not saved is dropped when the user picks another and declines to save; the pick is current.
            var gates = new DataInitializationTests.Double<IDialogService>((n, a) => n == "OpenTextInputPrompt" ? "Gates" : (object)false).Object;
            var pane2 = new NetLogicPaneViewModel(gates, Equations(), new NetLogicEditorOptionCache(cache, factory, mstStat), data, null);
            pane2.LoadCommand.Execute(null);
            var doors = pane2.Equations.Single();
            pane2.AddEquationCommand.Execute(null);
            pane2.CurrentEquation = doors;
            Assert.Equal((doors, 1), (pane2.CurrentEquation, pane2.Equations.Count));

            // The single-sided flags are announced with the conditions already changed: a condition added beside the "any"
            // one, then the "any" one removed, leaves none partly single-sided.
            var partial = new List<bool>();
            doors.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(doors.IsPartialSingleSided)) partial.Add(doors.IsPartialSingleSided); };
            var any = doors.Conditions.Single();
            ((System.Windows.Input.ICommand)any.AddCommand).Execute(null);
            ((System.Windows.Input.ICommand)any.RemoveCommand).Execute(null);
            Assert.Equal(new[] { true, false }, partial);
        }

        // A stored equation whose NOT covers a group, shown in the pane and converted back to be saved unchanged, keeps that NOT
        // and leaves its conditions as they are.
        [Fact]
        public void AnInvertedGroupKeepsItsNotWhenShownAndSavedAgain()
        {
            var text = $"~((X{north}.NN1.DL1D1.T*.E255*)+(X{north}.NN1.DL1D2.T*.E255*))";
            NetLogicDB.Create(formulas);
            new NetLogicDB(formulas).Write(new Matrix.Common.Db.NetLogicEquation("Doors", text, true, ""));
            var equations = new NetLogicEquationCache(new NetLogicDB(formulas));
            equations.Load();
            var factory = new NetLogicCommandServiceFactory(locator, new CommandPermissions(cache, login, key));
            var pane = new NetLogicPaneViewModel(null, equations, new NetLogicEditorOptionCache(cache, factory, mstStat), data, null);
            pane.LoadCommand.Execute(null);

            Assert.DoesNotContain(pane.CurrentEquation.Conditions, c => c.IsInverted);
            var logic = new NetLogicConditionViewModelToLogicEquationConverter().Convert(pane.CurrentEquation.EquationTree.Single());
            Assert.Equal(text, new NetLogicEquationSerializer().Convert(logic));
        }

        // Loading the explorer sends the root tree request that IxdaRenMessageWriter writes (marker, the root id, packet 1,
        // type tree) to the node; the reply read by IxdaRenMessageReader lists its objects, named with the node at the root, a
        // sub-tree object waiting to load.
        [Fact]
        public void TheExplorerRequestsTheTreeAndListsTheObjects()
        {
            var node = cache.GetNode(Node.GetKey(north, "N1"));
            var ixdaRen = new IxdaRenTransport(transport, new IxdaRenCommandAccessor(locator, new CommandPermissions(cache, login, key)), login, logger, node);
            var explorer = new IxdaRenExplorerPaneViewModel(null, ixdaRen, null);
            explorer.LoadCommand.Execute(null);

            var sent = Seam.FromHandle(transport.GetHandle()).Sent.Single(c => c.Name == "Send");
            var reader = new MatrixTcpProtocolReader((byte[])sent.Arguments[1]);
            Assert.Equal(("N1", north), (reader.GetAddress().Item1, sent.Arguments[0]));
            var request = reader.GetAsciiFixedLength(-1);
            Assert.Equal("0009000", request.Substring(0, 7));
            Assert.Equal(new byte[] { 128 }.Concat(Encoding.ASCII.GetBytes(IxdaRenMessageReader.RootDeviceId)).Concat(new byte[] { 0, 1, 0 }), HasciiConvert.ToByteArray(request.Substring(7)));

            // The reply, packet 1 of 1 with two rows (flags: 1 sub-tree, 2 properties; a command mask; the id; the text).
            var reply = new List<byte>(Encoding.ASCII.GetBytes(IxdaRenMessageReader.RootDeviceId)) { 0, 1, 0, 1, 2 };
            foreach (var (flags, id, name) in new[] { ((byte)3, "LOOP0001", "Loop 1"), ((byte)2, "PSU00001", "Power") })
                reply.AddRange(new byte[] { flags, 0, 0, 0, 1 }.Concat(Encoding.ASCII.GetBytes(id)).Concat(Encoding.BigEndianUnicode.GetBytes(name + "\n")));
            var items = new IxdaRenMessageReader().ReadTreeItems(reply.ToArray(), "N1");
            Assert.Equal((1, 1), (items.PacketNumber, items.TotalPacketCount));
            // The transport hands the reply on from the UI thread's dispatcher, which Mono lacks: the test raises its TreeUpdate.
            var update = (EventHandler<IxdaRenTreeEventArgs>)typeof(IxdaRenTransport).GetField("TreeUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ixdaRen);
            update(ixdaRen, new IxdaRenTreeEventArgs(new IxdaRenRequest(IxdaRenMessageReader.RootDeviceId, 1, IxdaRenRequestType.Tree), items.Data));

            Assert.Equal(new[] { "LOOP0001 N1 (Loop 1) 1", "PSU00001 N1 (Power) 0" }, explorer.Objects.Select(o => $"{o.Id} {o.Name} {o.Children.Count}"));
        }

        private sealed class Aggregator : IEventAggregator
        {
            public IObservable<T> GetEvent<T>() => new Subject<T>();

            public void Publish<T>(T e) { }
        }
    }
}
