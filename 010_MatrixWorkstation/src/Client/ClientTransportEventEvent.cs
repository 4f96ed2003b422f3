/*
 * Kernel event published by ClientTransport for each EventUpdate (IsDeleted false) and EventDelete
 * (IsDeleted true) from the client kernel.
 */
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Client
{
	internal sealed class ClientTransportEventEvent
	{
		public ClientTransportEventEvent(EvntPlStructEvent @event, bool isDelete)
		{
			Event = @event;
			IsDeleted = isDelete;
		}

		public EvntPlStructEvent Event { get; }

		public bool IsDeleted { get; }
	}
}
