/*
 * Keeps live state for the sign servers that the data cache lists as annunciator LCD output
 * appliances, all through one SignTransport. The constructor connects to each such server and
 * starts polling. Transport events update the SignServer and Sign objects and are raised again as
 * SignUpdate and SignServerUpdate. Override and Release log the command under the current user
 * before sending it. Locking on Transport keeps polling and Dispose apart.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Signs
{
	internal sealed class SignService : IDisposable, ISignService
	{
		private ConcurrentDictionary<int, SignServer> SignServers { get; } = new ConcurrentDictionary<int, SignServer>();
		private SignTransport Transport { get; } = new SignTransport();

		public SignService(IMatrixDataCache matrixDataCache, WorkstationData workstationData, IUserLoginService userLoginService, CommandLogger commandLogger)
		{
			MatrixDataCache = matrixDataCache;
			WorkstationData = workstationData;
			UserLoginService = userLoginService;
			CommandLogger = commandLogger;

			// CanSendMessages depends on the logged-in user, so each user change raises
			// CanSendMessagesChanged.
			UserLoginService.UserChanged.Subscribe((user) => CanSendMessagesChanged?.Invoke(this, EventArgs.Empty));

			Transport.SignUpdate += OnTransportSignUpdate;
			Transport.ServerUpdate += OnTransportServerUpdate;
			Transport.Start();

			// The cancellation check sits inside the lock that Dispose also takes, so an iteration
			// that waited for Dispose skips Service once the token reports cancellation.
			PollingTask = TaskHelpers.Poll(token =>
			{
				lock (Transport)
				{
					if (!token.IsCancellationRequested)
						Transport.Service();
				}
			}, 500);

			// If two appliances share an Id, Connect runs for both but TryAdd keeps only the
			// first, so events for that id reach the first entry.
			MatrixDataCache.OutputAppliances
						   .Where(oa => oa.ApplicationType == LdcSharedKernel.AppType.AnnunciatorLcd)
						   .Select(output => new SignServer(output.Id, output.IPAddress, output.Name))
						   .ForEach(signServer =>
						   {
							   Transport.Connect(signServer.IpAddress.ToByteArray(), (uint)signServer.Id);
							   SignServers.TryAdd(signServer.Id, signServer);
						   });
		}

		private IMatrixDataCache MatrixDataCache { get; }
		private WorkstationData WorkstationData { get; }
		private IUserLoginService UserLoginService { get; }
		private CommandLogger CommandLogger { get; }
		private IDisposable PollingTask { get; }

		public bool CanSendMessages => UserLoginService.User.Permissions.CanConfigureSystem;
		public IEnumerable<ISignServer> Servers => SignServers.Values;

		public bool IsOverrideEnabled
		{
			get => WorkstationData.SignOverride;
			set => WorkstationData.SignOverride = value;
		}

		public event EventHandler CanSendMessagesChanged;
		public event EventHandler<SignServerUpdateEventArgs> SignServerUpdate;
		public event EventHandler<SignUpdateEventArgs> SignUpdate;

		public void Override(int server, string sign, string message)
		{
			// Override and Release both log the command before sending it, and both cast the
			// server id to uint for the transport.
			CommandLogger.Log("Command '%1' sent by user %2".Translate(10906, "Override Sign".Translate(10916), UserLoginService.User.NameFml));
			Transport.Activate((uint)server, sign, message);
		}

		public void Release(int server, string sign)
		{
			CommandLogger.Log("Command '%1' sent by user %2".Translate(10906, "Release Sign".Translate(10917), UserLoginService.User.NameFml));
			Transport.Release((uint)server, sign);
		}

		public void Dispose()
		{
			// Handlers are removed and the transport is stopped while no poll can call Service;
			// Transport.Dispose runs after the lock is released.
			lock (Transport)
			{
				PollingTask.Dispose();
				Transport.SignUpdate -= OnTransportSignUpdate;
				Transport.ServerUpdate -= OnTransportServerUpdate;
				Transport.Stop();
			}
			Transport.Dispose();
		}

		private void OnTransportServerUpdate(object sender, LdcOutputKernel.OutputClientEventDataServerUpdate e)
		{
			// Updates for ids not in SignServers are ignored, here and in OnTransportSignUpdate.
			if (SignServers.GetValueOrDefault((int)e.ServerID) is SignServer server)
			{
				if (e.Status == LdcOutputKernel.OutputClientEnumServerStatus.OC_SERVER_NOT_RESPONDING)
				{
					server.IsOnline = false;

					// The list is copied first because AddOrReplaceSign changes the dictionary
					// being read. Example: server 3 with signs A and B reports NOT_RESPONDING;
					// both become offline copies that keep their override flag and lines, one
					// SignUpdate lists both, then SignServerUpdate follows.
					server.Signs
						.ToList()
						.ForEach(sign => server.AddOrReplaceSign(new Sign(sign.Address, isOnline: false, sign.IsOverridden, sign.Line1, sign.Line2)));

					SignUpdate?.Invoke(this, new SignUpdateEventArgs(server.Signs, (int)e.ServerID));
				}
				else if (!server.IsOnline || e.Status == LdcOutputKernel.OutputClientEnumServerStatus.OC_SERVER_READY)
				{
					var signs = new List<Sign>(server.Signs);

					server.ClearSigns();
					server.IsOnline = true;

					SignUpdate?.Invoke(this, new SignUpdateEventArgs(signs, (int)e.ServerID, isDelete: true));
				}

				// Raised for every known server, whatever its status.
				SignServerUpdate?.Invoke(this, new SignServerUpdateEventArgs(server));
			}
		}

		private void OnTransportSignUpdate(object sender, LdcOutputKernel.OutputClientEventDataSignUpdate e)
		{
			if (SignServers.GetValueOrDefault((int)e.ServerID) is SignServer server)
			{
				// WSOverride becomes IsOverridden, which the view model shows as Local Control and
				// checks when the pane closes.
				var sign = new Sign(e.Sign, e.Status.Online, e.Status.WSOverride, e.Status.MsgLn1, e.Status.MsgLn2);
				server.AddOrReplaceSign(sign);
				SignUpdate?.Invoke(this, new SignUpdateEventArgs(sign, (int)e.ServerID));
			}
		}
	}

	internal sealed class SignServer : ISignServer
	{
		/// <summary>
		/// Addresses are compared ordinally, so case matters.
		/// </summary>
		private readonly ConcurrentDictionary<string, Sign> _signs = new ConcurrentDictionary<string, Sign>(StringComparer.Ordinal);

		public SignServer(int id, string ipAddress, string name)
		{
			Id = id;
			Name = name;
			IpAddress = ipAddress;
		}

		public int Id { get; }
		public string IpAddress { get; }
		public string Name { get; }
		public bool IsOnline { get; set; }
		public IEnumerable<Sign> Signs => _signs.Values;

		public void ClearSigns() => _signs.Clear();

		public void AddOrReplaceSign(Sign sign)
		{
			_signs.TryRemove(sign.Address, out var _);
			_signs.TryAdd(sign.Address, sign);
		}
	}

	internal sealed class Sign
	{
		public Sign(string address, bool isOnline, bool isOverridden, string line1, string line2)
		{
			Address = address;
			IsOnline = isOnline;
			IsOverridden = isOverridden;
			Line1 = line1;
			Line2 = line2;
		}

		public string Address { get; }
		public bool IsOnline { get; }
		public bool IsOverridden { get; }
		public string Line1 { get; }
		public string Line2 { get; }
	}

	internal sealed class SignServerUpdateEventArgs : EventArgs
	{
		public SignServerUpdateEventArgs(IEnumerable<ISignServer> servers)
		{
			SignServers = servers;
		}

		public SignServerUpdateEventArgs(ISignServer server)
			: this(new[] { server })
		{
		}

		public IEnumerable<ISignServer> SignServers { get; }
	}

	internal sealed class SignUpdateEventArgs : EventArgs
	{
		public SignUpdateEventArgs(IEnumerable<Sign> signs, int serverId, bool isDelete = false)
		{
			Signs = signs;
			IsDelete = isDelete;
			ServerId = serverId;
		}

		public SignUpdateEventArgs(Sign sign, int serverId, bool isDelete = false)
			: this(new[] { sign }, serverId, isDelete)
		{
		}

		public int ServerId { get; }
		public IEnumerable<Sign> Signs { get; }
		public bool IsDelete { get; }
	}
}
