// Stand-in: the hardware key is a USB dongle read through the native kernel, which is not
// available. This stand-in reports that no key is present, so the brand is the default one and
// every check that needs a key stays in force.
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public interface IHardwareKey
    {
        KeyEnumBrand Brand { get; }
    }

    public sealed class HardwareKey : IHardwareKey
    {
        /// <summary>
        /// The brand that the key carries; Default when no key is present.
        /// </summary>
        public KeyEnumBrand Brand => KeyEnumBrand.Default;
    }
}
