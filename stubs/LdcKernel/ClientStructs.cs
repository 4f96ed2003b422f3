// Stand-in: the records that the native kernel reports about the panel network: an application's
// address (LdcSharedKernel), a gateway connection and a transaction (LdcClientKernel), and the
// state of a panel event. The code built so far only names them, so they have no members yet.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public struct AppAddr
    {
    }

    public enum EvntPlEnumState
    {
    }
}

namespace Matrix.Common.Interop.LdcClientKernel
{
    public struct ClientStructConn
    {
    }

    public struct ClientStructTrans
    {
    }
}
