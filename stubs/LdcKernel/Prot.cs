// Stand-in: the kernel's protocol message buffer (LdcSharedKernel). The stand-in's transactions carry
// their response as bytes, so a Prot is those bytes and converts to and from them.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public struct Prot
    {
        private byte[] data;

        public static implicit operator Prot(byte[] data) => new Prot { data = data };

        public static implicit operator byte[](Prot prot) => prot.data;
    }
}
