/*
 * Builds the ASCII request strings sent to a node. Command messages are fixed prefixes combined
 * with SubNodeId and, where present, the device id and a three-digit code. Tree and property
 * requests share WriteRequestMessage, which packs a 12-byte binary request and passes it through
 * HasciiConvert before adding the prefix.
 */
using System;
using System.Text;

using Matrix.Common;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenMessageWriter
    {
        /// <summary>
        /// Inserted after the leading prefix of every message built here.
        /// </summary>
        private const string SubNodeId = "000";

        public string WriteAcknowledge(string deviceId)
        {
            return string.Format("00010{0}{1}00000000000", SubNodeId, deviceId);
        }

        public string WriteSilence()
        {
            return string.Format("01001{0}", SubNodeId);
        }

        public string WriteReset()
        {
            return string.Format("00001{0}", SubNodeId);
        }

        public string WriteEnable(string deviceId)
        {
            return string.Format("00006{0}{1}000", SubNodeId, deviceId);
        }

        public string WriteDeactivateOutput(string deviceId)
        {
            return string.Format("00006{0}{1}001", SubNodeId, deviceId);
        }

        public string WriteActivateOutput(string deviceId)
        {
            return string.Format("00006{0}{1}002", SubNodeId, deviceId);
        }

        public string WriteDisable(string deviceId)
        {
            return string.Format("00006{0}{1}001", SubNodeId, deviceId);
        }

        public string WriteActivateInput(string deviceId)
        {
            return string.Format("00006{0}{1}003", SubNodeId, deviceId);
        }

        public string WriteAutoCreateDevices(string deviceId)
        {
            return string.Format("00006{0}{1}128", SubNodeId, deviceId);
        }


        public string WriteTreeRequest(string deviceId, int packet)
        {
            return WriteRequestMessage(deviceId, packet, 0);
        }

        public string WritePropertyRequest(string deviceId, int packet)
        {
            return WriteRequestMessage(deviceId, packet, 1);
        }

        private static string WriteRequestMessage(string deviceId, int packetNumber, byte requestType)
        {
            // Byte 0 is 128, bytes 1 to 8 hold the ASCII device id, bytes 9 and 10 hold the packet
            // number big-endian (300 gives 1 and 44), and byte 11 holds the request type, 0 for
            // tree and 1 for property. A device id shorter than eight bytes leaves zero padding,
            // and a longer one makes CopyTo throw.
            byte[] message = new byte[12];

            message[0] = 128;
            Encoding.ASCII.GetBytes(deviceId).CopyTo(message, 1);
            message[9] = (byte)((packetNumber >> 8) & 0xFF);
            message[10] = (byte)(packetNumber & 0xFF);
            message[11] = requestType;

            string asciiMessage = HasciiConvert.ToString(message);

            return string.Format("0009{0}{1}", SubNodeId, asciiMessage);
        }
    }
}
