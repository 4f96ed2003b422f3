/*
 * Loads device icons for editing in a grid and writes the edits back to the database. LoadInternal
 * first reads lookup lists (device types, nodes, screens, navigation choices), every media link
 * and every per-status-class icon. It then builds one item per device/icon/screen join row and
 * hands each item those lists and its own per-class data. The status class list is read once and
 * cached, and its order and Index drive both each item's per-class data and the property paths of
 * the extra grid columns. Save makes bulk passes over Icon, IconScreen and MatrixDevice that
 * rewrite only dirty items, then adds, updates or deletes per-class icon and linked-media rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal sealed class DeviceIconsViewModel : ItemCollectionViewModel<DeviceIconViewModel>
    {
        public DeviceIconsViewModel(DaoDatabase database, IMstStatDB mstStatDb, SystemFileLocator fileLocator, IFileDialog2 fileDialog)
            : base(database, "Device Icons".Translate(6233))
        {
            MstStatDb = mstStatDb;
            FileLocator = fileLocator;
            FileDialog = fileDialog;
        }

        /// <summary>
        /// Cache filled by GetStatusClasses. It is null until first use and is assigned nowhere
        /// else, so this instance keeps the status classes it read first.
        /// </summary>
        private IReadOnlyCollection<StatusClass> _statusClasses;

        private IMstStatDB MstStatDb { get; }
        private SystemFileLocator FileLocator { get; }
        private IFileDialog2 FileDialog { get; }

        protected override void LoadInternal()
        {
            IEnumerable<StatusClassIcon> statusClassIcons;
            IEnumerable<DeviceLink> deviceLinks;

            // Device type choices are sorted by translated name, so their order follows the
            // display language.
            var deviceTypes = MstStatDb.GetDeviceTypes()
                .Select(deviceType => new SelectorViewModel(deviceType.Id, deviceType.Description.Translate(deviceType.NumDescription)))
                .OrderBy(deviceType => deviceType.Name)
                .ToList();

            // Fixed list passed to every item: -1 is the None entry and 0 to 3 are the four media
            // kinds.
            var navigationTypes = new []
            {
                new SelectorViewModel(-1, "None".Translate(2454)),
                new SelectorViewModel(0, "Text".Translate(2677)),
                new SelectorViewModel(1, "Image".Translate(5593)),
                new SelectorViewModel(2, "Audio".Translate(6280)),
                new SelectorViewModel(3, "Video".Translate(6235))
            };

            IReadOnlyCollection<SelectorViewModel> nodes;
            // Node choices are every device location joined to its network. The Id is LocationKey,
            // which Save writes back to MatrixDevice.LocationKey.
            using (var networkRecords = Database.GetRecordset($"SELECT * FROM ([DeviceLocations] INNER JOIN [Network] ON [Network].NetworkKey = [DeviceLocations].Net)"))
            {
                nodes = networkRecords.Select(x =>
                    {
                        var id = (int)x["LocationKey"];
                        var networkDescription = x["Network.Description"]?.ToString();
                        var locationDescription = x["Node"]?.ToString().AppendIfNotEmpty(x["DeviceLocations.Description"]?.ToString(), " - {0}");
                        var name = $"{networkDescription} {locationDescription}";
                        return new SelectorViewModel(id, name);
                    })
                    .OrderBy(x => x.Name)
                    .ToList();
            }
            
            var screens = SelectorViewModelExtensions.GetSelectors(Database, "SELECT * FROM [BaseScreen]", "ScreenKey", "Description");

            // The negative sentinels (-2 parent, -3 device, -1 none) share one Id space with the
            // screen keys that follow, and Save writes the chosen Id straight into
            // MatrixDevice.AutoNavigate.
            var autoNavigationTypes = new List<SelectorViewModel>()
                .Concat(new []
                {
                    new SelectorViewModel(-2, "[Parent]".Translate(6236)),
                    new SelectorViewModel(-3, "[Device]".Translate(6237)),
                    new SelectorViewModel(-1, "[None]".Translate(6238)),
                })
                .Concat(screens)
                .ToArray();

            // All links for all devices are read once, and the row loop below filters this list in
            // memory rather than querying once per device.
            using (var deviceLinkRecords = Database.GetRecordset("SELECT * FROM [MatrixDeviceLinks]"))
            {
                deviceLinks = deviceLinkRecords
                    .Select(deviceLink => new DeviceLink(deviceLinkRecords))
                    .ToList();
            }

            // Rows for the NORMAL class are skipped because the normal icon is the Icon table's
            // FilePath, which Save writes separately.
            using (var statusClassIconRecordset = Database.GetRecordset($"SELECT * FROM [IconStatusClass] WHERE [StatusClassNum] <> {(int)DbIconClassEnum.NORMAL}"))
            {
                statusClassIcons = statusClassIconRecordset
                    .Select(statusClassIcon => new StatusClassIcon(statusClassIcon))
                    .ToList();
            }

            var items = new List<DeviceIconViewModel>();
            // One item per row of this join. A device lacking a DeviceIcon, Icon or IconScreen row
            // is not listed, and an icon with several IconScreen rows yields one item per row.
            using (var recordset = Database.GetRecordset("SELECT * FROM (((([MatrixDevice] INNER JOIN [DeviceLocations] ON [DeviceLocations].LocationKey = [MatrixDevice].LocationKey) INNER JOIN [Network] ON [Network].NetworkKey = [DeviceLocations].Net) INNER JOIN [DeviceIcon] ON [DeviceIcon].DeviceKey = [MatrixDevice].DeviceKey) INNER JOIN [Icon] ON [Icon].IconKey = [DeviceIcon].IconKey) INNER JOIN [IconScreen] ON [IconScreen].IconKey = [Icon].IconKey"))
            {
                while (!recordset.IsEof)
                {
                    var deviceId = (int)recordset["MatrixDevice.DeviceKey"];
                    var iconId = (int)recordset["Icon.IconKey"];
                    // For each status class in cached order, this pairs the file stored for this
                    // icon and class (null if none) with this device's links for that class. The
                    // query is left lazy, and because deviceId and iconId are declared inside the
                    // loop, each item's query keeps its own values.
                    var statusClassDeviceLinks = GetStatusClasses()
                        .Select(statusClass => new StatusClassDeviceLinks(
                            statusClass.Id,
                            statusClassIcons.FirstOrDefault(x => x.IconId == iconId && x.StatusClassId == statusClass.Id)?.FileName,
                            deviceLinks.Where(x => x.DeviceId == deviceId && x.StatusClassId == statusClass.Id).ToArray()));
                    items.Add(new DeviceIconViewModel(recordset, FileDialog, FileLocator, nodes, screens, deviceTypes, autoNavigationTypes, statusClassDeviceLinks, navigationTypes));
                    recordset.MoveNext();
                }
            }

            // Rows are shown by node name, then by point address within a node.
            AddRange(items.OrderBy(d => d.Node.Value.Name).ThenBy(d => d.Address.Value));
        }

        /// <summary>
        /// Reads the allowed status classes once, excluding STATUS_CLASS_NOT_USED, and numbers them
        /// by Position. The Index runs 0, 1, 2 in that order, so the third class by Position gets
        /// Index 2. Items are built from this same list in the same order, which lets an index in a
        /// property path select the matching class.
        /// </summary>
        private IEnumerable<StatusClass> GetStatusClasses()
        {
            if (_statusClasses == null)
            {
                _statusClasses = new List<StatusClass>();
                Database.Open();
                var index = 0;
                using (var recordset = Database.GetRecordset($"SELECT * FROM [StatusClass] WHERE [Allowed]=TRUE AND [StatusClass]<>{(int)DbIconClassEnum.STATUS_CLASS_NOT_USED} ORDER BY [Position]"))
                {
                    // index++ runs as ToArray walks the rows, so indices follow the ORDER BY.
                    _statusClasses = recordset.Select(statusClass => new StatusClass(statusClass, index++)).ToArray();
                }
                Database.Close();
            }
            return _statusClasses;
            
        }

        /// <summary>
        /// Node and Address come first and are the only definitions without the false flag. Next
        /// come one icon column per status class except Id 0, then five linked-media columns for
        /// every status class, each path naming the class by its Index.
        /// </summary>
        protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
        {
            yield return new PropertyDefinitionViewModel("Node".Translate(2195), "Node");
            yield return new PropertyDefinitionViewModel("Point".Translate(2660), "Address");
            yield return new PropertyDefinitionViewModel("Screen".Translate(1550), "Screen", false);
            yield return new PropertyDefinitionViewModel("Description".Translate(2169), "Description", false);
            yield return new PropertyDefinitionViewModel("Device Type".Translate(2172), "Type", false);
            yield return new PropertyDefinitionViewModel("Auto Navigate".Translate(6226), "AutoNavigation", false);
            yield return new PropertyDefinitionViewModel("Icon Size".Translate(9581), "IconWidth", false);
            yield return new PropertyDefinitionViewModel("%1 Icon".Translate(6227, "Normal".Translate(1317)), "Icon", false);
            // Class Id 0 gets no separate icon column here, but it still gets the linked-media
            // columns below.
            foreach (var statusClass in GetStatusClasses().Where(sc => sc.Id != 0))
            {
                yield return new PropertyDefinitionViewModel("%1 Icon".Translate(6227, statusClass.Name), GetLinkPropertyPath(statusClass.Index,"Icon"), false);
            }
            foreach (var statusClass in GetStatusClasses())
            {
                yield return new PropertyDefinitionViewModel("Linked %1 Text".Translate(6228, statusClass.Name), GetLinkPropertyPath(statusClass.Index, "Document"), false);
                yield return new PropertyDefinitionViewModel("Linked %1 Picture".Translate(6229, statusClass.Name), GetLinkPropertyPath(statusClass.Index, "Image"), false);
                yield return new PropertyDefinitionViewModel("Linked %1 Sound".Translate(6230, statusClass.Name), GetLinkPropertyPath(statusClass.Index, "Audio"), false);
                yield return new PropertyDefinitionViewModel("Linked %1 Video".Translate(6231, statusClass.Name), GetLinkPropertyPath(statusClass.Index, "Video"), false);
                yield return new PropertyDefinitionViewModel("Linked %1 AutoActivate".Translate(6232, statusClass.Name), GetLinkPropertyPath(statusClass.Index, "AutoActivate"), false);
            }

        }

        /// <summary>
        /// Builds the binding path into an item's StatusClassIcons at the given position. For
        /// example, index 2 with "Audio" addresses the Audio property of the third entry.
        /// </summary>
        private string GetLinkPropertyPath(int index, string linkProperty)
        {
            return PropertyPathBuilder.Begin("StatusClassIcons").Index(index).Property(linkProperty).ToString();
        }

        /// <summary>
        /// Each bulk pass scans its whole table and edits only rows that map to a dirty item.
        /// Per-class icons and links are saved afterwards through the ordinary connection.
        /// </summary>
        protected override void Save()
        {
            using (var operation = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
            {
                // ToDictionary throws on a repeated key, so this pass needs each IconId to belong
                // to one item only.
                var itemsById = this.ToDictionary(i => i.IconId);
                operation.BeginUpdate("Icon");
                while (!operation.IsEndOfFile)
                {
                    var iconKey = (int)operation.GetValue("IconKey");
                    var deviceLink = itemsById.GetValueOrDefault(iconKey);
                    if (deviceLink?.IsDirty == true)
                    {
                        operation.BeginEditRecord();
                        // The normal-state icon lives in Icon.FilePath rather than in
                        // IconStatusClass.
                        operation.SetValue("FilePath", deviceLink.Icon.Value);
                        operation.EndRecord();
                    }
                    operation.MoveNext();
                }
                operation.EndUpdate();

                operation.BeginUpdate("IconScreen");
                while (!operation.IsEndOfFile)
                {
                    var iconKey = (int)operation.GetValue("IconKey");
                    var deviceLink = itemsById.GetValueOrDefault(iconKey);
                    // The old width is read before the record is edited so the height can be
                    // scaled in proportion. For example, a stored 40 x 20 icon given width 60
                    // becomes 60 x 30.
                    var iconWidth = (double)operation.GetValue("IconWidth");
                    if (deviceLink?.IsDirty == true)
                    {
                        operation.BeginEditRecord();
                        // An item with no screen selected is placed on the home screen.
                        operation.SetValue("ScreenKey", deviceLink.Screen.Value?.Id ?? DbScreen.HomeScreenId);
                        operation.SetValue("IconWidth", deviceLink.IconWidth.DoubleValue);
                        operation.SetValue("IconHeight", deviceLink.IconWidth.DoubleValue * (double)operation.GetValue("IconHeight") / iconWidth);
                        operation.EndRecord();
                    }
                    operation.MoveNext();
                }
                operation.EndUpdate();

                var devicesById = this.ToDictionary(d => d.Id);
                operation.BeginUpdate("MatrixDevice");
                while (!operation.IsEndOfFile)
                {
                    var deviceKey = (int)operation.GetValue("DeviceKey");
                    var device = devicesById.GetValueOrDefault(deviceKey);
                    if (device?.IsDirty == true)
                    {
                        operation.BeginEditRecord();
                        operation.SetValue("Point", device.Address.Value);
                        operation.SetValue("LocationKey", device.Node.Value.Id);
                        operation.SetValue("Description", device.Description.Value);
                        // With nothing selected, the value falls back to -2, the [Parent] entry's
                        // Id.
                        operation.SetValue("AutoNavigate", device.AutoNavigation.Value?.Id ?? -2);
                        operation.SetValue("DeviceType", device.Type.Value?.Id ?? DeviceType.DeviceTypeUnavailable);
                        operation.EndRecord();
                    }
                    operation.MoveNext();                    
                }
                operation.EndUpdate();

                // The finally block closes the connection even if one save throws partway through
                // the items.
                Database.Open();
                try
                {
                    foreach (var item in this)
                    {
                        foreach (var link in item.StatusClassIcons)
                        {
                            // The normal icon was already written through the Icon table, so only
                            // the other classes go to IconStatusClass.
                            if (link.StatusClassId != (int)DbIconClassEnum.NORMAL)
                            {
                                SaveStatusClassIcon(item.IconId, link.StatusClassId, link.Icon);
                            }
                            // Each status class stores up to four link rows, one per media kind,
                            // and all four share the same AutoActivate selection.
                            SaveLinkedMediaFile(item.Id, link.StatusClassId, link.Document, link.AutoActivate, DbIconLinkTypeEnum.DbIconLinkTypeText);
                            SaveLinkedMediaFile(item.Id, link.StatusClassId, link.Image, link.AutoActivate, DbIconLinkTypeEnum.DbIconLinkTypePic);
                            SaveLinkedMediaFile(item.Id, link.StatusClassId, link.Audio, link.AutoActivate, DbIconLinkTypeEnum.DbIconLinkTypeSnd);
                            SaveLinkedMediaFile(item.Id, link.StatusClassId, link.Video, link.AutoActivate, DbIconLinkTypeEnum.DbIconLinkTypeVdo);
                        }
                    }
                }
                finally
                {
                    Database.Close();
                }
            }
        }

        private void SaveStatusClassIcon(int iconId, int statusClassId, FileValueViewModel file)
        {
            // An untouched file writes nothing. A cleared value deletes the row, and any other
            // value updates this icon and class's row or adds one.
            if (file.IsDirty)
            {
                var filter = $"[IconKey]={iconId} AND [StatusClassNum]={statusClassId}";
                if (string.IsNullOrEmpty(file.Value))
                {
                    Database.Execute($"DELETE FROM [IconStatusClass] WHERE {filter}");
                }
                else
                {
                    using (var recordset = Database.GetRecordset($"SELECT * FROM [IconStatusClass] WHERE {filter}"))
                    {
                        if (recordset.IsEof)
                        {
                            // Key fields are set only on a new record; an existing row keeps its
                            // keys and only its IconPath changes.
                            recordset.BeginNewRecord();
                            recordset["IconKey"] = iconId;
                            recordset["StatusClassNum"] = statusClassId;
                        }
                        recordset["IconPath"] = file.Value;
                    }
                }
            }
        }

        private void SaveLinkedMediaFile(int deviceId, int statusClassId, FileValueViewModel file, SelectionValueViewModel autoActivate, DbIconLinkTypeEnum linkType)
        {
            // Either change triggers a write. A cleared file still deletes the row even when only
            // AutoActivate changed.
            if (file.IsDirty || autoActivate.IsDirty)
            {
                var filter = $"[DeviceKey]={deviceId} AND [StatusClass]={statusClassId} AND [LinkType]={(int)linkType}";
                if (string.IsNullOrEmpty(file.Value))
                {
                    Database.Execute($"DELETE FROM [MatrixDeviceLinks] WHERE {filter}");
                }
                else
                {
                    // The same upsert as SaveStatusClassIcon, keyed by device, class and link type
                    // instead of icon and class.
                    using (var recordset = Database.GetRecordset($"SELECT * FROM [MatrixDeviceLinks] WHERE {filter}"))
                    {
                        if (recordset.IsEof)
                        {
                            recordset.BeginNewRecord();
                            recordset["DeviceKey"] = deviceId;
                            recordset["StatusClass"] = statusClassId;
                            recordset["LinkType"] = (int)linkType;
                        }
                        recordset["LinkedFile"] = file.Value;
                        // PlayOnAlarm is true only on the row whose link type number equals the
                        // selected Id. Since one selection is shared by all four kinds, at most
                        // one kind per class is set.
                        recordset["PlayOnAlarm"] = autoActivate.Value.Id == (int)linkType;
                    }
                }
            }
        }
    }
}
