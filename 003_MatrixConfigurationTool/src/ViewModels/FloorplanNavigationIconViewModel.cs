using System.Windows.Media;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A navigation element: an icon that opens another screen.
    /// </summary>
    internal sealed class FloorplanNavigationIconViewModel : FloorplanIconViewModel
    {
        private readonly int _navigationAreaBorderColor;

        public FloorplanNavigationIconViewModel(DbIcon icon, DbIconScreen iconScreen, string imageFilePath, int navigationAreaBorderColor)
            : base(icon, iconScreen, imageFilePath)
        {
            NavigationScreenKey = icon.ScreenKey;
            _navigationAreaBorderColor = navigationAreaBorderColor;
        }

        public int NavigationScreenKey { get; }

        /// <summary>
        /// Kept as a Win32 value, so the class holds no WPF type.
        /// </summary>
        public Color NavigationAreaBorderColor => _navigationAreaBorderColor.ToColor();
    }
}
