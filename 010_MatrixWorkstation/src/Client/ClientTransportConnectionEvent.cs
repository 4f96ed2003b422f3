/*
 * Gateway connection change published by ClientTransport; IsDeleted is true only when the kernel
 * reports a connection deletion.
 */
using Matrix.Common.Interop.LdcClientKernel;

namespace Matrix.Workstation.Client
{
	internal sealed class ClientTransportConnectionEvent
	{
		public ClientTransportConnectionEvent(ClientStructConn gateway, bool isDelete)
		{
			Gateway = gateway;
			IsDeleted = isDelete;
		}

		public ClientStructConn Gateway { get; }

		public bool IsDeleted { get; }
	}
}
