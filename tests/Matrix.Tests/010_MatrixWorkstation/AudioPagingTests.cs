using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcAoaKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.ViewModels;
using Xunit;
using AoaNetwork = Matrix.Common.Interop.LdcAoaKernel.Network;

namespace Matrix.Tests.Workstation
{
    // NFN audio paging and the audio-group panes as NfnAudioModule wires them, and mass notification
    // as NfnMassNotificationModule does (the modules' views don't load under Mono). The system: network North (type 17, gateway
    // 10.0.0.5) with node N001 (PAM points 1035A031 and 1040A041, amplifier 4's A04T615 and A04SPK1, function zones
    // F-Zn0020/21, smoke L1D1) and N002; input 1040 has priority 20, input 1035 no row (priority 1044, no type). Groups: Tour
    // (sequence of both PAM points), Lobby (direct, input 1040: its PAM point and zone 3), Evac (evacuate N002, input 1035,
    // the workstation's emergency input). The catalog holds status 113 (priority 50), which mass notification needs.
    [Collection("MatrixApplication")]
    public sealed class AudioPagingTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "AudioPagingTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly MatrixData matrixData = new MatrixData();
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly KeyPermissions key;
        private readonly SystemConfiguration configuration;
        private readonly NfnAudioClient audio = new NfnAudioClient();
        private readonly int north;
        private bool ul;

