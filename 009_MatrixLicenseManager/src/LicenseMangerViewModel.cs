/*
 * Backs the license manager window: it shows the workstation ID, the licensed features and a
 * message, and lets the user pick a .bin license file and activate it. The constructor reads the
 * ID from FlexNetLicensing and fills FeatureList through RefreshFeatures. BrowseFile stores the
 * chosen path in LicenseFileFullName. The Activate command's can-execute check,
 * ValidateActivateExecution, tests that path and writes CanActivate. Activate validates the file,
 * asks for a migration code when the file reports a USB serial number, then activates and
 * refreshes the features. It reports any error in one message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using Matrix.Common;
using Matrix.Common.SoftwareLicensing;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;
using Matrix.LicenseManager.View;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.LicenseManager
{
    public class LicenseMangerViewModel : BindableBase
    {
        public ICommand BrowseFileCommand { get; set; }
        public ICommand ActivateCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public Common.DelegateCommand<string> ShowWorkstationIDQrCommand { get; set; }
        private OpenFileDialog openFileDialog { get; set; }
        private MatrixFileSystem MatrixFileSystem { get; }
        private string _uniqueId;
        public string UniqueId
        {
            get
            {
                return _uniqueId;
            }
            set
            {
                SetProperty(ref _uniqueId, value);
            }
        }
        private bool _canActivate;
        public bool CanActivate
        {
            get
            {
                return _canActivate;
            }
            set
            {
                SetProperty(ref _canActivate, value);
            }
        }
        public string _messageToUser;
        public string MessageToUser
        {
            get
            {
                return _messageToUser;
            }
            set
            {
                SetProperty(ref _messageToUser, value);
            }
        }
        private ObservableCollection<IDisplayFeature> _featureList;
        public ObservableCollection<IDisplayFeature> FeatureList
        {
            get { return _featureList; }
            set
            {
                SetProperty(ref _featureList, value);
            }
        }
        private string _licenseFile;
        public string LicenseFileName
        {
            get
            {
                return _licenseFile;
            }
            set
            {
                SetProperty(ref _licenseFile, value);
            }
        }
        private string LicenseFileFullName;
        private string ApplicationExecutionPath { get; set; }

        public LicenseMangerViewModel()
        {
            MatrixFileSystem = new MatrixFileSystem();
            ApplicationExecutionPath = MatrixFileSystem.Applications.LicenseManagerDirectory;
            this.BrowseFileCommand = new DelegateCommand(BrowseFile);
            // ObservesProperty re-runs ValidateActivateExecution whenever CanActivate raises
            // PropertyChanged, as BrowseFile does. That check sets CanActivate, but SetProperty
            // raises only on a real change, so the second pass finds the same value and stops.
            this.ActivateCommand = new DelegateCommand(Activate, () => ValidateActivateExecution()).ObservesProperty(() => CanActivate);
            // Copy is enabled only while a workstation ID exists.
            this.CopyCommand = new DelegateCommand(Copy, () => !String.IsNullOrEmpty(UniqueId));
            this.ShowWorkstationIDQrCommand = new Common.DelegateCommand<string>(ShowWorkstationIdQr);
            LicenseFileName = String.Empty;
            FeatureList = new ObservableCollection<IDisplayFeature>();
            UniqueId = FlexNetLicensing.UID;
            RefreshFeatures();
            // This runs after RefreshFeatures, so a missing-ID message replaces any date or
            // feature message set there.
            if (String.IsNullOrEmpty(UniqueId))
            {
                MessageToUser = MLStrings.CannotGenerateWorkstationID;
            }
        }


        private void Copy()
        {
            // Trimmed so surrounding whitespace in the ID is not copied.
            Clipboard.SetText(UniqueId.Trim());
        }

        private void ShowWorkstationIdQr(string content)
        {
            // The logo image is expected in the license manager's install directory.
            string logoPath = ApplicationExecutionPath + "\\WorkstationID.png";
            QRWindow.QrCodeWindow?.ShowQrCode(content, logoPath);
            QRWindow.QrCodeWindow.Title = MLStrings.WorkstationIdLabel;
            // Modal; Close runs only after the user dismisses the QR window.
            QRWindow.QrCodeWindow?.ShowDialog();
            QRWindow.QrCodeWindow?.Close();
        }

        public void BrowseFile()
        {
            // Clears any earlier message before a new file is chosen.
            MessageToUser = String.Empty;
            openFileDialog = openFileDialog ?? new OpenFileDialog();
            // Only *.bin files are offered, matching the extension test in
            // ValidateActivateExecution.
            openFileDialog.Filter = MLStrings.LicenseFileExtensionName + " (*.bin)|*.bin";
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns bool?, so cancel (false) or null keeps the previously chosen
            // file.
            if (result == true)
            {
                LicenseFileName = openFileDialog.SafeFileName;
                // Lowercased so the ".bin" comparison also accepts upper-case names, e.g.
                // "C:\Lic\A.BIN" becomes "c:\lic\a.bin" with extension ".bin".
                LicenseFileFullName = openFileDialog.FileName.ToLower();
                // Triggers ObservesProperty so the Activate button re-checks the new path.
                RaisePropertyChanged(nameof(CanActivate));
            }
            openFileDialog = null;
        }

        public void Activate()
        {
            // Collects the latest error from each step by ref; the last value set is the one shown
            // at the end.
            string errorMessage = string.Empty;
            if (FlexNetLicensing.IsValidLicenseFile(LicenseFileFullName, ref errorMessage))
            {
                int usbSerialNumber = FlexNetLicensing.GetUSBSerialNumber(LicenseFileFullName);
                // Starts true so files without a USB serial skip the migration prompt.
                bool isPopupMigrationCodeOK = true;
                int width = 350;
                if (usbSerialNumber > 0)
                {
                    isPopupMigrationCodeOK = false;
                    string migrationCodeRequired = FlexNetLicensing.GetMigrationCode(usbSerialNumber);
                    TextInputViewModel viewModel = new TextInputViewModel(Common.MLStrings.USBLicenseMigration,Common.MLStrings.EnterMigrationCode, 50, Common.MLStrings.MigrationHint, string.Empty, false, width);
                    TextInputWindow migrationCodeWindow = new TextInputWindow(viewModel);
                    migrationCodeWindow.ShowDialog();
                    // The trimmed typed text must equal the code derived from the serial number.
                    if (migrationCodeRequired == viewModel.Text.Trim())
                    {
                        isPopupMigrationCodeOK = true;
                    }
                    else
                    {
                        errorMessage = Common.MLStrings.EnterValidMigrationCode;

                    }
                }
                // Because of &&, activation is not attempted when the migration code was wrong.
                if (isPopupMigrationCodeOK && FlexNetLicensing.ActivateLicense(LicenseFileFullName, ref errorMessage))
                {
                    RefreshFeatures();
                    if (WorkstationLicenseInfo.IsInvalidFeatureDetected)
                    {
                        // Activation succeeded, but the refreshed details contain an invalid
                        // feature, so this warning replaces any other message.
                        errorMessage = Common.MLStrings.LicenseActivatedWithoutValidFeature;
                    }
                }
                // Checked after any activation attempt, whether or not it succeeded, as long as
                // the file passed validation.
                if (WorkstationLicenseInfo.IsOneTimeLicenseExist)
                {
                    try
                    {
                        new CopyingFiles().CopyARFiles();
                    }
                    catch (Exception)
                    {
                        // The failure is only logged; the user sees no message for it.
                        LoggerProvider.Current.Log("License Manager : Admin permission required to copy AR files",true);
                    }
                }

            }
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Common.Ui.Views.MessageBox.Show(errorMessage, MLStrings.SoftwareLicense);
            }
        }

        private bool ValidateActivateExecution()
        {
             // All three must hold: a path was chosen, the file still exists, and its lowercased
             // extension is exactly ".bin".
             CanActivate = !string.IsNullOrEmpty(LicenseFileFullName) && File.Exists(LicenseFileFullName) && new FileInfo(LicenseFileFullName).Extension.Equals(".bin");
            return CanActivate;
        }

        internal void RefreshFeatures()
        {
            // Cleared first so repeated refreshes do not duplicate entries.
            FeatureList.Clear();
            WorkstationLicenseInfo.RefreshLicenseDetails();
            FeatureList.AddRange(WorkstationLicenseInfo.DisplayFeatures);
            // A corrupted-date message takes priority over the invalid-feature message. If neither
            // applies, MessageToUser keeps its previous value.
            if (FlexNetLicensing.IsSystemDateCorrupted)
            {
                MessageToUser = MLStrings.CheckSystemDateTimeSettings;
            }
            else if (WorkstationLicenseInfo.IsInvalidFeatureDetected)
            {
                MessageToUser = MLStrings.CannotFindValidFeature;
            }
        }  
    }
}
