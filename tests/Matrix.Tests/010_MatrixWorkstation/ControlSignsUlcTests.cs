using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.NodeControl;
using Matrix.Workstation.Signs;
using Matrix.Workstation.Ulc;
using Matrix.Workstation.Users;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // Control profiles, signs and ULC as NodeControlModule, SignModule and UlcModule wire them (the modules are not in the
    // build yet), over ClientTransport and the seams' stand-ins, which record what is sent.
    [Collection("MatrixApplication")]
    public sealed class ControlSignsUlcTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ControlSignsUlcTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly ClientTransport transport;
        private readonly Seam client;
        private readonly CommandLogger logger;
        private readonly int north;

        // Network North (beside the database's own Site, 1, which ULC and the profiles pane pass over) with nodes N1 (the ULC
        // points F-Zn0036, F-Zn0037, F-Zn0040) and N2; profile Day holds N2; sign controller Lobby at 10.0.0.9. Ann may silence.
        public ControlSignsUlcTests()
        {
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveSystem.MatrixDbFile));
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            var key = new KeyPermissions(new HardwareKey());
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                db.NewNode(ref node, north, "N2", "Panel", 9);
                var device = new DbDevice();
                foreach (var address in new[] { "F-Zn0036", "F-Zn0037", "F-Zn0040" })
                    db.NewDevice(ref device, north, "N1", address, address, 5, 0, "");
                var profile = new DbControlProfile();
                db.NewControlProfile(ref profile, "Day");
                var member = new DbControlProfileNode();
                db.NewControlProfileNode(ref member, profile.ControlProfileKey, north, "N2");
                var sign = new DbOutputAppliance();
                db.NewOutputAppliance(ref sign, "Lobby", "10.0.0.9", (int)AppType.AnnunciatorLcd);
                cache.Load(db);
            }
            login.Set(SecurityOptionsEnum.Silence);
            transport = new ClientTransport(cache, aggregator, new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), key, data, login);
            client = Seam.FromHandle(transport.GetHandle());
            logger = new CommandLogger(new SystemLogger(new HistoryWriter(null), new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data)), cache);
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        // What the seam was sent since the test began: Activate as network, node and device; a message as its action and the
        // node or flag first in it.
        private string[] Sent() => client.Sent.Where(c => c.Name == "Activate" || c.Name == "Send").Select(c =>
        {
            if (c.Name == "Activate")
                return $"Activate {c.Arguments[0]} {c.Arguments[1]} {c.Arguments[2]}";
            var r = new MatrixTcpProtocolReader((byte[])c.Arguments[1]);
            var action = (ProtEnumSysActionEnum)r.Action;
            return $"{action} {c.Arguments[0]} " + (action == ProtEnumSysActionEnum.sysACTION_DCC_REQUEST_GRANT ? r.GetByteValue().ToString() : r.GetUnicode());
        }).ToArray();

        // A zone-on event of a ULC point of N1, handed on as MatrixDataCacheUpdater does.
        private void ZoneOn(string device, bool offnormal = true) =>
            aggregator.Publish(new EventUpdateEvent(new Event((Device)cache.GetDevice(Device.GetKey(north, "N1", device)), Status.ZoneOn) { IsOffnormal = offnormal }));

        // The pane lists North's nodes, marks those of the first profile, and the profile asks control of its nodes.
        [Fact]
        public void AControlProfileRequestsControlOfItsNodes()
        {
            var pane = new ControlProfilesPaneViewModel(null, cache, NodeControlRequestAction.Create(transport, logger, login), aggregator.GetEvent<NodeUpdateEvent>());
            pane.LoadCommand.Execute(null);
            Assert.Equal(new[] { false, true }, pane.Networks.Single().Nodes.Select(n => n.IsInProfile));
            Assert.Null(pane.Networks.Single().IsInProfile);

            pane.CurrentProfile.RequestControlCommand.Execute(null);
            Assert.Equal(new[] { $"sysACTION_NODE_CONTROL_REQUEST {north} N2" }, Sent());
        }

        // The service connects each sign controller, sends an override message to a sign and keeps the signs reported.
        [Fact]
        public void TheSignServiceSendsAMessageToTheSign()
        {
            using (var signs = new SignService(cache, data, login, logger))
            {
                var id = (uint)signs.Servers.Single().Id;
                signs.Override((int)id, "S1", "Evacuate");
                var output = LdcOutputKernel.OutputClient.Current;
                Assert.Equal(new[] { $"Connect {id}", $"Activate {id} S1 Evacuate" },
                    output.Sent.Where(c => c.Name == "Connect" || c.Name == "Activate").Select(c => c.Name + " " + string.Join(" ", c.Arguments.Where(a => !(a is byte[])))));

                var updated = new System.Threading.ManualResetEventSlim();
                signs.SignUpdate += (s, e) => updated.Set();
                output.Deliver(new LdcOutputKernel.OutputClientEventDataSignUpdate(id, "S1", new LdcOutputKernel.OutputClientStructSignStatus { Online = true, WSOverride = true, MsgLn1 = "Evacuate" }));
                Assert.True(updated.Wait(5000));
                Assert.Equal("Evacuate", ((SignServer)signs.Servers.Single()).Signs.Single().Line1);
            }
        }

        // With Override ticked (the UL warning accepted) and the sign checked, Send overrides it with the typed
        // text and Release releases it, at the sign controller's stand-in.
        [Fact]
        public void TheSignsPaneOverridesAndReleasesTheCheckedSign()
        {
            using (var signs = new SignService(cache, data, login, logger))
            {
                var id = (uint)signs.Servers.Single().Id;
                var output = LdcOutputKernel.OutputClient.Current;
                var updated = new System.Threading.ManualResetEventSlim();
                signs.SignUpdate += (s, e) => updated.Set();
                output.Deliver(new LdcOutputKernel.OutputClientEventDataSignUpdate(id, "S1", new LdcOutputKernel.OutputClientStructSignStatus { Online = true, MsgLn1 = "Welcome" }));
                Assert.True(updated.Wait(5000));

                var pane = new SignsPaneViewModel(signs, new DataInitializationTests.Double<IPromptDialog>((n, a) => true).Object, null, true);
                pane.LoadCommand.Execute(null);
                Assert.Equal(new[] { "Welcome" }, pane.SignServers.Single().Signs.Single().Lines.Select(l => l.Text));
                pane.IsOverrideEnabled = true;
                pane.SignServers.Single().Signs.Single().Override = true;
                pane.OverrideText = "Evacuate";
                pane.OverrideCommand.Execute(null);
                pane.ReleaseCommand.Execute(null);

                Assert.Equal(new[] { $"Activate {id} S1 Evacuate", $"Release {id} S1" },
                    output.Sent.Where(c => c.Name == "Activate" || c.Name == "Release").Select(c => c.Name + " " + string.Join(" ", c.Arguments)));
            }
        }

        // A first-stage alarm (F-Zn0037) is cancelled by activating F-Zn0039 on its node; an automatic silence (F-Zn0040)
        // shows until its event returns to normal.
        [Fact]
        public void AlarmSignalCancelAndAutomaticSilenceFollowTheUlcPoints()
        {
            using (var cancel = new AlarmSignalCancelService(aggregator, cache, transport, login, logger))
            using (var silence = new AutomaticAlarmSilenceMonitor(aggregator))
            {
                cancel.Abort();
                ZoneOn("F-Zn0037");
                ZoneOn("F-Zn0040");
                Assert.True(cancel.HasFirstStageAlarm && silence.HasAutoSilencedEvents);
                cancel.Abort();
                Assert.Equal(new[] { $"Activate {north} N1 F-Zn0039" }, Sent());

                ZoneOn("F-Zn0037", false);
                ZoneOn("F-Zn0040", false);
                Assert.False(cancel.HasFirstStageAlarm || silence.HasAutoSilencedEvents);
            }
        }

        // The DCC pane lists a node while its control point (F-Zn0036) is on; the DCC window grants or denies its nodes.
        [Fact]
        public void TheDccPaneListsControllingNodesAndTheWindowGrantsOrDenies()
        {
            using (var monitor = new DccNodeControlMonitor(aggregator, cache))
            {
                var pane = new DccNodesPaneViewModel(monitor, null);
                pane.LoadCommand.Execute(null);
                ZoneOn("F-Zn0036");
                Assert.Equal(new[] { "N1" }, pane.LocalControlNodes);
                ZoneOn("F-Zn0036", false);
                Assert.Empty(pane.LocalControlNodes);
            }

            var service = WithoutUiThread.Create<DccControlService>(aggregator, transport, null, cache, logger, login);
            var window = new DccWindowViewModel(service, "Status", false, north, cache, new[] { "N1", "N2" });
            var exits = 0;
            window.Exit += (s, e) => exits++;
            window.GrantCommand.Execute(null);
            window.DenyCommand.Execute(null);
            Assert.Equal(new[] { $"sysACTION_DCC_REQUEST_GRANT {north} 0", $"sysACTION_DCC_REQUEST_GRANT {north} 1" }, Sent());
            Assert.Equal(2, exits);
        }

    }
}
