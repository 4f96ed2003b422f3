/*
 * Pairs a parsed payload with its packet position, so callers can tell whether more packets must
 * be requested; both counts are zero for empty or too-short input.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenMessageData<T>
    {
        public IxdaRenMessageData(T data, int totalPacketCount, int packetNumber)
        {
            Data = data;
            TotalPacketCount = totalPacketCount;
            PacketNumber = packetNumber;
        }

        public int TotalPacketCount { get; }

        public int PacketNumber { get; }

        public T Data { get; }
    }
}
