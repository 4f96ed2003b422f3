/*
 * Loads one smoke-control icon into selection and text view models: its device, building, floor,
 * floor area, caption and image file. Save writes them back. The constructor works out the device,
 * from the icon's link when none is given, and reads the device's stored placement. It then fills
 * Building and calls OnBuildingChanged, which lists that building's floors and areas, before
 * picking the stored floor and area from those lists. Changing Building later runs
 * OnBuildingChanged again, which resets Floor and FloorArea to their first entries. Save checks
 * the fields, writes the icon and its device link, creates or updates the placement, and records
 * the outcome in IsSaved.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Places a smoke-control device on the building schematics: the device (the one given, else
    /// the icon's), the building, floor and floor area (a layout column) where it stands, and the
    /// icon and caption it shows. Id is the icon, 0 until it is stored; a new icon (isNew) is
    /// stored under a new key.
    /// </summary>
    internal sealed class SmokeControlIconWindowViewModel : BindableBase
    {
        public SmokeControlIconWindowViewModel(IDataStore dataStore, IDialogService dialogService, SystemFileLocator fileLocator, int buildingId, int deviceId, bool isNew, IPromptDialog promptDialog, DbIcon? icon)
        {
            MatrixDb = dataStore.MatrixDb;
            Database = new IconDatabase(MatrixDb);
            PromptDialog = promptDialog;
            // An Id of 0 is passed to Database.Write on save, and the key it returns replaces it.
            Id = isNew ? 0 : icon?.IconKey ?? 0;

            if (deviceId == 0 && icon != null)
            {
                // With no device given, the first device linked to the icon is used; if none is
                // linked, FirstOrDefault leaves deviceId at 0.
                deviceId = MatrixDb.GetDeviceIconListByIcon(icon.Value.IconKey).ToList().Select(d => d.DeviceKey).FirstOrDefault();
            }

            var device = GetDevice(deviceId);
            // An icon already linked keeps its device; only a new icon from the toolbar chooses one.
            var smokeControlDevices = MatrixDb.GetDeviceList().Where(d => d.DeviceType.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper, DeviceType.SmokeControl_Operation))
                .Where(d => deviceId == 0 || d.DeviceKey == deviceId)
                .Select(d => new NamedValueViewModel(d.DeviceKey, $"{d.NodeAddress} {d.Address} {d.Description}")).ToList();
            // When deviceId is 0 no entry matches, so the selection receives null, and
            // SingleSelectionViewModel then takes the first device listed.
            Device = new SingleSelectionViewModel<NamedValueViewModel>(smokeControlDevices.FirstOrDefault(d => d.Value == deviceId), smokeControlDevices);
            var placement = MatrixDb.SmokeControlDeviceGetList().FirstOrDefault(d => d.DeviceID == deviceId);

            var buildings = MatrixDb.BuildingDetailsGetList().Select(b => new NamedValueViewModel(b.ID, b.Description)).OrderBy(b => b.Name).ToList();
            // OnBuildingChanged is passed as the change callback. An unknown buildingId gives
            // null, which selects the first building by name.
            Building = new SingleSelectionViewModel<NamedValueViewModel>(buildings.FirstOrDefault(b => b.Value == buildingId), buildings, OnBuildingChanged);
            // Floor and FloorArea must exist before OnBuildingChanged runs, because it fills both.
            Floor = new SingleSelectionViewModel<NamedValueViewModel>(null, new List<NamedValueViewModel>());
            FloorArea = new SingleSelectionViewModel<NamedValueViewModel>(null, new List<NamedValueViewModel>());
            OnBuildingChanged();
            // The stored floor replaces the default only if it belongs to this building. For
            // example, a stored floor 12 that is missing from the list leaves the topmost floor
            // selected, because ?? keeps the current value.
            Floor.Value = Floor.Values.FirstOrDefault(f => f.Value == placement.FloorID) ?? Floor.Value;
            FloorArea.Value = FloorArea.Values.FirstOrDefault(a => a.Value == placement.FloorAreaID) ?? FloorArea.Value;

            // The caption falls back to the device's description when there is no icon.
            Caption = new TextViewModel(icon?.Caption ?? device.Description);
            var devices = fileLocator.GetDestination(dir => dir.DeviceIcons);
            Icon = new FileViewModel(devices.GetIconFilePath(icon?.IconPath), devices, dialogService.FileDialog);

            // IsSaved records whether the last Save passed its checks and wrote; Cancel always
            // returns true.
            SaveCommand = new DelegateCancelCommand(_ => IsSaved = Save());
            CancelCommand = new DelegateCancelCommand(_ => true);
        }

        private IMatrixDB MatrixDb { get; }

        private IconDatabase Database { get; }

        private IPromptDialog PromptDialog { get; }

        public int Id { get; private set; }

        public bool IsSaved { get; private set; }

        public SingleSelectionViewModel<NamedValueViewModel> Device { get; }

        public SingleSelectionViewModel<NamedValueViewModel> Building { get; }

        public SingleSelectionViewModel<NamedValueViewModel> Floor { get; }

        public SingleSelectionViewModel<NamedValueViewModel> FloorArea { get; }

        public TextViewModel Caption { get; }

        public FileViewModel Icon { get; }

        public ICancelCommand SaveCommand { get; }

        public ICancelCommand CancelCommand { get; }

        /// <summary>
        /// Writes the icon with its link to the chosen device, then the device's place on the
        /// schematics.
        /// </summary>
        private bool Save()
        {
            if (Device.Value == null || Floor.Value == null || FloorArea.Value == null)
            {
                PromptDialog.OpenMessage("Please select items for all fields.".Translate());
                return false;
            }

            if (string.IsNullOrEmpty(Icon.FileName))
            {
                PromptDialog.OpenMessage("Please select an icon.".Translate(8442));
                return false;
            }

            // The selection holds only a key and a label, so the device record is read again for
            // its network, node and point address.
            var device = GetDevice(Device.Value.Value);
            Id = Database.Write(Id, Icon.FileName, Caption.Value);
            Database.UpdateDeviceIcon(Id, device.NetworkNum, device.NodeAddress, device.Address);

            var placement = MatrixDb.SmokeControlDeviceGetList().FirstOrDefault(d => d.DeviceID == device.DeviceKey);
            // A placement with DeviceID 0 means none is stored for this device, so a new one is
            // created; otherwise the stored one is updated.
            if (placement.DeviceID == 0)
            {
                MatrixDb.SmokeControlDeviceNew(ref placement, device.DeviceKey, Floor.Value.Value, FloorArea.Value.Value);
            }
            else
            {
                placement.FloorID = Floor.Value.Value;
                placement.FloorAreaID = FloorArea.Value.Value;
                MatrixDb.WriteSmokeControlDevice(ref placement);
            }

            return true;
        }

        private DbDevice GetDevice(int deviceId)
        {
            var device = new DbDevice();
            MatrixDb.GetDeviceByKey(ref device, deviceId.ToString(CultureInfo.InvariantCulture));
            return device;
        }

        /// <summary>
        /// Lists the floors of the building from the top down, and its layout columns other than
        /// the floor labels.
        /// </summary>
        private void OnBuildingChanged()
        {
            // With no building chosen, 0 is used as the building id.
            var buildingId = Building.Value?.Value ?? 0;
            // Floors are ordered by descending level, so with levels 1, 2 and 3 the list starts at
            // 3 and the default floor is the highest.
            var floors = MatrixDb.FloorMappingGetList().Where(f => f.BuildingID == buildingId).OrderByDescending(f => f.FloorLevel)
                .Select(f => new NamedValueViewModel(f.ID, f.Description)).ToList();
            Floor.SetValues(floors, floors.FirstOrDefault());
            // Only columns that are not floor labels become areas, in column order.
            var areas = MatrixDb.BuildingSchematicsLayoutGetList().Where(c => c.BuildingID == buildingId && c.ColumnType != (int)LayoutCustomizationViewModel.FloorTypes.Floor_Labels)
                .OrderBy(c => c.ColumnNumber).Select(c => new NamedValueViewModel(c.ID, c.ColumnName)).ToList();
            FloorArea.SetValues(areas, areas.FirstOrDefault());
        }
    }
}
