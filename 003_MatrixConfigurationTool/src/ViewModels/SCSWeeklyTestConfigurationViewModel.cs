/*
 * Loads, edits and saves the list of smoke-control weekly test start points, each a device with a
 * timeout in hours. Load reads the stored timeout rows and rebuilds one start point per row by
 * driving its selection setters, and it deletes rows whose device has a key that is not positive.
 * The add and remove commands change only the in-memory list. Save validates the list, deletes
 * stored rows for devices no longer chosen, then inserts or rewrites one row per start point with
 * a fresh expiry. Every start point shares the Networks collection, so it must be filled before
 * rows are built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;
using Matrix.Common.Db;
using System.Globalization;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SCSWeeklyTestConfigurationViewModel : BindableBase
    {
        private IDialogService DialogService { get; }
        private IDataStore DataStore { get; }

        public ICommand AddStartPointCommand { get; }
        public ICommand RemoveStartPointCommand { get; }
        public ICommand LoadCommand { get; }
        public ICancelCommand SaveCommand { get; }

        /// <summary>
        /// Shared by every start point. Load refills this same instance instead of replacing it.
        /// </summary>
        public ObservableCollection<SCSTestNetworkViewModel> Networks { get; } = new ObservableCollection<SCSTestNetworkViewModel>();
        

        public Infragistics.Collections.ObservableCollectionExtended<SCSTestStartPointViewModel> StartPoints { get; } = new Infragistics.Collections.ObservableCollectionExtended<SCSTestStartPointViewModel>();

        public SCSWeeklyTestConfigurationViewModel(IDataStore dataStore, IDialogService dialogService)
        {
            DataStore = dataStore;
            DialogService = dialogService;
            AddStartPointCommand = new DelegateCommand(AddNewStartPointRow);
            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCancelCommand(Save);
            RemoveStartPointCommand = new DelegateCommand<SCSTestStartPointViewModel>(RemoveStartPoint);
        }

        private void Load()
        {
            StartPoints.Clear();
            Networks.Clear();
            // Network number 1 is left out of the choices.
            Networks.AddRange(DataStore.MatrixDb.GetNetworkList().Where(x => x.NetworkNum != 1)
                .Select(n => new SCSTestNetworkViewModel(n)).ToList());

            foreach (DbSmokeControlDeviceTimeOut Smokedevice in DataStore.MatrixDb.GetSmokeControlTimeOutDeviceList())
            {
                // Reads the full device list once per stored row to find the matching key.
                var dbDevice = DataStore.MatrixDb.GetDeviceList().Where(d => d.DeviceKey == Smokedevice.DeviceID).FirstOrDefault();
                // A key that is not positive means no usable device, so the stored row is removed
                // instead of shown.
                if (dbDevice.DeviceKey > 0)
                {
                    var vm = new SCSTestStartPointViewModel(Networks, DataStore);
                    // Order matters: each setter refills the next list, so network, node and
                    // device are set in this order. Each First throws if the stored device does
                    // not pass that list's filter.
                    vm.SelectedNetwork = vm.Networks.First(n => n.NetworkNum == dbDevice.NetworkNum);
                    vm.SelectedNode = vm.Nods.First(n => n.Address == dbDevice.NodeAddress);
                    vm.SelectedDevice = vm.Devices.First(d => d.DeviceKey == dbDevice.DeviceKey);
                    // Set last because selecting the device resets the timeout from the device or
                    // to the default.
                    vm.SelectedTimeout = Smokedevice.SCSTimeOut;

                    AddStartPoint(vm);

                }
                else
                {
                    DbSmokeControlDeviceTimeOut deleteDevice = Smokedevice;
                    DataStore.MatrixDb.DeleteSmokeControlTimeOutDevice(ref deleteDevice);
                }
            }
        }

        private void AddNewStartPointRow()
        {
            // A new row starts on the first network, node and device, or on placeholders.
            AddStartPoint(new SCSTestStartPointViewModel(Networks, DataStore));
        }

        private void AddStartPoint(SCSTestStartPointViewModel startPointVM)
        {
            StartPoints.Add(startPointVM);
        }

        private void RemoveStartPoint(SCSTestStartPointViewModel startPointVM)
        {
            StartPoints.Remove(startPointVM);
        }
        private bool IsValid()
        {
            bool valid = true;

            // Duplicates are checked first, so two rows left on the placeholder device, both with
            // key 0, get the duplicate message rather than the select-all one. Only one message is
            // shown per call.
            if (StartPoints.GroupBy(x => x.SelectedDevice.DeviceKey).Any(g => g.Count() > 1))
            {
                valid = false;
                DialogService.OpenMessage(MLStrings.DuplicatePointsNotAllowedMessage, "");
            }
            else if (StartPoints.Any(x => x.SelectedDevice.DeviceKey == 0))
            {
                valid = false;
                DialogService.OpenMessage(MLStrings.Smokeoperation_SelectallPoints, "");
            }
            return valid;
        }
        
        
        private bool Save(bool parameter)
        {
            // Twelve-hour clock with AM/PM, written with the invariant culture so month names do
            // not depend on the machine's locale.
            string format = "dd MMM yyyy hh:mm:ss tt";

            if (IsValid())
            {
                // Read once before any deletes, so the insert-or-rewrite choice below is based on
                // what was stored when the save began.
                List<DbSmokeControlDeviceTimeOut> ListSmokeControlTimeOutDevice = DataStore.MatrixDb.GetSmokeControlTimeOutDeviceList().ToList();
                List<int> DbDeviceIDList = ListSmokeControlTimeOutDevice.Select(c => c.DeviceID).ToList();
                List<int> SelectedDeviceIDList = StartPoints.Select(c => c.SelectedDevice.DeviceKey).ToList();

                // Example: stored IDs {5, 7} and chosen IDs {7, 9} delete only 5. An empty
                // StartPoints list deletes every stored row.
                foreach (int id in DbDeviceIDList.Except(SelectedDeviceIDList)) //first delete all extra point than in 
                {
                    DbSmokeControlDeviceTimeOut DeleteSmokeControlTimeOut = ListSmokeControlTimeOutDevice.Where(c => c.DeviceID == id).FirstOrDefault();
                    DataStore.MatrixDb.DeleteSmokeControlTimeOutDevice(ref DeleteSmokeControlTimeOut);
                }

                foreach (SCSTestStartPointViewModel entry in StartPoints)
                {
                    // The insert path is taken when the looked-up row's DeviceID is 0, and a
                    // stored match for the chosen key takes the rewrite path.
                    if (ListSmokeControlTimeOutDevice.Where(c => c.DeviceID == entry.SelectedDevice.DeviceKey).FirstOrDefault().DeviceID == 0)
                    {
                        // Expiry is the save time plus the timeout in hours. A timeout of 3 saved
                        // at 10:15:00 AM gives 01:15:00 PM.
                        DbSmokeControlDeviceTimeOut dbSmokeControlTimeOut = new DbSmokeControlDeviceTimeOut()
                        {
                            DeviceID = entry.SelectedDevice.DeviceKey,
                            SCSTimeOut = entry.SelectedTimeout,
                            Expiry = DateTime.Now.AddHours(entry.SelectedTimeout).ToString(format, CultureInfo.InvariantCulture),
                        };

                        DataStore.MatrixDb.NewSmokeControlTimeOutDevice(ref dbSmokeControlTimeOut, dbSmokeControlTimeOut.DeviceID, dbSmokeControlTimeOut.SCSTimeOut, dbSmokeControlTimeOut.Expiry);
                    }
                    else
                    {
                        DbSmokeControlDeviceTimeOut dbSmokeControlTimeOut = new DbSmokeControlDeviceTimeOut()
                        {
                            DeviceID = entry.SelectedDevice.DeviceKey,
                            SCSTimeOut = entry.SelectedTimeout,
                            Expiry = DateTime.Now.AddHours(entry.SelectedTimeout).ToString(format, CultureInfo.InvariantCulture),
                        };
                        // Rewrites the row with a new expiry, so each save moves every expiry
                        // forward from the current time.
                        DataStore.MatrixDb.WriteSmokeControlTimeOutDevice(ref dbSmokeControlTimeOut);
                    }
                }
                // Returns true only after all writes. An invalid list returns false with nothing
                // deleted or written.
                return true;
            }
            return false;
        }
    }
}
