using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Interop.PcaBoardCheck;
using Matrix.Workstation.Users;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// Wraps the client kernel: it starts the kernel and its polling, passes kernel callbacks on as
    /// aggregator events, and turns commands into kernel calls. Every command does nothing once
    /// Client is null.
    /// </summary>
    internal sealed class ClientTransport : IDisposable, IClientController
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Workstation.Client.ClientTransport" /> class.
		/// </summary>
		public ClientTransport(
			IMatrixDataCache matrixDataCache,
			IEventAggregator eventAggregator,
			SystemConfiguration systemConfiguration,
			KeyPermissions keyPermissions,
			WorkstationData workstationData,
			IUserLoginService userLoginService)
		{
			MatrixDataCache = matrixDataCache;
			EventAggregator = eventAggregator;
			SystemConfiguration = systemConfiguration;
			KeyPermissions = keyPermissions;
			WorkstationData = workstationData;
			UserLoginService = userLoginService;
			// Gateway connections are added only with a valid key that either grants UL control or
			// runs in an offline one- or three-node mode.
			var hasNodeControl = KeyPermissions.IsValid &&
				(KeyPermissions.CanUlControl || SystemConfiguration.SystemMode.In(SystemModeEnum.OfflineThreeNode, SystemModeEnum.OfflineOneNode));

			// Starting in the constructor means kernel callbacks can fire as soon as the object is
			// built.
			RunClient(hasNodeControl);
		}

		/// <summary>
		/// Occurs when [transaction delete].
		/// </summary>
		public event EventHandler<ClientEventDataTrans> TransactionDelete;

		/// <summary>
		/// Occurs when [import requested].
		/// </summary>
		public event EventHandler<FileTransport> ImportRequested;

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the matrix data cache.
		/// </summary>
		/// <value>
		/// The matrix data cache.
		/// </value>
		private IMatrixDataCache MatrixDataCache { get; }

		/// <summary>
		/// Gets the event aggregator.
		/// </summary>
		/// <value>
		/// The event aggregator.
		/// </value>
		private IEventAggregator EventAggregator { get; }

		/// <summary>
		/// Gets the system configuration.
		/// </summary>
		/// <value>
		/// The system configuration.
		/// </value>
		private SystemConfiguration SystemConfiguration { get; }

		/// <summary>
		/// Gets the key permissions.
		/// </summary>
		/// <value>
		/// The key permissions.
		/// </value>
		private KeyPermissions KeyPermissions { get; }

		/// <summary>
		/// Gets the workstation data.
		/// </summary>
		/// <value>
		/// The workstation data.
		/// </value>
		private WorkstationData WorkstationData { get; }

		/// <summary>
		/// Gets the user login service.
		/// </summary>
		/// <value>
		/// The user login service.
		/// </value>
		private IUserLoginService UserLoginService { get; }

		/// <summary>
		/// Gets or sets the client.
		/// </summary>
		/// <value>
		/// The client.
		/// </value>
		private Matrix.Common.Client Client { get; set; }

		/// <summary>
		/// Gets or sets the polling task.
		/// </summary>
		/// <value>
		/// The polling task.
		/// </value>
		private IDisposable PollingTask { get; set; }

		/// <summary>
		/// Gets the PollLock object
		/// </summary>
		private object PollLock { get; } = new object();

		/// <summary>
		/// Gets or sets a value indicating whether this instance is kept alive.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is kept alive; otherwise, <c>false</c>.
		/// </value>
		private bool IsKeptAlive { get; set; }

		/// <summary>
		/// Gets or sets the NfnPropertiesService instance
		/// </summary>
		/// <value>
		/// The NfnPropertiesService instance
		/// </value>
		public NfnPropertiesService NfnPropertiesService { get; private set; }

		/// <summary>
		/// Gets or sets the trouble reminder frequency.
		/// </summary>
		public int TroubleReminderFrequency
		{
			// These reminder settings read as 0 and ignore writes once the client has been
			// disposed.
			get => Client?.TroubleReminderFrequency ?? 0;
			set
			{
				if (Client != null)
				{
					Client.TroubleReminderFrequency = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the supervisory reminder frequency.
		/// </summary>
		public int SupervisoryReminderFrequency
		{
			get => Client?.SupervisoryReminderFrequency ?? 0;
			set
			{
				if (Client != null)
				{
					Client.SupervisoryReminderFrequency = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the fire reminder frequency.
		/// </summary>
		public int FireReminderFrequency
		{
			get => Client?.FireReminderFrequency ?? 0;
			set
			{
				if (Client != null)
				{
					Client.FireReminderFrequency = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the CO alarm reminder frequency.
		/// </summary>
		public int CoAlarmReminderFrequency
		{
			get => Client?.CoAlarmReminderFrequency ?? 0;
			set
			{
				if (Client != null)
				{
					Client.CoAlarmReminderFrequency = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether mass notification audio control is held.
		/// </summary>
		public bool HasMassNotificationAudioControl { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Gets the handle.
		/// </summary>
		/// <returns></returns>
		public IntPtr GetHandle() => Client?.Handle ?? IntPtr.Zero;

		/// <summary>
		/// Starts communication through the client kernel
		/// </summary>
		private void RunClient(bool allowConnections)
		{
			var title = "%1 Workstation (%2)".Translate("Workstation", SystemConfiguration.LocalHost);
			Client = new Matrix.Common.Client(
				AppType.Workstation,
				title,
				WorkstationData.UseNodeControl || !KeyPermissions.CanUlControl);

			// Without node control the client still starts and raises events, but it opens no
			// gateway connections.
			if (allowConnections)
			{
				//Add some gateway connections.
				foreach (var gw in MatrixDataCache.Networks
					.Where(n => n.NetworkType.Id > 0 && ((AppType)n.NetworkType.Id).IsTypeAllowed())
					.SelectMany(n => n.Gateways))
				{
					// Only networks whose type id is positive and allowed contribute gateways; the
					// type id is cast straight to AppType.
					Client.AddGatewayConnection(gw.IpAddress.ToIPAddress(), (AppType)gw.Network.NetworkType.Id, gw.Network.Address, gw.Network.Name);
				}
			}

			// All handlers are attached before Start so that no early callback is missed.
			Client.EventUpdate += (sender, e) =>
			{
				EventAggregator.Publish(new ClientTransportEventEvent(e, isDelete: false));
			};

			Client.EventDelete += (sender, e) =>
			{
				EventAggregator.Publish(new ClientTransportEventEvent(e, isDelete: true));
			};

			Client.ConnectionUpdate += (sender, e) =>
			{
				// Connection updates pass through the PCA board check; deletes and faults are
				// published directly.
				Client_ConnectionUpdate(e.Conn, isDelete: false);
			};

			Client.ConnectionDelete += (sender, e) =>
			{
				EventAggregator.Publish(new ClientTransportConnectionEvent(e.Conn, isDelete: true));
			};

			Client.ConnectionFault += (sender, e) =>
			{
				EventAggregator.Publish(new ClientGatewayConnectionFaultEvent(e));
			};

			Client.TransactionUpdate += (sender, e) =>
			{
				EventAggregator.Publish(new ClientTransportTransactionEvent(e.Trans, false));
			};

			Client.TransactionDelete += OnTransactionDelete;

			Client.Received += OnReceived;

			// The service is created before Start and is always disposed in DisposeInternal.
			NfnPropertiesService = new NfnPropertiesService(this, MatrixDataCache, EventAggregator, UserLoginService);

			Client.Start();

			// Tick services the kernel about every 50 ms, the interval passed to Poll.
			PollingTask = TaskHelpers.Poll(Tick, 50);
		}

		/// <summary>
		/// Handles client connection updates
		/// </summary>
		private void Client_ConnectionUpdate(ClientStructConn gateway, bool isDelete)
		{
			EventAggregator.Publish(new ClientTransportConnectionEvent(gateway, isDelete: false));

			var ip = string.Join(".", gateway.Addr.IP);
			// A gateway that connects and turns out to be a PCA board is dropped right away, and a
			// local fault event reports the unsupported version.
			if (gateway.State.Equals(ClientEnumConnState.StateConnected) && ip.IsPcaBoardAsync())
			{
				Client.DeleteGatewayConnection(gateway.Addr.IP, (AppType)gateway.Addr.AppType);
				Client.SendEvent($"{ip}", DeviceType.Workstation, Status.Fault, EvntPlEnumState.evntNormal255, $"{ip}", MLStrings.PCAGatewayNotSupportedVersion, string.Empty);
			}
		}

		/// <summary>
		/// Keeps the alive.
		/// </summary>
		/// <returns></returns>
		public IDisposable KeepAlive()
		{
			// Once KeepAlive is set, Dispose stops polling and the NFN service but leaves the
			// kernel running; disposing the returned handle is what stops and frees it.
			IsKeptAlive = true;

			return Disposable.Create(() =>
			{
				DisposeInternal(canDisposeClient: true);
			});
		}

		/// <summary>
		/// Stops communication through the client kernel
		/// </summary>
		public void Dispose() => DisposeInternal(canDisposeClient: !IsKeptAlive);

		/// <summary>
		/// Stops communication through the client kernel
		/// </summary>
		public void DisposeInternal(bool canDisposeClient)
		{
			// Taking PollLock waits for any Tick in progress, so Service never runs at the same
			// time as Stop or Dispose.
			lock (PollLock)
			{
				PollingTask?.Dispose();
			}

			// This runs on every dispose path, so disposing twice calls
			// NfnPropertiesService.Dispose twice.
			NfnPropertiesService.Dispose();
			if (canDisposeClient)
			{
				Client?.Stop();
				Client?.Dispose();
				// Clearing Client makes every later command and query a no-op or an empty result.
				Client = null;
			}
		}

		/// <summary>
		/// Gets all events managed by the client kernel
		/// </summary>
		public IEnumerable<EvntPlStructEvent> GetEvents() => Client?.GetEvents(EvntPlEnumEventType.evntIndicators | EvntPlEnumEventType.evntSilenceState) ?? new EvntPlStructEvent[0];

		/// <summary>
		/// Gets all transactions
		/// </summary>
		public IEnumerable<ClientStructTrans> GetTransactions() => Client?.GetTransactions() ?? new ClientStructTrans[0];

		/// <summary>
		/// Gets the gateway connections.
		/// </summary>
		public IEnumerable<ClientStructConn> GetGatewayConnections() => Client?.GetGatewayConnections() ?? new ClientStructConn[0];

		/// <summary>
		/// Gets the client connections.
		/// </summary>
		public IEnumerable<AppAddr> GetClientConnections() => Client?.GetClientConnections() ?? new AppAddr[0];

		/// <summary>
		/// Acknowledges the specified network.
		/// </summary>
		public void Acknowledge(int network, string node, string device, int statusId, EvntPlEnumState ackState, string action, int ackMode)
		{
			Client?.Acknowledge(network, node, device, statusId, ackState, action, ackMode);
		}

		/// <summary>
		/// Clears all client events.
		/// </summary>
		public void ClearEvents(string action, bool isLocal)
		{
			// The clear-all scope is sent with network 1 and empty node, device and card fields.
			Client?.ClearEvent(EvntPlEnumClearScope.clrAll, 1, string.Empty, string.Empty, 0, string.Empty, 0, action, isLocal);
		}

		/// <summary>
		/// Clears a client event.
		/// </summary>
		public void ClearEvent(int net, string node, string device, int cardNumber, string cardFacCode, int status, string action, bool isLocal)
		{
			Client?.ClearEvent(EvntPlEnumClearScope.clrDevice, net, node, device, cardNumber, cardFacCode, status, action, isLocal);
		}

		/// <summary>
		/// Silences the specified network.
		/// </summary>
		/// <param name="network">The network.</param>
		/// <param name="node">The node.</param>
		public void Silence(int network, string node)
		{
			Client?.Silence(network, node, 255);
		}

        /// <summary>
        /// Sends a message to the application to trigger a refresh of the database via GetDb
        /// </summary>
        public void SendDatabaseUpdate()
        {
            using (var protWriter = new MatrixTcpProtocolWriter(
                ProtEnumMsgCode.msgSystemRequest,
                0,
                (int)ProtEnumSysActionEnum.sysACTION_SYSTEM_NOTIFY,
                0))
            {
                protWriter.AppendApplicationAddress((int)AppType.Workstation, IPHelper.LocalHostIP, MatrixSystem.Instance.LocalSystemId);
                protWriter.AppendBitField((int)ProtEnumSysUnitEnum.sysUNIT_FACT_DB);

                // Unlike the other senders, this calls Client with no null check.
                Client.Send(ClientEnums.ROUTING_ADDRESS_NETWORK_LEVEL, protWriter.Handle, string.Empty, 0);
            }
        }

        /// <summary>
        /// Sends a Device Reset to the kernel.
        /// </summary>
        public void Reset(int network, string node, int status)
        {
			Client?.Reset(network, node, (int)EvntPlEnumState.evntNormal255, status);
        }

		/// <summary>
		/// Sends a Point Activate to the kernel.
		/// </summary>
		public void Activate(int network, string node, string device)
		{
			Client?.Activate(network, node, device, (int)EvntPlEnumState.evntNormal255);
		}

		/// <summary>
		/// Sends a Point Deactivate to the kernel.
		/// </summary>
		public void Deactivate(int network, string node, string device)
		{
			// Deactivate sends the same Activate call with a normal-0 state instead of normal-255.
			Client?.Activate(network, node, device, (int)EvntPlEnumState.evntNormal0);
		}

		public void Enable(int network, string node, string device)
		{
			// Enable sends a Disable call with a normal-0 state.
			Client?.Disable(network, node, device, (int)EvntPlEnumState.evntNormal0);
		}

        /// <summary>
        /// Sends a Device Evacuate to the kernel.
        /// </summary>
        public void Evacuate(int network, string node)
        {
            Client?.Evacuate(network, node, string.Empty, (int)EvntPlEnumState.evntNormal255);
        }

        /// <summary>
        /// Requests control of a node.
        /// </summary>
        public void RequestNodeControl(int network, string node)
        {
            if (Client != null)
            {
                using (var protWriter = new MatrixTcpProtocolWriter(
                ProtEnumMsgCode.msgSystemRequest,
                0,
                (int)ProtEnumSysActionEnum.sysACTION_NODE_CONTROL_REQUEST,
                0))
                {
                    protWriter.AppendUnicode(node);
                    protWriter.AppendApplicationAddress((int)AppType.Workstation, SystemConfiguration.IpAddress, SystemConfiguration.LocalId);

                    // When Client is gone, the writer is marked so that it still releases its
                    // handle.
                    if (Client != null)
                    {
                        Client.Send(network, protWriter.Handle, "Take control of a node".Translate(), 0);
                    }
                    else
                    {
                        protWriter.NeedsDisposed = true;
                    }
                }
            }
        }

		/// <summary>
		/// Requests control of a node.
		/// </summary>
		public void RequestDccControl(int network)
		{
			// A DCC control request is sent as an activate of device "DCC" on node "N255".
			Client?.Activate(network, "N255", "DCC", (int)EvntPlEnumState.evntNormal255);
		}

		/// <summary>
		/// Sends a grant/deny message to gateways for validation
		/// </summary>
		public void GrantDccControl(int network, IEnumerable<string> nodes, bool isDenied = false)
		{
			using (var protWriter = new MatrixTcpProtocolWriter(
					ProtEnumMsgCode.msgSystemRequest,
					0,
					(int)ProtEnumSysActionEnum.sysACTION_DCC_REQUEST_GRANT,
					0))
			{
				// Byte 1 means denied and byte 0 means granted, followed by the node array.
				protWriter.AppendByte(Convert.ToInt32(isDenied));
				protWriter.AppendArray(nodes, (writer, node) => writer.AppendUnicode(node));

				SendMessage(network, protWriter, 0);
			}
		}

		/// <summary>
		/// Sends a dcc heartbeat to gateways 
		/// </summary>
		public void SendDccHeartbeat(int network)
		{
			using (var protWriter = new MatrixTcpProtocolWriter(
					ProtEnumMsgCode.msgSystemRequest,
					0,
					(int)ProtEnumSysActionEnum.sysACTION_DCC_HEARTBEAT,
					0))
			{
				SendMessage(network, protWriter, 0);
			}
		}

        /// <summary>
        /// Sends a client event to the kernel.
        /// </summary>
        public void SendEvent(string device, int pointType, int status, EvntPlEnumState state, string description, string eventDescription, string action)
        {
            Client?.SendEvent(device, pointType, status, state, description, eventDescription, action);
        }

		/// <summary>
		/// Sends a message to the application via the Matrix Client
		/// </summary>
		/// <param name="networkId"></param>
		/// <param name="protWriter"></param>
		/// <param name="userData"></param>
		public void SendMessage(int networkId, MatrixTcpProtocolWriter protWriter, int userData)
		{
			if (Client != null)
			{
				Client.Send(networkId, protWriter.Handle, string.Empty, userData);
			}
			else
			{
				// With no client to take the handle, the writer is marked to free it itself.
				protWriter.NeedsDisposed = true;
			}
		}
		/// <summary>
		/// Handles a message received from the Client Kernel for processing.
		/// </summary>
		private void OnReceived(object sender, ClientEventDataRcv e)
		{
			// Fields have to be read in the order they were written; skipping a read moves every
			// later field.
			var reader = new MatrixTcpProtocolReader(e.Data);

			if (reader.MsgCode == ProtEnumMsgCode.msgSystemRequest)
			{
				AppAddr appAddr;
				string node;
				int type;
				string description;
				string requestingNode;
				int length;

				switch ((ProtEnumSysActionEnum)reader.Action)
				{
					// An empty node name ends the read, so the rest of the message is ignored.
					case ProtEnumSysActionEnum.sysACTION_NODE_UPDATE:
						node = reader.GetUnicode();

						if (!string.IsNullOrEmpty(node))
						{
							type = reader.GetValue();
							// The second string is read only to move past it.
							reader.GetUnicode();
							description = reader.GetUnicode();
							EventAggregator.Publish(new ClientTransportNodeUpdateEvent(e.Net, node, type, description));
						}

						break;

					case ProtEnumSysActionEnum.sysACTION_NODE_CONTROL_REQUEST:
						node = reader.GetUnicode();

						if (!string.IsNullOrEmpty(node))
						{
							appAddr = reader.GetApplicationAddress();
							EventAggregator.Publish(new ClientTransportNodeControlEvent(e.Net, node, appAddr));
						}

						break;

					case ProtEnumSysActionEnum.sysACTION_DCC_REQUEST_GRANT:
					// These are outbound message types; when they arrive they are ignored.
					case ProtEnumSysActionEnum.sysACTION_DCC_HEARTBEAT:
						break;

					case ProtEnumSysActionEnum.sysACTION_DCC_REQUEST_PENDING:
						requestingNode = reader.GetUnicode();

						length = reader.GetArrayLength();
						var pendingNodes = new List<string>();

						for (var i = 0; i < length; ++i)
						{
							pendingNodes.Add(reader.GetUnicode());
						}

						EventAggregator.Publish(new DccControlRequestEvent((int)e.Net, pendingNodes, requestingNode));
						break;

					case ProtEnumSysActionEnum.sysACTION_DCC_REQUEST_INVALIDNODES:
						var status = (DccStatusEnum)reader.GetByteValue();
						length = reader.GetArrayLength();
						var invalidNodes = new List<string>();

						for (var i = 0; i < length; ++i)
						{
							invalidNodes.Add(reader.GetUnicode());
						}

						EventAggregator.Publish(new DccControlStatusEvent((int)e.Net, invalidNodes, status));
						break;

					case ProtEnumSysActionEnum.sysACTION_NODE_SYSTEM_AUDIO_CONTROL_STATE:
						HasMassNotificationAudioControl = reader.GetByteValue() == (int)SharedSystem.BaseEnums.NodeAudioControlStateEnum.massNotificationSystemController;
						EventAggregator.Publish(new NfnGatewayAudioControlChangeEvent(HasMassNotificationAudioControl));
						break;

					case ProtEnumSysActionEnum.sysACTION_SYSTEM_CONFIGURATION_CHANGE:
						appAddr = reader.GetApplicationAddress();
						// A configuration change triggers an import only when it comes from
						// another system at a non-local address.
						if (appAddr.Id != MatrixSystem.Instance.LocalSystemId && !IPHelper.IsIPLocal(appAddr.IP))
						{
							ImportRequested?.Invoke(this, new FileTransport(appAddr.IP, (AppType)appAddr.AppType));
						}

						break;
				}
			}
		}

		/// <summary>
		/// Update client and raise clear event
		/// </summary>
		private void OnTransactionDelete(object sender, ClientEventDataTrans e)
		{
			// Local subscribers are notified before the aggregator.
			TransactionDelete?.Invoke(this, e);
			EventAggregator.Publish(new ClientTransportTransactionEvent(e.Trans, isDelete: true));
		}

		/// <summary>
		/// Enables the point if required
		/// </summary>
		public void EnablePointIfNotActive(int network, string node, string device, int state)
		{
			// The state is passed through unchanged to the kernel's Disable call.
			Client?.Disable(network, node, device, state);
		}

		public void CreateLocalTroubleEvent(IDevice device, DateTime time, string description, bool isOffnormal)
		{
			// Missing node or device types are sent as id 0; an off-normal event uses state
			// normal-255, otherwise normal-0.
			Client?.AddEvent(
				device.Node.Network.Address,
				time,
				device.Node.Address,
				device.Address,
				device.Node.NodeType?.Id ?? 0,
				device.DeviceType?.Id ?? 0,
				Status.Trouble,
				isOffnormal ? EvntPlEnumState.evntNormal255 : EvntPlEnumState.evntNormal0,
				EvntPlEnumAckState.evntOff,
				device.Description,
				description,
				string.Empty);
		}

		/// <summary>
		/// Ticks this instance.
		/// </summary>
		private void Tick(CancellationToken token)
		{
			lock (PollLock)
			{
				// Checking the token inside the lock means no Service call starts after polling
				// has been disposed.
				if (!token.IsCancellationRequested)
				{
					Client?.Service();
				}
			}
		}

		#endregion Methods
	}
}
