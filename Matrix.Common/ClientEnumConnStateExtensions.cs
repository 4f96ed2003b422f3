using Matrix.Common.Interop.LdcClientKernel;

namespace Matrix.Common
{
    public static class ClientEnumConnStateExtensions
    {
        /// <summary>
        /// The state as the operator reads it: connected or disconnected.
        /// </summary>
        public static string ToDisplayString(this ClientEnumConnState state)
        {
            return state == ClientEnumConnState.StateConnected ? "Connected".Translate() : "Disconnected".Translate();
        }
    }
}
