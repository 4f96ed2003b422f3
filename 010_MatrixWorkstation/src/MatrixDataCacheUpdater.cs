/*
 * Keeps the in-memory matrix data cache in step with client transport messages and profile
 * changes. The constructor subscribes three transport handlers through SubscribeUi and attaches to
 * WorkstationData's monitoring-profile change. Event messages resolve or create the node and the
 * device, replace the cached event and publish update events. Node-control messages set which
 * application controls a node. New or changed nodes and devices are queued to MatrixDbWriter,
 * which persists them on its own thread. Dispose ends the three transport subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Data;
using Matrix.Common.Db;
using Matrix.Common.Interop;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
	internal sealed class MatrixDataCacheUpdater : IDisposable
	{
		public MatrixDataCacheUpdater(IMatrixDataCache matrixDataCache, SystemConfiguration systemConfiguration, IEventAggregator eventAggregator, IMstStatDB mstStatDb,
			WorkstationData workstationData, MatrixDbWriter matrixDbWriter, KeyPermissions keyPermissions)
		{
			MatrixDataCache = matrixDataCache;
			SystemConfiguration = systemConfiguration;
			EventAggregator = eventAggregator;
			MstStatDb = mstStatDb;
			WorkstationData = workstationData;
			MatrixDbWriter = matrixDbWriter;
			KeyPermissions = keyPermissions;

			EventFactory = new EventFactory(matrixDataCache, workstationData, systemConfiguration);
			WorkstationData.MonitoringProfileChanged += OnMonitoringProfileChanged;

			Subscriptions = new List<IDisposable>
			{
				EventAggregator.GetEvent<ClientTransportEventEvent>().SubscribeUi(OnClientEventUpdate),
				EventAggregator.GetEvent<ClientTransportNodeUpdateEvent>().SubscribeUi(OnClientNodeUpdate),
				EventAggregator.GetEvent<ClientTransportNodeControlEvent>().SubscribeUi(OnClientNodeControlUpdate)
			};

			// This branch runs only when the key allows control and node control is off or the
			// system allows at most one workstation. In that case every cached node starts with
			// control.
			if (IsNodeControlUsed() == false)
			{
				MatrixDataCache.Networks.SelectMany(network => network.Nodes).ForEach(node => ((Node) node).HasControl = true);
			}
		}

		private EventFactory EventFactory { get; }
		private IMatrixDataCache MatrixDataCache { get; }

		/// <summary>
		/// The same cache object is cast to the concrete class to reach its add and remove methods,
		/// and the cast throws if a different IMatrixDataCache implementation is passed.
		/// </summary>
		private MatrixDataCache MatrixDb => (MatrixDataCache) MatrixDataCache;
		private SystemConfiguration SystemConfiguration { get; }
		private IEventAggregator EventAggregator { get; }
		private MatrixDbWriter MatrixDbWriter { get; }
		private IMstStatDB MstStatDb { get; }
		private WorkstationData WorkstationData { get; }
		private KeyPermissions KeyPermissions { get; }
		private IEnumerable<IDisposable> Subscriptions { get; }

		public void Dispose() => Subscriptions.ForEach(s => s.Dispose());

		/// <summary>
		/// Recomputes IsMonitored for every cached event against the active profile. Trouble events
		/// whose device description is the software-license text always stay monitored. When no
		/// profile is found, the ?? fallback marks every event monitored. One publish then carries
		/// the whole list.
		/// </summary>
		private void OnMonitoringProfileChanged(object sender, EventArgs e)
		{
			var monitoringProfileId = WorkstationData.ActiveMonitoringProfile;
			var monitoringProfile = MatrixDataCache.GetMonitoringProfile(monitoringProfileId);

			foreach (Event item in MatrixDataCache.Events)
			{
				if (item.StatusId == Status.Trouble && item.DeviceDescription == MLStrings.SoftwareLicense)
				{
					item.IsMonitored = true;
				}
				else
				{
					item.IsMonitored = monitoringProfile?.IsIncluded(item.StatusId, item.Network.Address, item.Node.Address) ?? true;
				}
			}

			EventAggregator.Publish(new EventMonitoringUpdateEvent(monitoringProfile, MatrixDataCache.Events));
		}

		private void OnClientNodeUpdate(ClientTransportNodeUpdateEvent e)
		{
			// Messages for networks missing from the cache are dropped, so no node is ever created
			// without a cached network.
			var network = MatrixDataCache.GetNetwork((int) e.Network);
			if (network == null)
			{
				return;
			}

			TryAddOrUpdateNode(e.Node, e.NodeType, e.Description, network);
		}

		private void OnClientNodeControlUpdate(ClientTransportNodeControlEvent e)
		{
			var network = MatrixDataCache.GetNetwork((int) e.Network);
			if (network == null)
			{
				return;
			}

			// HasControl is true only when the key allows control and either node control is
			// unused or the controlling app key equals LocalId. For example, with node control
			// used, a ControlledAppKey of "A" and a LocalId of "B" give false.
			if (MatrixDataCache.GetNode(Node.GetKey(network.Address, e.Node)) is Node node)
			{
				node.ControlledIpAddress = e.Control.IP.ToIPAddressString();
				node.ControlledAppKey = e.Control.Id;
				node.HasControl = KeyPermissions.CanUlControl && (IsNodeControlUsed() == false || node.ControlledAppKey == SystemConfiguration.LocalId);
				EventAggregator.Publish(new NodeUpdateEvent(node));
			}
			else
			{
				// An unknown node is created with type 0 and a null description, so AddNode
				// supplies the default "Node" description.
				AddNode(e.Node, 0, null, network, e.Control.IP.ToIPAddressString(), e.Control.Id);
			}
		}

		private void OnClientEventUpdate(ClientTransportEventEvent e)
		{
			var eventData = e.Event;

			var network = MatrixDataCache.GetNetwork((int) eventData.Addr.Net);
			if (network == null)
			{
				return;
			}

			var isDeviceUpdated = false;

			// The node is resolved or created first, so a new device always has a parent node.
			var node = TryAddOrUpdateNode(eventData.Addr.Node, (int) eventData.NodeType, null, network);
			var key = Device.GetKey((int) eventData.Addr.Net, eventData.Addr.Node, eventData.Addr.Point);

			if (!(MatrixDataCache.GetDevice(key) is Device device))
			{
				device = AddDevice(eventData, node);
			}
			else
			{
				isDeviceUpdated = UpdateDevice(eventData, device);
			}

			var dataCacheEvent = EventFactory.Create(eventData, e.IsDeleted);

			// Internal statuses are not stored in the cache but are still published below. For
			// other statuses, any cached event with the same key is removed first and re-added
			// unless deleted, so an update replaces the event and a deletion removes it.
			if (eventData.Status.Num.In(Status.InternalStatuses) == false)
			{
				if (MatrixDataCache.GetEvent(dataCacheEvent.Key) is Event removeEvent)
				{
					MatrixDb.RemoveEvent(removeEvent);
				}

				if (dataCacheEvent.IsDeleted == false)
				{
					MatrixDb.AddEvent(dataCacheEvent);
				}
			}

			if (isDeviceUpdated)
			{
				// DeviceUpdateEvent goes out only when an existing device changed; a newly added
				// device does not publish it.
				EventAggregator.Publish(new DeviceUpdateEvent(device, eventData));
			}

			EventAggregator.Publish(new EventUpdateEvent(dataCacheEvent));
		}

		/// <summary>
		/// A type change takes precedence, so a description arriving in the same message is applied
		/// on a later message instead. PointType 0 never changes the type, and an unknown type id
		/// gets a placeholder DeviceType. For Advise status the cached device still changes but is
		/// not queued for writing.
		/// </summary>
		private bool UpdateDevice(EvntPlStructEvent eventData, Device device)
		{
			var isDeviceUpdated = false;

			if (device.DeviceType.Id != (int) eventData.PointType && eventData.PointType != 0)
			{
				device.DeviceType = MstStatDb.GetDeviceType((int) eventData.PointType) ??
					new DeviceType((int) eventData.PointType,
						TranslatorExtensions.Translate("Unknown Type: % 1", 5734, eventData.PointType.ToString(global::System.Globalization.CultureInfo
							.CurrentCulture)),
						int.MaxValue, null, false, 0);
				isDeviceUpdated = true;
			}
			else if (MatrixDataCache.UsePanelDescriptions && device.Description != eventData.Description &&
				!string.IsNullOrWhiteSpace(eventData.Description))
			{
				device.Description = eventData.Description;
				isDeviceUpdated = true;
			}

			if (isDeviceUpdated && eventData.Status.Num != Status.Advise)
			{
				MatrixDbWriter.Write(device);
			}

			return isDeviceUpdated;
		}

		/// <summary>
		/// The device always enters the cache, but Advise status skips the database write.
		/// </summary>
		private Device AddDevice(EvntPlStructEvent eventData, Node node)
		{
			var device = new Device(node, eventData.Addr.Point)
			{
				DeviceType = MstStatDb.GetDeviceType((int) eventData.PointType) ??
					new DeviceType((int) eventData.PointType,
						TranslatorExtensions.Translate("Unknown Type: % 1", 5734, eventData.PointType.ToString(global::System.Globalization.CultureInfo
							.CurrentCulture))),
				Description = eventData.Description
			};

			MatrixDb.AddDevice(device);

			if (eventData.Status.Num != Status.Advise)
			{
				MatrixDbWriter.Write(device);
			}

			return device;
		}

		/// <summary>
		/// A nodeType of 0 carries no type information, and a description is applied only when
		/// UsePanelDescriptions is on and the text is not blank. Event messages pass a null
		/// description, so they can change only the type.
		/// </summary>
		private Node TryAddOrUpdateNode(string address, int nodeType, string description, INetwork network)
		{
			if (!(MatrixDataCache.GetNode(Node.GetKey(network.Address, address)) is Node node))
			{
				node = AddNode(address, nodeType, description, network);
			}
			else
			{
				var isNodeChanged = false;

				if (nodeType != 0 && node.NodeType.Id != nodeType)
				{
					global::Matrix.Workstation.MatrixDataCache.NetworkCache.SetNodeType(node, nodeType, MstStatDb);
					isNodeChanged = true;
				}
				else if (MatrixDataCache.UsePanelDescriptions && node.Description != description && !string.IsNullOrWhiteSpace(description))
				{
					node.Description = description;
					isNodeChanged = true;
				}

				if (isNodeChanged)
				{
					MatrixDbWriter.Write(node);
					EventAggregator.Publish(new NodeUpdateEvent(node));
				}
			}

			return node;
		}

		/// <summary>
		/// A new node is always written and published, whatever the message status. An empty
		/// description falls back to the translated "Node" text followed by the address.
		/// </summary>
		private Node AddNode(string address, int nodeType, string description, INetwork network, string ipAddress = null, string appKey = null)
		{
			var node = new Node((Network) network, address)
			{
				HasControl = KeyPermissions.CanUlControl && (IsNodeControlUsed() == false || appKey == SystemConfiguration.LocalId),
				Description = description.DefaultIfEmpty($"{TranslatorExtensions.Translate("Node", 2195)} {address}"),
				ControlledIpAddress = ipAddress,
				ControlledAppKey = appKey
			};

			global::Matrix.Workstation.MatrixDataCache.NetworkCache.SetNodeType(node, nodeType, MstStatDb);
			MatrixDb.AddNode(node);
			MatrixDbWriter.Write(node);
			EventAggregator.Publish(new NodeUpdateEvent(node));
			return node;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this is true when the key lacks control permission,
		/// or when this workstation uses node control and more than one workstation is allowed. For
		/// example, CanUlControl true, UseNodeControl true and MaximumWorkstations 1 give false.
		/// </summary>
		private bool IsNodeControlUsed() => KeyPermissions.CanUlControl == false ||
			WorkstationData.UseNodeControl && SystemConfiguration.MaximumWorkstations > 1;
	}
}
