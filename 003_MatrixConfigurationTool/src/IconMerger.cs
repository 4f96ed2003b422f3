/*
 * Copies every icon from a source database into a destination database during a merge. Keys are
 * remapped through conversion tables made by earlier merge steps. Run first reads each icon and
 * all its related rows into memory, then exports them one by one while reporting progress. An
 * export copies the icon file, creates the icon row, then adds device links, properties, screen
 * properties, screen placements, images and links. Keys with no conversion become 0, and related
 * rows whose screen, screen property or device has no conversion are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using static System.Linq.Enumerable;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconMerger : DatabaseMergeStep
    {
        public IconMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter, DeviceConversionLookup deviceConversions, IEnumerable<ScreenConversion> screenConversions, IEnumerable<ScreenPropertyConversion> screenPropertyConversions, IEnumerable<ChemicalConversion> chemicalConversions, IEnumerable<MacroConversion> macroConversions, IEnumerable<AudioGroupConversion> audioGroupConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            DeviceConversions = deviceConversions;
            // Each table is keyed by the legacy key. ToDictionary throws if two conversions share
            // a legacy key.
            ScreenConversions = screenConversions.ToDictionary(s => s.Legacy.ScreenKey);
            ScreenPropertyConversions = screenPropertyConversions.ToDictionary(s => s.Legacy.ScreenPropertyKey);
            ChemicalConversions = chemicalConversions.ToDictionary(c => c.Legacy.ChemicalKey);
            MacroConversions = macroConversions.ToDictionary(m => m.Legacy.MacroKey);
            AudioGroupConversions = audioGroupConversions.ToDictionary(a => a.Legacy.AudioGroupKey);
        }

        private DeviceConversionLookup DeviceConversions { get; }

        private Dictionary<int, ScreenConversion> ScreenConversions { get; }

        private Dictionary<int, ScreenPropertyConversion> ScreenPropertyConversions { get; }

        private Dictionary<int, MacroConversion> MacroConversions { get; }

        private Dictionary<int, ChemicalConversion> ChemicalConversions { get; }

        private Dictionary<int, AudioGroupConversion> AudioGroupConversions { get; }

        public void Run()
        {
            // GetIcons builds the whole list and disposes the source icon list before any row is
            // written.
            GetIcons(SourceDb).ForEachWithProgress(ExportIcon, ProgressReporter);
        }

        private void ExportIcon(DbIconExtended old)
        {
            // NewIcon fills this through ref, so its IconKey is the new key that every child row
            // below uses.
            DbIcon unusedIcon = default(DbIcon);

            string newPath = FileSystem.CopyFileUnique(old.Icon.IconPath, GetIconDirectory(old));

            // A legacy key with no conversion becomes 0. For example, a chemical key of 12 that no
            // step converted is written as 0.
            int chemicalKey = ChemicalConversions.GetValueOrDefault(old.Icon.ChemicalKey)?.New.ChemicalKey ?? 0;
            int screenKey = ScreenConversions.GetValueOrDefault(old.Icon.ScreenKey)?.New.ScreenKey ?? 0;
            int macroKey = MacroConversions.GetValueOrDefault(old.Icon.MacroKey)?.New.MacroKey ?? 0;
            int audioGroupKey = AudioGroupConversions.GetValueOrDefault(old.Icon.AudioGroupKey)?.New.AudioGroupKey ?? 0;
            // The smoke control operation is written as 0 for every icon.
            const int smokeControlOperationId = 0;
            // The screen-property screen key is mapped through the screen conversions, not the
            // screen-property conversions.
            int screenPropertyKey = ScreenConversions.GetValueOrDefault(old.Icon.ScreenPropertyScreenKey)?.New.ScreenKey ?? 0;

            DestinationDb.NewIcon(ref unusedIcon, newPath, old.Icon.Caption, chemicalKey, screenKey, macroKey, audioGroupKey, smokeControlOperationId, screenPropertyKey);

            if (old.DeviceIcons.Count > 0)
            {
                foreach (var icon in old.DeviceIcons)
                {
                    DeviceConversion conversion = DeviceConversions.GetValueOrDefault(icon.NetworkNum, icon.NodeAddress, icon.PointAddress);

                    if (conversion != null)
                    {
                        // A device that already has any icon in the destination is skipped, so the
                        // first icon linked to a device keeps it.
                        using (DeviceIconMatrixDBList existing = DestinationDb.GetDeviceIconListByDevice(conversion.New.NetworkNum, conversion.New.NodeAddress, conversion.New.Address))
                        {
                            if (existing.Count > 0)
                            {
                                continue;
                            }
                        }

                        DbDeviceIcon unusedDeviceIcon = default(DbDeviceIcon);
                        DestinationDb.NewDeviceIcon(ref unusedDeviceIcon, unusedIcon.IconKey, conversion.New.NetworkNum, conversion.New.NodeAddress, conversion.New.Address);
                        continue;
                    }
                }

                // If the icon had device links but none of them could be made, it is deleted and
                // the rest is skipped. For example, an icon with two device links whose devices
                // were both unconverted or already linked is removed. Icons with no device links
                // at all are always kept.
                using (DeviceIconMatrixDBList existing = DestinationDb.GetDeviceIconListByIcon(unusedIcon.IconKey))
                {
                    if (existing.Count == 0)
                    {
                        DestinationDb.DeleteIcon(ref unusedIcon);
                        return;
                    }
                }
            }

            foreach (var property in old.IconProperties)
            {
                DbIconProperty unusedIconProperty = default(DbIconProperty);
                DestinationDb.NewIconProperty(ref unusedIconProperty, property.PropertyName, property.PropertyValue, unusedIcon.IconKey);
            }

            foreach (var screenProperty in old.IconScreenProperties)
            {
                ScreenPropertyConversion conversion = ScreenPropertyConversions.GetValueOrDefault(screenProperty.ScreenPropertyKey);

                if (conversion != null)
                {
                    DbIconScreenProperty unusedIconScreenProperty = default(DbIconScreenProperty);
                    DestinationDb.NewIconScreenProperty(ref unusedIconScreenProperty, unusedIcon.IconKey, conversion.New.ScreenPropertyKey);
                    continue;
                }
            }

            foreach (var link in old.IconScreens)
            {
                ScreenConversion conversion = ScreenConversions.GetValueOrDefault(link.ScreenKey);

                if (conversion != null)
                {
                    DbIconScreen unusedIconScreen = default(DbIconScreen);
                    DestinationDb.NewIconScreen(ref unusedIconScreen, unusedIcon.IconKey, conversion.New.ScreenKey, link.Height, link.Width, link.Top, link.Left);
                    continue;
                }
            }

            foreach (var image in old.IconImages)
            {
                // Image files always go to the device icon directory, whatever the icon's type.
                string path = FileSystem.CopyFileUnique(image.FileName, ds => ds.DeviceIcons);
                DbIconImage unusedIconImage = default(DbIconImage);
                DestinationDb.NewIconImage(ref unusedIconImage, unusedIcon.IconKey, image.StatusClassNum, path);
            }

            foreach (var link in old.IconLinks)
            {
                // The target directory for a link file is chosen by the link's type.
                string path = FileSystem.CopyFileUnique(link.FileName, (DbIconLinkTypeEnum)link.Type);
                DbIconLink unusedIconLink = default(DbIconLink);
                DestinationDb.NewIconLink(ref unusedIconLink, unusedIcon.IconKey, path, link.Type);
            }
        }

        /// <summary>
        /// Checked in order: any screen, audio group, macro or smoke control link makes the icon a
        /// button. Otherwise any device link files it under device icons, and anything else counts
        /// as a label. These are the legacy keys, read before any conversion.
        /// </summary>
        private static Func<ISystemDirectory, IFileSystemDirectory> GetIconDirectory(DbIconExtended icon)
        {
            if (icon.Icon.ScreenKey != 0 || icon.Icon.AudioGroupKey != 0 || icon.Icon.MacroKey != 0 || icon.Icon.SmokeControlOperationId != 0)
            {
                return ds => ds.Buttons;
            }

            if (icon.DeviceIcons.Count > 0)
            {
                return ds => ds.DeviceIcons;
            }

            return ds => ds.Labels;
        }

        /// <summary>
        /// Each icon's related rows are fetched by its IconKey and copied into lists, so exporting
        /// does not read the source again.
        /// </summary>
        private static List<DbIconExtended> GetIcons(IMatrixDB db)
        {
            List<DbIconExtended> result = new List<DbIconExtended>();

            using (IconMatrixDBList icons = db.GetIconList())
            {
                foreach (var icon in icons)
                {
                    DbIconExtended extended = new DbIconExtended(icon);
                    extended.IconScreens.AddRange(db.GetIconScreenListByIcon(icon.IconKey).ToList());
                    extended.IconImages.AddRange(db.GetIconImageList(icon.IconKey).ToList());
                    extended.IconLinks.AddRange(db.GetIconLinkList(icon.IconKey).ToList());
                    extended.IconProperties.AddRange(db.GetIconPropertyList(icon.IconKey).ToList());
                    extended.IconScreenProperties.AddRange(db.GetIconScreenPropertyListByIcon(icon.IconKey).ToList());
                    extended.DeviceIcons.AddRange(db.GetDeviceIconListByIcon(icon.IconKey).ToList());
                    result.Add(extended);
                }
            }

            return result;
        }

        /// <summary>
        /// Holds one legacy icon together with every related row read for it.
        /// </summary>
        private sealed class DbIconExtended
        {
            public DbIconExtended(DbIcon icon)
            {
                Icon = icon;
            }

            public List<DbIconScreen> IconScreens { get; } = new List<DbIconScreen>();

            public List<DbDeviceIcon> DeviceIcons { get; } = new List<DbDeviceIcon>();

            public List<DbIconScreenProperty> IconScreenProperties { get; } = new List<DbIconScreenProperty>();

            public List<DbIconLink> IconLinks { get; } = new List<DbIconLink>();

            public List<DbIconImage> IconImages { get; } = new List<DbIconImage>();

            public DbIcon Icon { get; }

            public List<DbIconProperty> IconProperties { get; } = new List<DbIconProperty>();
        }
    }
}
