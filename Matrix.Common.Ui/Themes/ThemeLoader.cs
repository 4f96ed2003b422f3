using System.Windows;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common.Ui.Themes
{
    /// <summary>
    /// Gives a program the look of the brand that the hardware key carries.
    /// </summary>
    public static class ThemeLoader
    {
        /// <summary>
        /// The suite's source holds no brand resources, so every brand, the Default one included,
        /// keeps WPF's own look and the application's resources are left as they are.
        /// </summary>
        public static void Load(Application application, KeyEnumBrand brand)
        {
        }
    }
}
