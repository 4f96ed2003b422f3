/*
 * Published by ClientTransport when a received node-control request has a non-empty node name;
 * Control is the application address read after that name.
 */
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Client
{
	internal sealed class ClientTransportNodeControlEvent
	{
		public ClientTransportNodeControlEvent(uint network, string node, AppAddr control)
		{
			Network = network;
			Node = node;
			Control = control;
		}

		public uint Network { get; }

		public string Node { get; }

		public AppAddr Control { get; }
	}
}
