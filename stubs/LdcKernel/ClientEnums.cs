// Stand-in: the client kernel's connection states and routing constants (LdcClientKernel), with the
// members the suite names. The kernel is not available, so the numbers are this stand-in's own; a
// connection that has not connected is StateDisconnected (0).
namespace Matrix.Common.Interop.LdcClientKernel
{
    public enum ClientEnumConnState
    {
        StateDisconnected = 0,
        StateConnected = 1
    }

    public static class ClientEnums
    {
        /// <summary>The network number that addresses every network at once.</summary>
        public const int ROUTING_ADDRESS_NETWORK_LEVEL = 0;
    }
}
