using System.Reflection;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// What a SplashWindow shows of a program: its name, the brand of the hardware key and the
    /// program's version.
    /// </summary>
    public class MatrixSplashWindowViewModel
    {
        /// <param name="isAbout">Shown as the About window, which the user closes, rather than while the program starts.</param>
        public MatrixSplashWindowViewModel(AppType appType, IHardwareKey hardwareKey, bool isAbout)
        {
            ProductName = appType.ToString().Translate();
            Brand = hardwareKey.Brand.ToString();
            Version = "Version: %1".Translate(10766, Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty);
            IsAbout = isAbout;
        }

        public string ProductName { get; }

        public string Brand { get; }

        public string Version { get; }

        public bool IsAbout { get; }
    }
}