        public AudioPagingTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [Status] ([Id], [OffNormalName], [NumOffNormal], [StatusClass], [Priority]) VALUES (100, 'Fire', 0, 1, 1), (104, 'Zone On', 0, 2, 30), (113, 'MN Low', 0, 2, 50)");
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            key = new KeyPermissions(new DataInitializationTests.Double<IHardwareKey>((n, a) =>
                n == "get_CanUlAudioPage" ? ul : n == "get_SerialNumber" ? "" : n == "get_TrialMonths" ? 0 : n == "get_Brand" ? (object)KeyEnumBrand.Default : n == "get_State" ? KeyEnumState.ksAvailable : true).Object);
            configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            cache = new MatrixDataCache(mstStat, matrixData);
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", 17);
                north = network.NetworkNum;
                var gateway = new DbGateway();
                db.NewGateway(ref gateway, north, "10.0.0.5");
                var node = new DbNode();
                db.NewNode(ref node, north, "N001", "Panel", 9);
                var devices = new Dictionary<string, int>();
                var device = new DbDevice();
                foreach (var point in new[] { "1035A031", "1040A041", "A04T615", "A04SPK1", "F-Zn0020", "F-Zn0021", "L1D1" })
                {
                    db.NewDevice(ref device, north, "N001", point, point, char.IsDigit(point[0]) ? DeviceType.PamPoint : 5, 0, "");
                    devices[point] = device.DeviceKey;
                }
                db.NewNode(ref node, north, "N002", "DVC", 9);
                var input = new DbDvcInput();
                db.NewDvcInput(ref input, "Lobby mic", 1040, 20, (int)DbDvcInputInputTypeEnum.General);
                var group = new DbAudioGroup();
                var target = new DbAudioPoint();
                db.NewAudioGroup(ref group, "Tour", (int)DbAudioGroupTypeEnum.Sequence, 0);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 2, devices["1035A031"].ToString(), 0);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 2, devices["1040A041"].ToString(), 0);
                db.NewAudioGroup(ref group, "Lobby", (int)DbAudioGroupTypeEnum.Direct, 1040);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 2, devices["1040A041"].ToString(), 0);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 3, north.ToString(), 3);
                db.NewAudioGroup(ref group, "Evac", (int)DbAudioGroupTypeEnum.Evacuate, 1035);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 1, node.NodeKey.ToString(), 0);
                cache.Load(db);
            }
        }

        public void Dispose()
        {
            audio.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        // The audio system as its constructor leaves it under Mono (stopped at SubscribeUi, its event subscription made), and
        // the rest of its Load by hand: North's paging network and the groups by type.
        private NfnAudioSystem AudioSystem()
        {
            var system = WithoutUiThread.Create<NfnAudioSystem>(cache, configuration, aggregator, key);
            T Get<T>(string name) => (T)(typeof(NfnAudioSystem).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(system)
                ?? typeof(NfnAudioSystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system));
            Get<Dictionary<int, NfnAudioNetwork>>("Networks").Add(north, Get<NfnAudioNetworkFactory>("NetworkFactory").Create(north));
            var groups = Get<ICollection<NfnAudioGroup>>("_audioGroups");
            foreach (var g in cache.AudioGroups)
                groups.Add(g.GroupType == DbAudioGroupTypeEnum.Sequence ? new NfnSequenceAudioGroup(cache, g, system)
                    : g.GroupType == DbAudioGroupTypeEnum.Direct ? new NfnDirectAudioGroup(cache, g, system) : (NfnAudioGroup)new NfnEvacuateAudioGroup(cache, g, system));
            return system;
        }

        private static NfnAudioGroup Group(NfnAudioSystem system, string name) => system.AudioGroups.Single(g => g.Name == name);

        // The paging calls the stand-in recorded, their targets written out (zones as the numbers paged).
        private string[] Sent() => audio.Sent.Select(c => c.Name + " " + string.Join(" ", c.Arguments.Select(Text))).ToArray();

        private static string Text(object o) => o switch
        {
            AoaNetwork n => $"net{n.Net}@{n.PrimaryIP}",
            PamPoint p => $"pam{p.Net}.{p.Node}.{p.DSNum}",
            Zone z => $"zones{z.Net}:" + string.Join(",", z.Zones.Select((b, i) => b == 1 ? i + 1 : 0).Where(i => i > 0)),
            Dvc d => $"dvc{d.Net}.{d.Node}/{d.Mode}",
            Array a => "[" + string.Join(" ", a.Cast<object>().Select(Text)) + "]",
            string s => Path.GetFileName(s),
            _ => o.ToString()
        };

        // An event of a device of N001 put in (or, deleted, taken out of) the cache and published, as MatrixDataCacheUpdater
        // would.
        private Event Raise(string point, int status, Action<Event> set = null)
        {
            var e = new Event((Device)cache.GetDevice(Device.GetKey(north, "N001", point)), status) { IsOffnormal = true };
            set?.Invoke(e);
            if (e.IsDeleted)
                cache.RemoveEvent(e);
            else
                cache.AddEvent(e);
            aggregator.Publish(new EventUpdateEvent(e));
            return e;
        }

        // A live page of the direct group Lobby goes to the stand-in with its input, priority, hot-mic input type, network
        // (through its gateway), PAM point and zone; StopPaging ends it; a recorded page first sets the recording as page file.
        [Fact]
        public void APageOfTheGroupStartsOnItsTargetsAndStops()
        {
            var system = AudioSystem();
            var factory = new NfnAudioPagingServiceFactory(cache, system, fs, null, null);
            using (var paging = factory.Create(Group(system, "Lobby"), audio))
            {
                Assert.True(paging.Page(false, 1));
                paging.StopPaging();
                paging.Page(true, 3);
            }

            var page = $"StartDirectPage 1040 20 7 [net{north}@10.0.0.5] [pam{north}.1.1040041] [zones{north}:3]";
            Assert.Equal(new[] { page, "StopPaging ", "SetPageFile RecordedMessage.wav 3", page }, Sent());
        }

        // A sequence pages its PAM points at its strongest input's priority (20 of 20 and 1044) with no input; an evacuate group
        // pages its DVC nodes selectively in its mode. The input type is hot mic without mass notification; with it, the
        // group's own type (General), or hot mic where its input has none.
        [Fact]
        public void EachGroupTypePagesItsTargetsWithTheInputTypeOfTheMassNotificationMode()
        {
            var system = AudioSystem();
            var factory = new NfnAudioPagingServiceFactory(cache, system, fs, null, null);
            void Page(string name) => factory.Create(Group(system, name), audio).Page(false, 1);
            Page("Tour");
            Page("Evac");
            matrixData.MassNotificationMode = MassNotificationMode.NotificationAppliance;
            Page("Lobby");
            Page("Evac");

            var net = $"[net{north}@10.0.0.5]";
            var evac = $"StartSelectivePage 1035 1044 7 {net} [dvc{north}.2/8] []";
            Assert.Equal(new[] { $"StartSequencePage 20 {net} [pam{north}.1.1035031 pam{north}.1.1040041] []", evac,
                $"StartDirectPage 1040 20 0 {net} [pam{north}.1.1040041] [zones{north}:3]", evac }, Sent());
        }

        // The emergency pane lists the emergency groups (input 1035) on a UL audio key only; the general pane the others
        // by name. A row follows its group: Active and Trouble from the amplifier's events, Playing while it is the active
        // group, selected as the current one; an input taking the network's channel makes every other group of equal or
        // weaker priority Unavailable, but not the current group that owns the input.
        [Fact]
        public void TheAudioGroupPanesListTheGroupsAndTheRowsFollowTheirState()
        {
            var system = AudioSystem();
            var emergency = new NfnAudioGroupsViewModel(system, null, null);
            var general = new NfnGeneralAudioGroupsViewModel(system, null, null);
            emergency.LoadCommand.Execute(null);
            general.LoadCommand.Execute(null);
            Assert.Empty(emergency.AudioGroups);
            Assert.Equal(new[] { "Lobby", "Tour" }, general.AudioGroups.Select(g => g.Name));
            ul = true;
            emergency.LoadCommand.Execute(null);
            Assert.Equal(new[] { "Evac" }, emergency.AudioGroups.Select(g => g.Name));

            var lobby = general.AudioGroups[0];
            var tour = general.AudioGroups[1];
            system.CurrentAudioGroup = Group(system, "Lobby");
            Raise("A04SPK1", Status.PointActive);
            Raise("A04T615", Status.Trouble);
            system.ActiveAudioGroup = Group(system, "Lobby");
            Raise("1040A041", Status.PointActive);
            Assert.Equal(NfnAudioGroupState.ActiveTroublePlaying, lobby.State);
            Assert.True(lobby.IsSelected);
            Assert.Equal(NfnAudioGroupState.ActiveTroubleUnavailable, tour.State);
            Assert.Equal(NfnAudioGroupState.Unavailable, emergency.AudioGroups[0].State);

            Raise("A04T615", Status.Trouble, e => e.IsOffnormal = false);
            Raise("1040A041", Status.PointActive, e => e.IsDeleted = true);
            system.ActiveAudioGroup = null;
            Assert.Equal(NfnAudioGroupState.Active, lobby.State);
            Assert.Equal(NfnAudioGroupState.Active, tour.State);
            general.CloseCommand.Execute(null);
            Assert.Empty(general.AudioGroups);
        }

        // Lobby, paged from the general audio pane: the launcher finds the driver the stand-in reports, takes
        // the group and opens the paging window (WPF, which fails to open under Mono); the window's Start Paging then reaches
        // the audio stand-in, which records the page of Lobby through North's gateway.
        [Fact]
        public void AnAudioGroupPagedFromItsPaneReachesTheAudioStandIn()
        {
            var system = AudioSystem();
            var messages = new List<string>();
            var dialog = new DataInitializationTests.Double<IMessageDialog>((n, a) => { messages.Add((string)a[0]); return null; }).Object;
            var login = new Login();
            login.Set(SecurityOptionsEnum.AudioPage);
            var paging = new NfnAudioPagingServiceFactory(cache, system, fs, null, null);
            var launcher = new NfnAudioPagingDialogLauncher(dialog, system, new NfnAudioClientService(audio, key), login, new NfnAudioPagingWindowFactory(system, audio, paging), key);
            var pane = new NfnGeneralAudioGroupsViewModel(system, launcher, null);
            pane.LoadCommand.Execute(null);

            Assert.ThrowsAny<Exception>(() => pane.AudioGroups.Single(g => g.Name == "Lobby").LaunchCommand.Execute(null));
            Assert.Empty(messages);
            Assert.Equal("Lobby", system.CurrentAudioGroup.Name);
            new NfnAudioPagingWindowViewModel(audio, paging, system, system.CurrentAudioGroup).StartPagingCommand.Execute(null);
            Assert.Equal(new[] { $"StartDirectPage 1040 20 7 [net{north}@10.0.0.5] [pam{north}.1.1040041] [zones{north}:3]" }, Sent());
        }

        // With notification appliances, an active function zone 20 requires the mass notification reset, and the reset
        // modifier adds it (Changed raised) to Partial when the workstation lacks audio control; zone 20 clearing ends it.
        [Fact]
        public void FunctionZone20RequiresTheMassNotificationReset()
        {
            matrixData.MassNotificationMode = MassNotificationMode.NotificationAppliance;
            var control = true;
            var changes = 0;
            using (var service = new NfnMassNotificationService(aggregator, cache, configuration, mstStat))
            {
                var modifier = new MassNotificationSystemResetModifier(new DataInitializationTests.Double<IClientController>((n, a) => control).Object, service, aggregator);
                modifier.Changed += (s, e) => changes++;
                Assert.Equal(SystemResetMode.None, modifier.GetModifier());

                Raise("F-Zn0020", Status.ZoneOn);
                Assert.Equal(SystemResetMode.MassNotification, modifier.GetModifier());
                control = false;
                Assert.Equal(SystemResetMode.MassNotification | SystemResetMode.Partial, modifier.GetModifier());
                Raise("F-Zn0020", Status.ZoneOn, e => e.IsDeleted = true);
                Assert.Equal(SystemResetMode.Partial, modifier.GetModifier());
                Assert.Equal(2, changes);
            }
        }

        // Zone 21 requires the reset only while the top event is at or above the priority of status 113; a fire alarm on top (it
        // outranks the acknowledged zone events) lifts the requirement with notification appliances, but with function zones
        // zone 20 still requires it and suppresses fire protection; a mass notification alarm on top always requires it.
        [Fact]
        public void TheResetRuleFollowsTheTopEventAndTheMode()
        {
            matrixData.MassNotificationMode = MassNotificationMode.NotificationAppliance;
            using (var service = new NfnMassNotificationService(aggregator, cache, configuration, mstStat))
            {
                var zone21 = Raise("F-Zn0021", Status.ZoneOn, e => { e.IsClientAcknowledged = true; e.Priority = 60; });
                Assert.False(service.IsMassNotificationResetRequired);
                zone21.Priority = 50;
                Assert.True(service.IsMassNotificationResetRequired);

                Raise("F-Zn0020", Status.ZoneOn, e => e.IsClientAcknowledged = true);
                Raise("L1D1", Status.FireAlarm);
                Assert.False(service.IsMassNotificationResetRequired);
                Assert.False(service.IsFireProtectionSuppressed);
                matrixData.MassNotificationMode = MassNotificationMode.FunctionZone;
                Assert.True(service.IsMassNotificationResetRequired);
                Assert.True(service.IsFireProtectionSuppressed);

                matrixData.MassNotificationMode = MassNotificationMode.NotificationAppliance;
                Raise("L1D1", Status.FireAlarm, e => e.IsDeleted = true);
                Raise("F-Zn0020", Status.ZoneOn, e => e.IsDeleted = true);
                Raise("F-Zn0021", Status.ZoneOn, e => e.IsDeleted = true);
                Raise("L1D1", Status.MassNotificationAlarmHigh);
                Assert.True(service.IsMassNotificationResetRequired);
            }
        }

    }
}
