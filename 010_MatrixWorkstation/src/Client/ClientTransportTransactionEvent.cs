/*
 * Transaction change published by ClientTransport; on a kernel delete, IsDeleted is true and the
 * TransactionDelete event has already been raised.
 */
using Matrix.Common.Interop.LdcClientKernel;

namespace Matrix.Workstation.Client
{
	internal sealed class ClientTransportTransactionEvent
	{
		public ClientTransportTransactionEvent(ClientStructTrans transaction, bool isDelete)
		{
			Transaction = transaction;
			IsDeleted = isDelete;
		}

		public ClientStructTrans Transaction { get; }

		public bool IsDeleted { get; }
	}
}
