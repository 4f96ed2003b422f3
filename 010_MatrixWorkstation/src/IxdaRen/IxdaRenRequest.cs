/*
 * One queued request: the target device, the packet number to ask for (1 for a first request,
 * higher for follow-ups) and the kind of message to send.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenRequest
    {
        public IxdaRenRequest(string deviceId, int packetNumber, IxdaRenRequestType requestType)
        {
            DeviceId = deviceId;
            PacketNumber = packetNumber;
            RequestType = requestType;
        }

        public string DeviceId { get; }

        public int PacketNumber { get; }

        public IxdaRenRequestType RequestType { get; }
    }
}
