/*
 * Carries connection-fault data from the client kernel, which ClientTransport publishes through
 * the event aggregator.
 */
using Matrix.Common.Interop.LdcClientKernel;

namespace Matrix.Workstation.Client
{
	internal sealed class ClientGatewayConnectionFaultEvent
	{
		public ClientGatewayConnectionFaultEvent(ClientEventDataConnFault data)
		{
			Data = data;
		}

		public ClientEventDataConnFault Data { get; }
	}
}
