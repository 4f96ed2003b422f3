// Stand-in: the brand properties that the native kernel reads from the hardware key
// (LdcSharedKernel), with the field the suite names.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public struct KeyBrandStructProp
    {
        /// <summary>The brand's number (see KeyEnumBrand).</summary>
        public uint Brand;
    }
}
