/*
 * Events for DCC control messages received by ClientTransport, each holding the network and a node
 * list. The request form adds the requesting node; the status form adds the decoded status byte.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.Client
{
	internal abstract class DccControlEventBase
	{
		protected DccControlEventBase(int network, IEnumerable<string> nodes)
		{
			this.Network = network;
			Nodes = nodes;
		}

		public int Network { get; }
		/// <summary>
		/// Filled by ClientTransport in message order; it is empty when the message's array length
		/// is zero.
		/// </summary>
		public IEnumerable<string> Nodes { get; }
	}

	internal sealed class DccControlRequestEvent : DccControlEventBase
	{
		public DccControlRequestEvent(int network, IEnumerable<string> nodes, string requestingNode)
			: base(network, nodes)
		{
			RequestingNode = requestingNode;
		}

		public string RequestingNode { get; }
	}

	internal sealed class DccControlStatusEvent : DccControlEventBase
	{
		public DccControlStatusEvent(int network, IEnumerable<string> nodes, Common.Interop.LdcSharedKernel.DccStatusEnum status)
			: base(network, nodes)
		{
			Status = status;
		}

		public Common.Interop.LdcSharedKernel.DccStatusEnum Status { get; }
	}
}
