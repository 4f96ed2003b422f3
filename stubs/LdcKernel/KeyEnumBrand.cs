// Stand-in: the brands that the native kernel reads from the hardware key (LdcSharedKernel), with
// the members the suite names. The kernel is not available, so the numbers are this stand-in's
// own; 0 is Default, the brand when no key is present.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum KeyEnumBrand
    {
        Default = 0,
        Matrix = 1,
        Metasys = 2,
        Fp = 3,
        IfpNet = 4
    }
}
