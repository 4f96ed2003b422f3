// Stand-in: the kernel's probe that asks a gateway address whether it is a PCA board. No panel is
// reached, so no address is one.
namespace Matrix.Common.Interop.PcaBoardCheck
{
    public static class PcaBoardCheckExtensions
    {
        /// <summary>
        /// Whether the gateway at this IP address is a PCA board: never, here.
        /// </summary>
        public static bool IsPcaBoardAsync(this string ipAddress)
        {
            return false;
        }
    }
}
