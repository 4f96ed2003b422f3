/*
 * Builds the editable view model for one device icon row by reading columns from an IRecordset.
 * Each column is wrapped in a value view model. Foreign-key columns are matched against
 * caller-supplied selector lists to pick their initial selection. The per-status-class icon
 * settings are built from the supplied links, sharing the same file locator, dialog and
 * auto-activate choices.
 */
namespace Matrix.ConfigurationTool.DatabaseEditor
{
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.ConfigurationTool.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class DeviceIconViewModel : ItemViewModel
    {
        public DeviceIconViewModel(IRecordset record,
            IFileDialog2 fileDialog,
            SystemFileLocator fileLocator,
            IReadOnlyCollection<SelectorViewModel> nodes,
            IReadOnlyCollection<SelectorViewModel> screens,
            IReadOnlyCollection<SelectorViewModel> types,
            IReadOnlyCollection<SelectorViewModel> autoNavigations,
            IEnumerable<StatusClassDeviceLinks> statusClassDeviceLinks,
            IReadOnlyCollection<SelectorViewModel> autoActivates)
        {
            // Direct unboxing casts: a null column value throws NullReferenceException, and a
            // value boxed as any type other than int throws InvalidCastException.
            this.Id = (int)record["MatrixDevice.DeviceKey"];
            this.IconId = (int)record["Icon.IconKey"];

            this.Address = new TextValueViewModel(record["Point"]?.ToString(), int.MaxValue);
            this.Description = new TextValueViewModel(record["MatrixDevice.Description"]?.ToString(), 80);
            // FirstOrDefault gives null when no selector has the stored key, so the selection
            // starts empty; the record column is re-read and unboxed for every candidate compared.
            this.Node = new SelectionValueViewModel(nodes.FirstOrDefault(nt => nt.Id == (int)record["MatrixDevice.LocationKey"]), nodes, defaultValue: null);
            this.AutoNavigation = new SelectionValueViewModel(autoNavigations.FirstOrDefault(nt => nt.Id == (int)record["AutoNavigate"]), autoNavigations, defaultValue: null);
            // Type falls back to the "unavailable" entry instead of null, as the other selections
            // do; if types lacks that entry, this default is null too.
            var deviceTypeUnavailable = types.FirstOrDefault(t => t.Id == DeviceType.DeviceTypeUnavailable);
            this.Type = new SelectionValueViewModel(types.FirstOrDefault(nt => nt.Id == (int)record["DeviceType"]), types, deviceTypeUnavailable);
            this.Screen = new SelectionValueViewModel(screens.FirstOrDefault(nt => nt.Id == (int)record["IconScreen.ScreenKey"]), screens, defaultValue: null);
            // The icon file is placed under the DeviceIcons folder that the locator resolves.
            this.Icon = new FileValueViewModel(record["FilePath"]?.ToString(), new FileDestination(fileLocator, dir => dir.DeviceIcons), fileDialog, true);
            // The cast needs the column boxed as double; a float or decimal value would throw.
            this.IconWidth = new DoubleValueViewModel((double)record["IconWidth"]);

            // Select is deferred, so each StatusClassIconViewModel is created only when
            // StatusClassIconsViewModel enumerates the sequence.
            this.StatusClassIcons = new StatusClassIconsViewModel(statusClassDeviceLinks.Select(x => new StatusClassIconViewModel(x, fileLocator, fileDialog, autoActivates)));
        }

        public int Id { get; }

        public int IconId { get; }

        public TextValueViewModel Address { get; }

        public SelectionValueViewModel Node { get; }

        public TextValueViewModel Description { get; }

        public SelectionValueViewModel Screen { get; }

        public FileValueViewModel Icon { get; }

        public DoubleValueViewModel IconWidth { get; }

        public SelectionValueViewModel AutoNavigation { get; }

        public SelectionValueViewModel Type { get; }

        public StatusClassIconsViewModel StatusClassIcons { get; }
    }
}
