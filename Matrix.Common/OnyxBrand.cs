using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public static class OnyxBrand
    {
        /// <summary>
        /// Whether the brand is sold as ONYXWorks: the Notifier brand, Matrix (see KeyPermissions'
        /// IsUlNotifier).
        /// </summary>
        public static bool IsOnyx(this KeyEnumBrand brand) => brand == KeyEnumBrand.Matrix;
    }
}
