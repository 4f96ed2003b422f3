/*
 * Pairs an icon set directory with the name shown for it. FloorplanOptionsViewModel uses a null
 * directory for its placeholder entry.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class IconSetViewModel
    {
        public IconSetViewModel (IconSetDirectory iconSet, string displayName)
        {
            IconSet = iconSet;
            DisplayName = displayName;
        }

        public IconSetDirectory IconSet { get; }
        public string DisplayName { get; }
    }
}
