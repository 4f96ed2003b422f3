/*
 * Links smoke-control operation devices to the zone tied to one screen object, and lists which
 * devices are linked. The constructor fills Operations with every operation-type device, then Load
 * rebuilds LinkedOperations from the zone row that matches ScreenID and ObjectID. Add and Delete,
 * run through the two commands, set a device row's ZoneID and then call Load again. This keeps the
 * linked list in step with the database after each change.
 */
using Matrix.Common;
using Matrix.Common.Db;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeControlZoneLinkToOperationViewModel : Prism.Mvvm.BindableBase
    {
        public SmokeControlZoneLinkToOperationViewModel(IMatrixDB matrixDb, int screenID, int objectID,int color, int pattern, IDialogService dialogService)
        {
            this.ScreenID = screenID;
            this.ObjectID = objectID;
            this.Color = color;
            this.Pattern = pattern;
            this.MatrixDB = matrixDb;
            this.DialogService = dialogService;

            this.Operations = new ObservableCollection<ZoneOperation>();

            this.LinkedOperations = new ObservableCollection<ZoneOperation>();

            this.AddCommand = new DelegateCommand(() => this.Add());

            this.DeleteCommand = new DelegateCommand(() => this.Delete());

            MatrixDB.GetDeviceList()
            .Where(x => x.DeviceType == DeviceType.SmokeControl_Operation)
            .ForEach(y =>
            {
                this.Operations.Add(new ZoneOperation(y.DeviceKey, y.Description));
            });

            // Preselects the first operation so Add works without a pick. If there are no
            // operation devices this stays null and Validate blocks Add.
            this.SelectedZone = this.Operations.FirstOrDefault();

            this.Load();
        }

        public IDialogService DialogService { get; set; }
        public IMatrixDB MatrixDB { get; set; }
        public int ScreenID { get; set; }
        public int ObjectID { get; set; }
        public int Color { get; set; }
        public int Pattern { get; set; }
        /// <summary>
        /// SelectedZone is the operation from Operations that Add links; DeletedZone is the linked
        /// entry that Delete unlinks.
        /// </summary>
        public ZoneOperation SelectedZone { get; set; }

        public ZoneOperation DeletedZone { get; set; }

        public ObservableCollection<ZoneOperation> Operations {get;set;}
        public ObservableCollection<ZoneOperation> LinkedOperations { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
        
        private void Load()
        {
            // Cleared first so that reloading after Add or Delete does not duplicate entries.
            this.LinkedOperations.Clear();
            var zone = MatrixDB.
            SmokeControlZoneGetList().
            Where(x => x.ScreenID == this.ScreenID && x.ObjectID == this.ObjectID).FirstOrDefault();

            // Only a positive ZoneID counts as a stored zone, which matches the -1 that Delete
            // writes.
            if (zone.ZoneID > 0)
            {
                // Device rows carry the zone link by DeviceID, and these IDs are matched to
                // DeviceKey to get descriptions. For example, a row with DeviceID 7 shows the
                // device whose key is 7.
                var operations = MatrixDB.SmokeControlDeviceGetList()
                .Where(x => x.ZoneID == zone.ZoneID)
                .Select(y => y.DeviceID).ToArray();

                MatrixDB.GetDeviceList()
                .Where(x => operations.Contains(x.DeviceKey)).ForEach(y =>
                {
                    this.LinkedOperations.Add(new ZoneOperation(y.DeviceKey, y.Description));
                });
            }
        }

        private void Delete()
        {
            if (DeletedZone != null)
            {
                var zone = MatrixDB.SmokeControlDeviceGetList().Where(x => x.DeviceID == DeletedZone.DeviceID).FirstOrDefault();
                // Writing -1 unlinks the device, and Load then leaves it out because it lists only
                // rows holding this zone's ID.
                zone.ZoneID = -1;

                MatrixDB.WriteSmokeControlDevice(ref zone);
                this.Load();
            }
        }

        public bool Save()
        {
           
            return true;
        }

        private void Add()
        {
            if (Validate())
            {
                int zoneID;
                // An existing zone for this screen object is rewritten under its own ZoneID with
                // the current Color and Pattern, so the object keeps a single zone. Otherwise a
                // new zone row is created and its ID is read back through ref.
                if (MatrixDB.SmokeControlZoneGetList().Any(x => x.ScreenID == this.ScreenID && x.ObjectID == this.ObjectID))
                {
                    var exists = MatrixDB.
                    SmokeControlZoneGetList().
                    Where(x => x.ScreenID == this.ScreenID && x.ObjectID == this.ObjectID).FirstOrDefault();


                    var data = new DbSmokeControlZone();

                    data.ZoneID = exists.ZoneID;
                    data.ScreenID = this.ScreenID;
                    data.ObjectID = this.ObjectID;
                    data.Color = this.Color;
                    data.Pattern = this.Pattern;

                    MatrixDB.WriteSmokeControlZone(ref data);
                    zoneID = data.ZoneID;
                }
                else
                {
                    DbSmokeControlZone data = new DbSmokeControlZone();

                    MatrixDB.SmokeControlZoneNew(ref data, this.ScreenID, this.Color, this.ObjectID,this.Pattern);

                    zoneID = data.ZoneID;
                }


                DbSmokeControlDevice operation = new DbSmokeControlDevice();

                // Setting the zone ID on the selected device row links it; re-adding a linked
                // device only rewrites the same ID.
                operation = MatrixDB.SmokeControlDeviceGetList().Where(x => x.DeviceID == SelectedZone.DeviceID).FirstOrDefault();
                operation.ZoneID = zoneID;

                MatrixDB.WriteSmokeControlDevice(ref operation);
                this.Load();
            }
        }

        private bool Validate()
        {
            if (SelectedZone == null)
            {
                DialogService.OpenMessage("Select Operation".Translate(111000999), "");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Pairs a device key with its description for both lists.
    /// </summary>
    public class ZoneOperation
    {
        public ZoneOperation(int deviceID, string decription)
        {
            this.DeviceDescription = decription;
            this.DeviceID = deviceID;
        }

        public string DeviceDescription { get; set; }

        public int DeviceID { get; set; }
    }
}
