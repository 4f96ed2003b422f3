/*
 * Checks how the module catalog builds, initialises and disposes the workstation's modules, and
 * how an alarm travels from the client seam to the event list and history once the application
 * counts as loaded. The first test reads the catalog's non-public module list by reflection, then
 * uses two probe modules that write to a shared static log to record the order of initialisation
 * and disposal. The second test marks the shared AppExecution as loaded, builds a one-device live
 * system on disk, and joins the transport, history writer, history logger, cache updater and main
 * list over one event aggregator before delivering a connection and an alarm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Unity;
using Xunit;
using static Matrix.Tests.Workstation.WithoutUiThread;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    [Collection("MatrixApplication")]
    public sealed class ModuleCatalogTests : IDisposable
    {
        /// <summary>
        /// Static because the probes are built by a container and hold no reference to the test
        /// instance; it keeps its entries between tests, so it is cleared before use.
        /// </summary>
        private static readonly List<string> Log = new List<string>();
        /// <summary>
        /// A fresh folder per test instance, so tests never share files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ModuleCatalogTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly UnityContainer container = new UnityContainer();
        /// <summary>
        /// Registered in the constructor as an instance, so every module that resolves AppExecution
        /// from this container gets this object, the one the alarm test marks as loaded.
        /// </summary>
        private readonly AppExecution execution = new AppExecution(new ModuleCatalogFactory());

        public ModuleCatalogTests()
        {
            fs = Installation.Create(root);
            container.RegisterInstance(execution);
        }

        public void Dispose()
        {
            // Any exception from the delete is swallowed, so cleanup cannot fail a test.
            try { Directory.Delete(root, true); } catch { }
        }

        internal class Probe : IModule
        {
            /// <summary>
            /// GetType() gives the runtime subclass, so the entry names First or Second rather than
            /// Probe.
            /// </summary>
            void IModule.Initialize() => Log.Add("initialize " + GetType().Name);

            public void Dispose() => Log.Add("dispose " + GetType().Name);
        }

        internal sealed class First : Probe { }

        internal sealed class Second : Probe { }

        // Behind the licence gate: Unity builds all 32 modules, once each, in the factory's order; Load initialises them
        // in that order and Dispose goes back the other way (shown on two probe modules: the real ones' panes and windows don't
        // load under Mono). Under Mono the load stops in the first module, ModularizationModule (its IPC channel is not
        // securable), so no module after it is initialised.
        [Fact]
        public void TheCatalogLoadsTheModulesInOrderAndDisposesThemInReverse()
        {
            var catalog = new ModuleCatalogFactory().Create(container);
            // Modules is a non-public instance property; ToList keeps the catalog's order for the
            // position checks below.
            var modules = ((ICollection<Type>)catalog.GetType().GetProperty("Modules", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(catalog)).ToList();
            Assert.Equal(32, modules.Count);
            Assert.Equal(new[] { typeof(ModularizationModule), typeof(DataModule) }, modules.Take(2));
            Assert.Equal(typeof(WorkstationWindowModule), modules.Last());
            // Two resolves of each type giving the same object shows that each module is
            // registered as a single instance.
            Assert.All(modules, m => Assert.Same(container.Resolve(m), container.Resolve(m)));

            Log.Clear();
            // The probes go after the 32 real modules, so they are reached only if every module
            // before them initialises.
            catalog.AddModule<First>().AddModule<Second>();
            // Load throws from the first real module, and the empty log below proves neither
            // probe's Initialize ran.
            Assert.ThrowsAny<RemotingException>(() => catalog.Load());
            Assert.Empty(Log);

            // A separate catalog on a new container holding only the two probes, so Load can get
            // through them.
            var probes = new ModuleCatalog(new UnityContainer()).AddModule<First>().AddModule<Second>();
            probes.Load();
            ((IDisposable)probes).Dispose();
            Assert.Equal(new[] { "initialize First", "initialize Second", "dispose Second", "dispose First" }, Log);
        }

        // After the start (IsLoaded), a fire alarm handed in through the client seam reaches the main event list and the
        // history, over the aggregator that ModularizationModule makes (its channel stops it under Mono), joined as ClientModule, HistoryModule, LiveDataModule and
        // EventListModule join them. Their panes keep the modules from initialising under Mono, and the cache updater's
        // subscription is the UI thread's (SubscribeUi), so the test hands it each client event.
        [Fact]
        public void AnAlarmFromTheSeamAfterTheStartReachesTheMainEventListAndTheHistory()
        {
            // A real aggregator, so events published by the transport reach the updater, the list
            // and the history logger.
            var aggregator = new EventAggregator();
            ((ISubject<bool>)typeof(AppExecution).GetField("_isLoaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(execution)).OnNext(true);

            // The history template has to exist before the initializer below sets up the live
            // history database.
            HistoryDB.Create(fs.Applications.HistoryDbTemplateFile);
            var permissions = new KeyPermissions(new HardwareKey());
            var data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), permissions);
            var configuration = new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile);
            var login = new Login();
            login.Set(SecurityOptionsEnum.FieldAcknowledge);
            int north;
            // MatrixDb.Create needs the live system folder to exist first.
            Directory.CreateDirectory(fs.LiveSystem.Directory);
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            using (var mstStat = new MstStatDB(fs.Applications.MstStatDbFile))
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var cache = new MatrixDataCache(mstStat, new MatrixData());
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                // The database assigns the network number and returns it through the ref argument;
                // every later address uses it.
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "L1D1", "Lobby smoke", 5, 0, "");
                // Loading the cache is what lets the alarm's network, node and point resolve to
                // the Lobby smoke device.
                cache.Load(db);

                var history = new HistoryDB(fs.LiveData.HistoryDbFile);
                using (var writer = new HistoryWriter(history))
                using (var transport = new ClientTransport(cache, aggregator, configuration, permissions, data, login))
                using (new ClientHistoryLogger(aggregator, data, writer, cache))
                {
                    new HistoryDatabaseInitializer(fs).Run();
                    // The writer is initialised only after the initializer has set up the history
                    // database it writes to.
                    writer.Initialize();
                    var updater = Create<MatrixDataCacheUpdater>(cache, configuration, aggregator, mstStat, data, null, permissions);
                    var mainList = EventListTests.MainList(aggregator, data);
                    // Disposing this subscription at the end of the block stops the updater from
                    // receiving further client events.
                    using (aggregator.GetEvent<ClientTransportEventEvent>().Subscribe(e => Call(updater, "OnClientEventUpdate", e)))
                    {
                        var client = Seam.FromHandle(transport.GetHandle());
                        client.Deliver(new ClientStructConn { Net = north, Addr = new AppAddr { IP = new byte[] { 10, 0, 0, 5 }, AppType = (int)AppType.NfnGateway }, State = ClientEnumConnState.StateConnected });
                        client.Deliver(new EvntPlStructEvent
                        {
                            Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" },
                            Status = new EvntPlStructStatus { Num = 1, EngNorm = "Fire Normal", EngOff = "Fire Alarm" },
                            State = EvntPlEnumState.kEvntPlOffNormWait
                        });
                        // Delivery reaches the list asynchronously; the wait gives up after five
                        // seconds and the assertion then fails.
                        Assert.True(SpinWait.SpinUntil(() => mainList.MonitoredEvents.Any(), 5000));
                    }

                    var listed = mainList.MonitoredEvents.Single();
                    Assert.Equal("L1D1", listed.Device.Address);
                    // Single asserts that the one alarm produced exactly one history record.
                    var record = history.GetHistoryRecords(null, history.GetSortedSequenceNumbers(null, HistoryDB.HistoryTable.SeqNum, true), new EmptyCancelled()).Single();
                    Assert.Equal(new object[] { north, "N1", "L1D1", "Lobby smoke" }, new object[] { record.NetworkNumber, record.NodeAddress, record.DeviceAddress, record.DeviceDescription });
                }
            }
        }
    }
}
