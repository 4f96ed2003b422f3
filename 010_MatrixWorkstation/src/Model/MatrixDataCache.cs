/*
 * Holds the in-memory model that the workstation reads: networks, nodes, devices, screens, icons,
 * macros, users, profiles and live events. Load must run before the lookups are useful. It reads
 * the catalog types, then builds networks, nodes and devices in that order, because each resolves
 * its parent by key. It then loads device links, status classes, control profiles and output
 * appliances, and finally screens, users, audio and smoke control. Monitoring profiles are not
 * part of Load; LoadMonitoringProfile fills them, and UpdateUserMonitoringProfiles re-links the
 * users whichever of the two loads last. At run time, AddEvent and RemoveEvent keep EventMap and
 * each device's event list in step.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    /// <summary>
    /// The live model of the system in memory: networks, nodes, devices, screens, users, monitoring
    /// profiles and the current events. A lookup that finds nothing gives null.
    /// </summary>
    public partial interface IMatrixDataCache
    {
        MassNotificationMode MassNotificationMode { get; }

        IEnumerable<INetwork> Networks { get; }

        IEnumerable<IDevice> Devices { get; }

        IEnumerable<IEvent> Events { get; }

        IEnumerable<User> Users { get; }

        IEnumerable<StatusClass> StatusClasses { get; }

        /// <summary>Whether the panels' descriptions of nodes and devices take the place of the stored ones.</summary>
        bool UsePanelDescriptions { get; }

        IEnumerable<MonitoringProfile> MonitoringProfiles { get; }

        IEnumerable<ControlProfile> ControlProfiles { get; }

        IEnumerable<OutputAppliance> OutputAppliances { get; }

        /// <summary>The status classes that the system shows.</summary>
        IEnumerable<StatusClass> VisibleStatusClasses { get; }

        INetwork GetNetwork(int address);

        INode GetNode(string key);

        IDevice GetDevice(string key);

        IEvent GetEvent(string key);

        IScreen GetScreen(int id);

        User GetUser(int id);

        MonitoringProfile GetMonitoringProfile(int id);

        /// <summary>The workstation's test monitoring profile; null when it has none.</summary>
        MonitoringProfile TestMonitoringProfile { get; }

        IGateway GetGateway(string key);

        IEnumerable<Macro> Macros { get; }

        Macro GetMacro(int id);

        /// <summary>The user security bits (SecurityOptionsEnum) whose commands the operator confirms.</summary>
        int ConfirmedCommands { get; }

        /// <summary>The workstation's test monitoring profile leaves out some nodes.</summary>
        bool IsTestMonitoringActive { get; }

        StatusClass GetStatusClass(int id);
    }

    /// <summary>
    /// Loaded from a system's Matrix.mdb, with the types of the product's catalog (MstStat.mdb).
    /// </summary>
    public sealed partial class MatrixDataCache : IMatrixDataCache
    {
        /// <summary>
        /// Only the two sources are stored here. The collections stay empty until Load runs.
        /// Settings such as ConfirmedCommands are read from MatrixData on each access.
        /// </summary>
        public MatrixDataCache(IMstStatDB mstStatDb, MatrixData matrixData)
        {
            MstStatDb = mstStatDb;
            MatrixData = matrixData;
        }

        private IMstStatDB MstStatDb { get; }

        private MatrixData MatrixData { get; }

        public MassNotificationMode MassNotificationMode => MatrixData.MassNotificationMode;

        public bool UsePanelDescriptions => MatrixData.UsePanelDescriptions;

        public IEnumerable<MonitoringProfile> MonitoringProfiles => MonitoringProfileMap.Values;

        public IEnumerable<ControlProfile> ControlProfiles => ControlProfileMap.Values;

        public IEnumerable<OutputAppliance> OutputAppliances => OutputApplianceList;

        public IEnumerable<StatusClass> VisibleStatusClasses => StatusClasses.Where(c => c.IsVisible);

        public int ConfirmedCommands => MatrixData.ConfirmedCommands;

        /// <summary>
        /// True only when a profile with TestMonitoringProfileId exists and excludes at least one
        /// node held in the cache. For example, a profile excluding node "5" on network 2 gives
        /// true when the cache holds node "2|5", and false when it does not.
        /// </summary>
        public bool IsTestMonitoringActive => GetMonitoringProfile(TestMonitoringProfileId) is MonitoringProfile profile &&
            NodeMap.Values.Any(n => !profile.IsIncluded(n.Network.Address, n.Address));

        public IEnumerable<Macro> Macros => MacroMap.Values;

        /// <summary>
        /// Stays 0 until SetTestMonitoringProfileId runs. With no profile of that id,
        /// TestMonitoringProfile gives null.
        /// </summary>
        private int TestMonitoringProfileId { get; set; }

        public IEnumerable<INetwork> Networks => NetworkMap.Values;

        public IEnumerable<IDevice> Devices => DeviceMap.Values;

        public IEnumerable<IEvent> Events => EventMap.Values;

        public IEnumerable<User> Users => UserMap.Values;

        public IEnumerable<StatusClass> StatusClasses => StatusClassMap.Values;

        private Dictionary<int, Network> NetworkMap { get; } = new Dictionary<int, Network>();

        /// <summary>
        /// Keyed by Node.GetKey, so node "5" on network 2 is stored under "2|5".
        /// </summary>
        private Dictionary<string, Node> NodeMap { get; } = new Dictionary<string, Node>();

        private Dictionary<string, Device> DeviceMap { get; } = new Dictionary<string, Device>();

        private Dictionary<int, MatrixScreen> ScreenMap { get; } = new Dictionary<int, MatrixScreen>();

        private Dictionary<string, IEvent> EventMap { get; } = new Dictionary<string, IEvent>();

        private Dictionary<int, StatusClass> StatusClassMap { get; } = new Dictionary<int, StatusClass>();

        /// <summary>
        /// This has a setter because LoadUserCache swaps in a new dictionary instead of clearing
        /// this one. A sequence taken from Users before a reload still reads the old dictionary.
        /// </summary>
        private Dictionary<int, User> UserMap { get; set; } = new Dictionary<int, User>();

        private Dictionary<int, MonitoringProfile> MonitoringProfileMap { get; set; } = new Dictionary<int, MonitoringProfile>();

        private Dictionary<int, ControlProfile> ControlProfileMap { get; } = new Dictionary<int, ControlProfile>();

        private List<OutputAppliance> OutputApplianceList { get; } = new List<OutputAppliance>();

        private Dictionary<int, Macro> MacroMap { get; } = new Dictionary<int, Macro>();

        public INetwork GetNetwork(int address) => NetworkMap.TryGetValue(address, out var network) ? network : null;

        public INode GetNode(string key) => NodeMap.TryGetValue(key, out var node) ? node : null;

        public IDevice GetDevice(string key) => DeviceMap.TryGetValue(key, out var device) ? device : null;

        public IEvent GetEvent(string key) => EventMap.TryGetValue(key, out var e) ? e : null;

        public IScreen GetScreen(int id) => ScreenMap.TryGetValue(id, out var screen) ? screen : null;

        public User GetUser(int id) => UserMap.TryGetValue(id, out var user) ? user : null;

        public MonitoringProfile GetMonitoringProfile(int id) => MonitoringProfileMap.TryGetValue(id, out var profile) ? profile : null;

        public Macro GetMacro(int id) => MacroMap.TryGetValue(id, out var macro) ? macro : null;

        public StatusClass GetStatusClass(int id) => StatusClassMap.TryGetValue(id, out var statusClass) ? statusClass : null;

        public void SetTestMonitoringProfileId(int id) => TestMonitoringProfileId = id;

        public MonitoringProfile TestMonitoringProfile => GetMonitoringProfile(TestMonitoringProfileId);

        /// <summary>
        /// Scans the gateways of every network in turn. The key has the form network|ip, as
        /// Gateway.GetKey builds it.
        /// </summary>
        public IGateway GetGateway(string key) => NetworkMap.Values.SelectMany(n => n.Gateways).FirstOrDefault(g => g.Key == key);

        /// <summary>
        /// Loads the networks with their gateways, nodes and devices, the screens and their icons,
        /// the users and the status classes. A node or device whose network or node is missing is left out.
        /// </summary>
        public void Load(IMatrixDB db)
        {
            // ToDictionary throws if the catalog repeats an Id. These dictionaries turn each type
            // lookup below into a single hash probe.
            var appTypes = MstStatDb.GetAppTypes().ToDictionary(t => t.Id);
            var nodeTypes = MstStatDb.GetNodeTypes().ToDictionary(t => t.Id);
            var deviceTypes = MstStatDb.GetDeviceTypes().ToDictionary(t => t.Id);

            foreach (var dbNetwork in db.GetNetworkList())
            {
                // A network type missing from the catalog gets an AppType with that Id and empty
                // names, so NetworkType is never null.
                var network = new Network(dbNetwork.NetworkNum)
                {
                    Name = dbNetwork.Description,
                    NetworkType = appTypes.TryGetValue(dbNetwork.NetworkType, out var appType) ? appType : new AppType { Id = dbNetwork.NetworkType, Name = string.Empty, ShortName = string.Empty }
                };
                // The network is registered before its nodes, and its gateways are built with it.
                NetworkMap[network.Address] = network;
                network.GatewayList.AddRange(db.GetGatewayList(network.Address).Select(g => new Gateway(network, g.IPAddress)));

                // AddNode puts each node both in NodeMap and in this network's NodeList.
                foreach (var dbNode in db.GetNodeList(network.Address))
                {
                    AddNode(new Node(network, dbNode.Address)
                    {
                        Description = dbNode.Description,
                        NodeType = nodeTypes.TryGetValue(dbNode.NodeType, out var nodeType) ? nodeType : new NodeType { Id = dbNode.NodeType, Name = string.Empty }
                    });
                }
            }

            // Devices come from one list for all networks. A device whose network and node address
            // match no loaded node is skipped. For example, a device on node "7" of network 2 is
            // dropped when "2|7" is absent.
            foreach (var dbDevice in db.GetDeviceList())
            {
                if (NodeMap.TryGetValue(Node.GetKey(dbDevice.NetworkNum, dbDevice.NodeAddress), out var node))
                {
                    // A device type missing from the catalog gets a translated "Unknown Type" name
                    // that carries its number.
                    AddDevice(new Device(node, dbDevice.Address)
                    {
                        DeviceId = dbDevice.DeviceKey,
                        Description = dbDevice.Description,
                        PointAlias = dbDevice.PointAlias,
                        AutoNavigation = dbDevice.AutoNavigate,
                        SCSWeeklyTestTimeOut = dbDevice.SCSWeeklyTestTimeOut,
                        DeviceType = deviceTypes.TryGetValue(dbDevice.DeviceType, out var deviceType) ? deviceType
                            : new DeviceType(dbDevice.DeviceType, "Unknown Type: % 1".Translate(5734, dbDevice.DeviceType.ToString(CultureInfo.CurrentCulture)))
                    });
                }
            }

            // This needs the devices already loaded. A link whose device is missing is dropped.
            foreach (var link in db.GetDeviceLinkList())
            {
                if (GetDevice(Device.GetKey(link.NetworkNum, link.NodeAddress, link.PointAddress)) is Device device)
                {
                    device.FileLinkList.Add(new DeviceFileLink(device, link));
                }
            }

            // A lookup gives an empty sequence for a class with no catalog statuses, instead of
            // throwing.
            var statuses = MstStatDb.GetStatuses().ToLookup(s => s.StatusClass);
            foreach (var dbStatusClass in db.GetStatusClassList())
            {
                StatusClassMap[dbStatusClass.StatusClassNum] = new StatusClass(dbStatusClass, statuses[dbStatusClass.StatusClassNum]);
            }

            // A profile's node that is missing is left out.
            foreach (var dbProfile in db.GetControlProfileList())
            {
                // The profile's nodes are resolved through GetNode, which is why this runs after
                // the nodes load. A repeated profile key overwrites the earlier profile.
                ControlProfileMap[dbProfile.ControlProfileKey] = new ControlProfile(dbProfile,
                    db.GetControlProfileNodeList(dbProfile.ControlProfileKey).Select(n => GetNode(Node.GetKey(n.NetworkNum, n.NodeAddress))).Where(n => n != null));
            }

            OutputApplianceList.AddRange(db.GetOutputApplianceList().Select(a => new OutputAppliance(a)));

            // The order matters. Screens need the devices for their icons. Users need
            // ControlProfileMap. Audio needs the nodes and devices.
            LoadScreens(db);
            LoadUserCache(db);
            LoadAudio(db);
            LoadSmokeControl(db);
        }

        /// <summary>
        /// The screens, linked to their parents, and the icons placed on them.
        /// </summary>
        private void LoadScreens(IMatrixDB db)
        {
            // As the Configuration Tool reads it, a screen has a linked image only when it has one link.
            var links = db.GetScreenLinkList().ToLookup(link => link.ScreenKey);
            foreach (var dbScreen in db.GetScreenList())
            {
                // A screen with zero links, or with two or more, gets a null LinkedImage.
                var screenLinks = links[dbScreen.ScreenKey].ToList();
                ScreenMap[dbScreen.ScreenKey] = new MatrixScreen(dbScreen) { LinkedImage = screenLinks.Count == 1 ? screenLinks[0].FileName : null };
            }

            // A second pass is needed so that a parent listed after its child is already in
            // ScreenMap. A screen whose ParentKey matches no screen keeps a null Parent and acts
            // as a root.
            foreach (var dbScreen in db.GetScreenList())
            {
                if (ScreenMap.TryGetValue(dbScreen.ParentKey, out var parent))
                {
                    var screen = ScreenMap[dbScreen.ScreenKey];
                    screen.Parent = parent;
                    parent.ScreenList.Add(screen);
                }
            }

            // A macro option whose device is missing is left out.
            foreach (var dbMacro in db.GetMacroList())
            {
                // Macros load here, before the icons, because each icon resolves its macro through
                // GetMacro. An option whose device is missing is filtered out as null.
                MacroMap[dbMacro.MacroKey] = new Macro(dbMacro, db.GetMacroOptionList(dbMacro.MacroKey)
                    .Select(o => GetDevice(Device.GetKey(o.NetworkNum, o.NodeAddress, o.PointAddress)) is IDevice device ? new MacroOption(device, o.MacroAction) : null)
                    .Where(o => o != null).ToList());
            }

            // An icon's AudioGroup comes from this local dictionary, which is built apart from
            // AudioGroupMap and filled afterwards by LoadAudio. The two hold separate AudioGroup
            // objects, and LoadAudio adds points only to its own. ToDictionary throws on a
            // repeated AudioGroupKey.
            var audioGroups = db.GetAudioGroupList().ToDictionary(a => a.AudioGroupKey, a => new AudioGroup(a));
            // This local is the cache's own IconMap, so icons stored through it go straight into
            // the cache.
            var icons = IconMap;
            foreach (var dbIcon in db.GetIconList())
            {
                var icon = new Icon(dbIcon)
                {
                    NavigationScreen = GetScreen(dbIcon.ScreenKey),
                    Macro = GetMacro(dbIcon.MacroKey),
                    AudioGroup = audioGroups.TryGetValue(dbIcon.AudioGroupKey, out var audioGroup) ? audioGroup : null,
                    EventIcons = db.GetIconImageList(dbIcon.IconKey).Select(i => new EventIcon(i)).ToList()
                };
                icon.FileLinkList.AddRange(db.GetIconLinkList(dbIcon.IconKey).Select(l => new FileLink(icon, l.Type, l.FileName)));
                // A repeated IconKey replaces the earlier icon.
                icons[dbIcon.IconKey] = icon;
            }

            // A row is used only when both its icon and its device exist. An icon holds one
            // Device, so a later row for the same icon overwrites it, while each device's IconList
            // keeps growing.
            foreach (var deviceIcon in db.GetDeviceIconList())
            {
                if (icons.TryGetValue(deviceIcon.IconKey, out var icon) && GetDevice(Device.GetKey(deviceIcon.NetworkNum, deviceIcon.NodeAddress, deviceIcon.PointAddress)) is Device device)
                {
                    icon.Device = device;
                    device.IconList.Add(icon);
                }
            }

            // Links the icon and the screen both ways. The ScreenIcon also keeps the placement
            // row. A row whose icon or screen is missing is dropped.
            foreach (var iconScreen in db.GetIconScreenList())
            {
                if (icons.TryGetValue(iconScreen.IconKey, out var icon) && ScreenMap.TryGetValue(iconScreen.ScreenKey, out var screen))
                {
                    icon.ScreenList.Add(new ScreenIcon(icon, screen, iconScreen));
                    screen.IconList.Add(icon);
                }
            }
        }

        /// <summary>Reloads the users and their permissions.</summary>
        public void LoadUserCache(IMatrixDB db)
        {
            // ControlProfileMap must already be loaded, or every user gets a null ControlProfile.
            // A repeated UserKey makes ToDictionary throw.
            UserMap = db.GetUserList().ToDictionary(u => u.UserKey, u => new User(u) { ControlProfile = ControlProfileMap.TryGetValue(u.ControlProfileKey, out var profile) ? profile : null });
            // Users are re-linked to the monitoring profiles currently held. Until
            // LoadMonitoringProfile has run, those profiles resolve to null.
            UpdateUserMonitoringProfiles();
        }

        /// <summary>Reloads the monitoring profiles.</summary>
        public void LoadMonitoringProfile(IMatrixDB db)
        {
            // Each profile makes two more database queries, one for its excluded nodes and one for
            // its excluded statuses.
            MonitoringProfileMap = db.GetMonitoringProfileList().ToDictionary(p => p.MonitoringProfileKey,
                p => new MonitoringProfile(p, db.GetMonitoringProfileAssignmentList(p.MonitoringProfileKey), db.GetMonitoringProfileStatusAssignmentList(p.MonitoringProfileKey)));
            UpdateUserMonitoringProfiles();
        }

        /// <summary>
        /// Leaves the nodes newly found on the networks out of the test monitoring profile, if there
        /// is one, and reloads the monitoring profiles.
        /// </summary>
        public void UpdateNetworksAndTestMonitoringProfile(IMatrixDB db, List<INode> newNodes)
        {
            // Exclusion rows are written to the database first. The reload that follows then makes
            // the in-memory profile see them. With no test profile, nothing is written but the
            // profiles still reload.
            if (TestMonitoringProfile != null)
                newNodes.ForEach(node => db.AddExclusion(TestMonitoringProfileId, node.Network.Address, node.Address));
            LoadMonitoringProfile(db);
        }

        /// <summary>The node-type lookup of nodes that the network reports.</summary>
        public static class NetworkCache
        {
            /// <summary>Gives the node the catalog's type of the id, or a nameless type when the catalog lacks it.</summary>
            public static void SetNodeType(Node node, int nodeType, IMstStatDB mstStatDb)
            {
                // Searches the catalog's node types linearly on every call, instead of using a
                // dictionary as Load does.
                node.NodeType = mstStatDb.GetNodeTypes().FirstOrDefault(t => t.Id == nodeType) ?? new NodeType { Id = nodeType, Name = string.Empty };
            }
        }

        /// <summary>Gives each user their profile of those loaded; the two load apart, in either order.</summary>
        private void UpdateUserMonitoringProfiles()
        {
            // A user whose MonitoringProfileId matches no loaded profile gets null.
            foreach (var user in UserMap.Values)
            {
                user.MonitoringProfile = GetMonitoringProfile(user.MonitoringProfileId);
            }
        }

        /// <summary>
        /// The map entry for the key is replaced, but NodeList is appended to, so adding the same
        /// node twice leaves it twice in the list. The cast requires the node's network to be a
        /// Network.
        /// </summary>
        public void AddNode(Node node)
        {
            NodeMap[node.Key] = node;
            ((Network)node.Network).NodeList.Add(node);
        }

        /// <summary>
        /// Like AddNode: DeviceMap is replaced by key, while the node's DeviceList is appended to,
        /// and the cast requires a Node.
        /// </summary>
        public void AddDevice(Device device)
        {
            DeviceMap[device.Key] = device;
            ((Node)device.Node).DeviceList.Add(device);
        }

        /// <summary>Adds the event to the cache and to its device.</summary>
        public void AddEvent(Event @event)
        {
            // EventMap replaces any event with the same key, but the device's EventList appends,
            // so the old event also stays listed.
            EventMap[@event.Key] = @event;
            ((Device)@event.Device).EventList.Add(@event);
        }

        public void RemoveEvent(Event @event)
        {
            // The stored instance is the one removed from the device list. Any Event object with
            // the same key therefore removes the right entry. An unknown key changes nothing.
            if (EventMap.TryGetValue(@event.Key, out var existing))
            {
                EventMap.Remove(@event.Key);
                ((Device)existing.Device).EventList.Remove(existing);
            }
        }
    }
}
