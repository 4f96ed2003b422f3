/*
 * Reads and edits icon records through an IMatrixDB. Read methods return lists that are already
 * materialized. Icons come back as DbIconExtended objects, which CreateIconExtended fills with
 * device links, file links, properties, screens, screen properties and the linked screen, at the
 * cost of several further database calls per icon. Write methods follow one pattern: a fresh
 * record is passed by ref to a Get call, and its bool result decides whether to update, create or
 * delete. In UpdateIconLink and UpdateIconProperty a blank value means delete.
 */
using Matrix.Common;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class IconDatabase
    {
        public IconDatabase(IMatrixDB matrixDb)
        {
            this.MatrixDb = matrixDb;
        }

        private IMatrixDB MatrixDb { get; }

        /// <summary>
        /// Iterator method: nothing runs until enumeration starts, and each enumeration queries the
        /// icon list again and rebuilds every icon.
        /// </summary>
        public IEnumerable<DbIconExtended> GetIcons()
        {
            foreach (var icon in this.MatrixDb.GetIconList().ToList())
            {
                yield return CreateIconExtended(icon);
            }
        }

        /// <summary>
        /// Fills a fresh DbIcon by ref for the given id, then loads its related records.
        /// </summary>
        public DbIconExtended GetIcon(int id)
        {
            var icon = new DbIcon();
            this.MatrixDb.GetIcon(ref icon, id);
            return CreateIconExtended(icon);
        }

        public IEnumerable<DbMacro> GetMacros()
        {
            return this.MatrixDb.GetMacroList().ToList();
        }

        public IEnumerable<DbChemical> GetChemicals()
        {
            return this.MatrixDb.GetChemicalList().ToList();
        }

        public IEnumerable<DbAudioGroup> GetAudioGroups()
        {
            return this.MatrixDb.GetAudioGroupList().ToList();
        }

        /// <summary>
        /// A null screenId falls back to DbScreen.HomeScreenParentId.
        /// </summary>
        public IEnumerable<DbScreen> GetScreens(int? screenId = null)
        {
            return this.MatrixDb.GetScreenList(screenId ?? DbScreen.HomeScreenParentId).ToList();
        }

        public IEnumerable<DbScreenProperty> GetScreenProperties(int screenId)
        {
            return this.MatrixDb.GetScreenPropertyList(screenId).ToList();
        }

        public IEnumerable<DbNetwork> GetNetworks()
        {
            return this.MatrixDb.GetNetworkList().ToList();
        }

        public IEnumerable<DbNode> GetNodes(int network)
        {
            return this.MatrixDb.GetNodeList(network).ToList();
        }

        public IEnumerable<DbDevice> GetDevices(int network, string node)
        {
            return this.MatrixDb.GetDeviceListByLocation(network, node).ToList();
        }

        public IEnumerable<DbIconExtended> GetSmokeControlIcons()
        {
            // Icon keys that have at least one device link; the HashSet keeps each lookup constant
            // time.
            var smokeControlIconIds = this.MatrixDb.GetDeviceIconList().ToList().Select(d => d.IconKey).ToHashSet();
            // Loads every icon in full before filtering, and the Where is lazy, so the whole load
            // repeats on each enumeration.
            return this.GetIcons().Where(i => smokeControlIconIds.Contains(i.IconKey));
        }

        /// <summary>
        /// Updates the icon with this id if it exists, otherwise creates one. Returns the IconKey
        /// the record holds after the WriteIcon or NewIcon call.
        /// </summary>
        public int Write(
            int id,
            string iconFileName,
            string caption,
            int navigationScreenId = 0,
            int audioGroupId = 0,
            int macroId = 0,
            int chemicalId = 0,
            int smokeControlOperationId = 0,
            int linkedScreenPropertyId = 0)
        {
            var icon = new DbIcon();
            if (this.MatrixDb.GetIcon(ref icon, id))
            {
                icon.IconPath = iconFileName;
                icon.Caption = caption;
                icon.ScreenKey = navigationScreenId;
                icon.AudioGroupKey = audioGroupId;
                icon.SmokeControlOperationId = smokeControlOperationId;
                icon.MacroKey = macroId;
                icon.ChemicalKey = chemicalId;
                icon.ScreenPropertyScreenKey = linkedScreenPropertyId;
                this.MatrixDb.WriteIcon(ref icon);
            }
            else
            {
                // NewIcon takes the values in a different order (chemical, screen, macro, audio
                // group, smoke control, screen property) from this method's parameters, so keep
                // them aligned when changing either.
                this.MatrixDb.NewIcon(ref icon, iconFileName, caption, chemicalId, navigationScreenId, macroId, audioGroupId, smokeControlOperationId, linkedScreenPropertyId);
            }

            return icon.IconKey;
        }

        /// <summary>
        /// Does nothing if the icon is already linked to this device. Otherwise every device link
        /// of the icon is removed before the new one is made, leaving the icon with this single
        /// device link.
        /// </summary>
        public void UpdateDeviceIcon(int iconId, int network, string node, string device)
        {
            var dbDeviceIcon = new DbDeviceIcon();
            if (!this.MatrixDb.GetDeviceIcon(ref dbDeviceIcon, iconId, network, node, device))
            {
                this.DeleteDeviceIcon(iconId);
                this.MatrixDb.NewDeviceIcon(ref dbDeviceIcon, iconId, network, node, device);
            }
        }

        public void DeleteDeviceIcon(int iconId)
        {
            // ToList materializes the result before any deletion runs.
            foreach (var dbDeviceIcon in this.MatrixDb.GetDeviceIconListByIcon(iconId).ToList())
            {
                // A foreach iteration variable is read-only and cannot be passed by ref, hence the
                // local copy.
                var deviceIcon = dbDeviceIcon;
                this.MatrixDb.DeleteDeviceIcon(ref deviceIcon);
            }
        }

        /// <summary>
        /// A blank fileName deletes an existing link of this type, and a non-blank one overwrites
        /// it or creates a new one. A blank fileName with no existing link does nothing.
        /// </summary>
        public void UpdateIconLink(int iconId, string fileName, DbIconLinkTypeEnum linkType)
        {
            var iconLink = new DbIconLink();
            if (this.MatrixDb.GetIconLink(ref iconLink, iconId, (int)linkType))
            {
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    this.MatrixDb.DeleteIconLink(ref iconLink);
                }
                else
                {
                    iconLink.FileName = fileName;
                    this.MatrixDb.WriteIconLink(ref iconLink);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    this.MatrixDb.NewIconLink(ref iconLink, iconId, fileName, (int)linkType);
                }
            }
        }

        /// <summary>
        /// Each delete method looks the record up first and does nothing when it is missing.
        /// </summary>
        public void DeleteIconProperty(int propertyId)
        {
            var iconProperty = new DbIconProperty();
            if (this.MatrixDb.GetIconProperty(ref iconProperty, propertyId))
            {
                this.MatrixDb.DeleteIconProperty(ref iconProperty);
            }
        }

        public void DeleteIconScreenProperty(int iconId, int screenPropertyId)
        {
            var screenProperty = new DbIconScreenProperty();
            if (this.MatrixDb.GetIconScreenProperty(ref screenProperty, iconId, screenPropertyId))
            {
                this.MatrixDb.DeleteIconScreenProperty(ref screenProperty);
            }
        }

        public void DeleteIconScreen(int iconId, int screenId)
        {
            var iconScreen = new DbIconScreen();
            if (this.MatrixDb.GetIconScreen(ref iconScreen, iconId, screenId))
            {
                this.MatrixDb.DeleteIconScreen(ref iconScreen);
            }
        }

        /// <summary>
        /// Looks the property up by propertyId; iconId is used only when creating. A blank name or
        /// value deletes an existing property, so name "Colour" with value " " removes it.
        /// Otherwise both are trimmed before writing or creating.
        /// </summary>
        public void UpdateIconProperty(int propertyId, int iconId, string name, string value)
        {
            var iconProperty = new DbIconProperty();
            if (this.MatrixDb.GetIconProperty(ref iconProperty, propertyId))
            {
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                {
                    this.MatrixDb.DeleteIconProperty(ref iconProperty);
                }
                else
                {
                    iconProperty.PropertyName = name.Trim();
                    iconProperty.PropertyValue = value.Trim();
                    this.MatrixDb.WriteIconProperty(ref iconProperty);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
                {
                    this.MatrixDb.NewIconProperty(ref iconProperty, name.Trim(), value.Trim(), iconId);
                }
            }
        }

        /// <summary>
        /// Creates the link only when it is not already there, so repeated calls add it once.
        /// </summary>
        public void AddIconScreenProperty(int iconId, int screenPropertyId)
        {
            var screenProperty = new DbIconScreenProperty();
            if (!this.MatrixDb.GetIconScreenProperty(ref screenProperty, iconId, screenPropertyId))
            {
                this.MatrixDb.NewIconScreenProperty(ref screenProperty, iconId, screenPropertyId);
            }
        }

        /// <summary>
        /// Runs one query each for device links, file links and properties, then one lookup per
        /// linked screen and per linked screen property.
        /// </summary>
        private DbIconExtended CreateIconExtended(DbIcon icon)
        {
            var result = new DbIconExtended(icon);

            // Get the list of Device Icons for the Icon from the database.
            result.Devices.AddRange(this.MatrixDb.GetDeviceIconListByIcon(icon.IconKey).ToList());

            // Get list of link file paths
            result.FileLinks.AddRange(this.MatrixDb.GetIconLinkList(icon.IconKey).ToList());

            // Get the list of Icon Properties from the database.
            result.Properties.AddRange(this.MatrixDb.GetIconPropertyList(icon.IconKey).ToList());

            // Get the list of Icon Screens from the database.
            foreach (var screenDetails in this.MatrixDb.GetIconScreenListByIcon(icon.IconKey).ToList())
            {
                var screen = new DbScreen();
                this.MatrixDb.GetScreen(ref screen, screenDetails.ScreenKey);
                result.Screens.Add(screen);
            }

            // Get the list of Icon Screen Properties from the database.
            foreach (var screenPropertyDetails in this.MatrixDb.GetIconScreenPropertyListByIcon(icon.IconKey).ToList())
            {
                var screenProperty = new DbScreenProperty();
                this.MatrixDb.GetScreenProperty(ref screenProperty, screenPropertyDetails.ScreenPropertyKey);
                result.LinkedScreenProperties.Add(screenProperty);
            }

            var linkedScreen = new DbScreen();
            // LinkedScreen is set only when a screen with ScreenPropertyScreenKey is found;
            // otherwise it stays null.
            if (this.MatrixDb.GetScreen(ref linkedScreen, icon.ScreenPropertyScreenKey))
            {
                result.LinkedScreen = linkedScreen;
            }

            return result;
        }
    }

    /// <summary>
    /// Copy of an icon's columns plus its related records. ScreenPropertyScreenKey is not copied;
    /// the screen it points to is exposed as LinkedScreen. The collections start empty and are
    /// filled by CreateIconExtended.
    /// </summary>
    internal sealed class DbIconExtended
    {
        public DbIconExtended(DbIcon icon)
        {
            this.IconKey = icon.IconKey;
            this.IconPath = icon.IconPath;
            this.Caption = icon.Caption;
            this.ChemicalKey = icon.ChemicalKey;
            this.ScreenKey = icon.ScreenKey;
            this.MacroKey = icon.MacroKey;
            this.AudioGroupKey = icon.AudioGroupKey;
            this.SmokeControlOperationId = icon.SmokeControlOperationId;
        }

        public ICollection<DbScreen> Screens { get; } = new List<DbScreen>();

        public ICollection<DbIconLink> FileLinks { get; } = new List<DbIconLink>();

        public ICollection<DbIconProperty> Properties { get; } = new List<DbIconProperty>();

        public ICollection<DbScreenProperty> LinkedScreenProperties { get; } = new List<DbScreenProperty>();

        public ICollection<DbDeviceIcon> Devices { get; } = new List<DbDeviceIcon>();

        public int IconKey { get; }

        public string IconPath { get; }

        public string Caption { get; }

        public int ChemicalKey { get; }

        public int ScreenKey { get; }

        public int MacroKey { get; }

        public int AudioGroupKey { get; }

        public int SmokeControlOperationId { get; }

        public DbScreen? LinkedScreen { get; set; }
    }
}
