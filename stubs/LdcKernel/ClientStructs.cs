// Stand-in: the records that the native kernel reports about the panel network: an application's
// address and the time of the kernel (LdcSharedKernel), a gateway connection, a transaction and the
// event data that carry them (LdcClientKernel), with the fields the suite names.
using System;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common.Interop.LdcSharedKernel
{
    /// <summary>The address of an application: the IP address of its PC, its type and the PC's identity.</summary>
    public struct AppAddr
    {
        public byte[] IP;
        public int AppType;
        public string Id;
    }

    /// <summary>A time as the kernel keeps it.</summary>
    public struct KernelTime
    {
        public KernelTime(DateTime time)
        {
            Time = time;
        }

        private DateTime Time { get; }

        public DateTime ToDateTime() => Time;
    }
}

namespace Matrix.Common.Interop.LdcClientKernel
{
    /// <summary>A gateway connection: its network, the gateway's address, its state and counts.</summary>
    public struct ClientStructConn
    {
        public int Net;
        public AppAddr Addr;
        public ClientEnumConnState State;
        public ClientStructConnDiag Diag;
    }

    /// <summary>How often and when a gateway connection connected and disconnected.</summary>
    public struct ClientStructConnDiag
    {
        public int ConnectCount;
        public KernelTime ConnectTime;
        public KernelTime DisconnectTime;
    }

    /// <summary>A command sent to a node and not yet completed, or its result once deleted.</summary>
    public struct ClientStructTrans
    {
        public int Net;
        public string Node;
        public string Desc;
        public int RetriesLeft;
        public ProtEnumTransResultEnum ResultCode;

        /// <summary>The user data the command was sent with (Send's userData).</summary>
        public int UserLong;

        /// <summary>The response, as MatrixTcpProtocolReader reads it.</summary>
        public byte[] RespProt;
    }

    public sealed class ClientEventDataConn : EventArgs
    {
        public ClientEventDataConn(ClientStructConn conn)
        {
            Conn = conn;
        }

        public ClientStructConn Conn { get; }
    }

    public sealed class ClientEventDataTrans : EventArgs
    {
        public ClientEventDataTrans(ClientStructTrans trans)
        {
            Trans = trans;
        }

        public ClientStructTrans Trans { get; }
    }

    /// <summary>A gateway connection failed; the suite re-reads the connections.</summary>
    public sealed class ClientEventDataConnFault : EventArgs
    {
    }
}
