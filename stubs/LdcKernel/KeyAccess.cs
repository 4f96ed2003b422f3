// Stand-in: the hardware key as the native kernel reads it (LdcSharedKernel). The kernel and the
// key are not available, so this reports that no key is present: the default brand.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public static class KeyAccess
    {
        public static KeyEnumBrand Brand => KeyEnumBrand.Default;
    }
}
