// Stand-in: the brand properties are read from the hardware key through the native kernel, which
// is not available. As HardwareKey, it reports that no key is present: the default brand, 0.
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public static class Brand
    {
        public static KeyBrandStructProp Properties => new KeyBrandStructProp { Brand = (uint)KeyEnumBrand.Default };

        /// <summary>
        /// Whether the brand offers the application type; the default brand limits none.
        /// </summary>
        public static bool IsAppTypeAllowed(AppType appType) => true;

        /// <summary>Whether the brand prints events automatically; the default brand limits none, as for the rest below.</summary>
        public static bool CanAutomaticPrint(this KeyEnumBrand brand) => true;

        public static bool CanReceiveBackgroundEvents(this KeyEnumBrand brand) => true;

        public static bool CanBlockAcknowledge(this KeyEnumBrand brand) => true;

        public static bool CanMonitorFan(this KeyEnumBrand brand) => true;
    }

    /// <summary>
    /// The brands whose pictures differ. The default brand, 0, is Siemens: the code pairs it with
    /// the same pictures as Brands.Siemens.
    /// </summary>
    public enum Brands : uint
    {
        Siemens = 0
    }
}
