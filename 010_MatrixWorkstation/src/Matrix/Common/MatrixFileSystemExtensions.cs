/*
 * Picks the image file for an icon: the directory is chosen by what the icon is attached to, and
 * the unknown-icon image is used when the file is missing.
 */
using Matrix.Workstation;
using System.Linq;

namespace Matrix.Common
{
    internal static class MatrixFileSystemExtensions
    {
        /// <summary>
        /// Device icons use the device icon directory, and a variable device with an off-normal
        /// event prefers the event icon for that event's status class. Icons with a navigation
        /// screen and an image, an audio group or a macro use buttons. Other icons without a
        /// navigation screen use labels. A navigation-screen icon with no image file, no audio
        /// group and no macro returns null.
        /// </summary>
        public static string GetIconFileOrDefault(this IMatrixFileSystem source, IIcon icon, IEvent @event = null)
        {
            if (icon.Device != null)
            {
                if (icon.Device is IVariable)
                {
                    if (@event?.IsOffnormal == true)
                    {
                        var alarmIcon = icon.EventIcons.FirstOrDefault(i => i.StatusClassId == @event.StatusClass.Id)?.ImageFile;
                        if (!string.IsNullOrWhiteSpace(alarmIcon))
                        {
                            return GetIconFileOrDefault(source, alarmIcon, source.LiveSystem.DeviceIcons);
                        }
                    }
                }
                return GetIconFileOrDefault(source, icon.ImageFile, source.LiveSystem.DeviceIcons);
            }
            else if (icon.NavigationScreen != null && !string.IsNullOrEmpty(icon.ImageFile) || icon.AudioGroup != null || icon.Macro != null)
            {
                return GetIconFileOrDefault(source, icon.ImageFile, source.LiveSystem.Buttons);
            }
            else if (icon.NavigationScreen == null)
            {
                return GetIconFileOrDefault(source, icon.ImageFile, source.LiveSystem.Labels);
            }
            return null;
        }

        public static string GetIconFileOrDefault(this IMatrixFileSystem source, string iconFileName, FileSystemDirectory directory)
        {
            iconFileName = iconFileName.DefaultIfEmpty(DbIcon.UnknownIcon);
            var iconFilePath = directory.GetFile(iconFileName);

            if (source.FileExists(iconFilePath))
            {
                return iconFilePath;
            }

            // Fallback: the unknown icon from the device icons directory, whichever directory was
            // asked for; null if that file is missing too.
            iconFilePath = source.LiveSystem.DeviceIcons.GetFile(DbIcon.UnknownIcon);
            if (source.FileExists(iconFilePath))
            {
                return iconFilePath;
            }

            return null;
        }

        public static string GetImageResource(this IMatrixFileSystem source, string fileName)
        {
            // Builds a path under Resources\Images next to the running assembly; whether the file
            // exists is not checked.
            return FileSystem.CombinePaths(source.Pc.CurrentAssemblyDirectory, $@"Resources\Images\{fileName}");
        }
    }
}
