/*
 * Published by ClientTransport for a received node-update message with a non-empty node name;
 * NodeType and Description are read from that message, which skips one string between them.
 */
namespace Matrix.Workstation.Client
{
	internal sealed class ClientTransportNodeUpdateEvent
	{
		public ClientTransportNodeUpdateEvent(uint network, string node, int nodeType, string description)
		{
			Network = network;
			Node = node;
			NodeType = nodeType;
			Description = description;
		}

		public uint Network { get; }

		public string Node { get; }

		public int NodeType { get; }

		public string Description { get; }
	}
}
