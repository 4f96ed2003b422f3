/*
 * Backs the certificate manager window. It shows the installed workstation certificate, generates
 * a certificate signing request (CSR) with a fresh private key, and installs a signed certificate
 * that matches that key. GenerateRequest runs two OpenSSL commands through a shared command
 * helper. It writes the CSR where the user chooses and keeps the new key in the pending key file
 * named by CertManager. BrowseFile records the chosen .crt path, which gates the activate command
 * through CanActivate. Activate validates that certificate against the pending key, then copies
 * both to the installed certificate and key locations and reloads the displayed details.
 */
using Matrix.Common;
using Matrix.Common.CertificateManagement;
using Matrix.Common.SoftwareLicensing;
using Matrix.Common.Ui.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.CertificateManager
{
    /// <summary>
    /// ContainsView Model
    /// </summary>
    internal class CertificateManagerViewModel : BindableBase
    {
        /// <summary>
        /// Created once in the constructor and used only there to find the certificate manager
        /// directory.
        /// </summary>
        private MatrixFileSystem MatrixFileSystem { get; }
        #region  private Variables



        /// <summary>
        /// Lower-cased full path of the certificate picked in BrowseFile, cleared by
        /// GenerateRequest; ValidateActivateExecution and Activate read it.
        /// </summary>
        private string CertificateFileFullName;

        private readonly string CertificatManagerDirectory;

        #endregion

        #region Command

        public ICommand BrowseFileCommand { get; set; }

        public ICommand GenerateCertificateRequest { get; set; }
        public ICommand ActivateFileCommand { get; set; }

        public ICommand ReadMoreCommand { get; set; }
        public ICommand ReadLessCommand { get; set; }

        public ICommand ReadTextCommand { get; set; }
        public ICommand CopyCommand { get; set; }

        /// <summary>
        /// Scratch folder for the EC parameter file, recreated for each request and deleted
        /// afterwards; the path string is rebuilt on every read.
        /// </summary>
        private string TempFolderPath
        {
            get
            {
                return $"{this.CertificatManagerDirectory}\\temp";
            }
        }

        #endregion

        #region Binding Properties

        private string _uniqueId;
        public string UniqueId
        {
            get
            {
                return this._uniqueId;
            }
            set
            {
                SetProperty(ref _uniqueId, value, nameof(UniqueId));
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
                SetProperty(ref _canActivate, value, nameof(CanActivate));
            }
        }

        private ObservableCollection<IDisplayCertificate> _CeritificateCollection;
        public ObservableCollection<IDisplayCertificate> CeritificateCollection
        {
            get
            {
                return _CeritificateCollection;
            }
            set
            {
                SetProperty(ref _CeritificateCollection, value, nameof(CeritificateCollection));
                // ShowNoDataMessage follows the collection only when a new collection is assigned;
                // adding or clearing items later does not update it.
                if (value == null || value.Count == 0)
                {
                    ShowNoDataMessage = true;
                }
                else
                {
                    ShowNoDataMessage = false;
                }
            }
        }

        private string _CertificateFile;
        public string CertificateFileName
        {
            get
            {
                return _CertificateFile;
            }
            set
            {
                SetProperty(ref _CertificateFile, value, nameof(CertificateFileName));
                // Raising CanActivate makes the activate command re-run ValidateActivateExecution,
                // because the command observes that property.
                RaisePropertyChanged(nameof(CanActivate));

            }
        }

        private string _NoCertificateAdded;
        public string NoCertificateAdded
        {
            get
            {
                return _NoCertificateAdded;
            }
            set
            {
                SetProperty(ref _NoCertificateAdded, value, nameof(NoCertificateAdded));
            }
        }

        private string _ParaHeader;
        public string ParaHeader
        {
            get
            {
                return _ParaHeader;
            }
            set
            {
                SetProperty(ref _ParaHeader, value, nameof(ParaHeader));
            }
        }

        private string _ParaSteps;
        public string ParaSteps
        {
            get
            {
                return _ParaSteps;
            }
            set
            {
                SetProperty(ref _ParaSteps, value, nameof(ParaSteps));
            }
        }

        private string _readlessMoreText;
        public string ReadLessMoreText
        {
            get
            {
                return _readlessMoreText;
            }
            set
            {
                SetProperty(ref _readlessMoreText, value, nameof(ReadLessMoreText));
            }
        }

        private bool _showMore;
        public bool ShowMore
        {
            get
            {
                return _showMore;
            }
            set
            {
                SetProperty(ref _showMore, value, nameof(ShowMore));
                // The setter also picks the toggle label: true shows the read-less text, false the
                // show-more text.
                if (value)
                {
                    ReadLessMoreText = MLStrings.ReadLess;
                }
                else
                {
                    ReadLessMoreText = MLStrings.ShowMore;
                }
            }
        }

        private bool _showNoDataMessage;
        public bool ShowNoDataMessage
        {
            get
            {
                return _showNoDataMessage;
            }
            set
            {
                SetProperty(ref _showNoDataMessage, value, nameof(ShowNoDataMessage));
            }
        }

        private string _informationImage;
        public string InformationImage
        {
            get
            {
                return _informationImage;
            }
            set
            {
                SetProperty(ref _informationImage, value, nameof(InformationImage));
            }
        }

        public string Filter { get; private set; }
        #endregion

        #region Constructor
        public CertificateManagerViewModel()
        {
            MatrixFileSystem = new MatrixFileSystem();
            this.CertificatManagerDirectory = MatrixFileSystem.Applications.CertificateManagerDirectory;
            this.BrowseFileCommand = new DelegateCommand(new Action(BrowseFile));
            this.GenerateCertificateRequest = new DelegateCommand(new Action(GenerateRequest));
            // ObservesProperty ties re-evaluation of ValidateActivateExecution to change
            // notifications for CanActivate.
            this.ActivateFileCommand = new DelegateCommand(
                new Action(Activate), () => ValidateActivateExecution()).ObservesProperty(() => CanActivate);
            // Whether copying is allowed is worked out from UniqueId each time the command is
            // queried.
            this.CopyCommand = new DelegateCommand(new Action(Copy),
            () => !string.IsNullOrEmpty(UniqueId));

            // This ID becomes the default CSR file name and the common name in the request
            // subject.
            UniqueId = FlexNetLicensing.UID;
            // The collection must exist before LoadCertificateDetails runs, because that method
            // clears it first.
            CeritificateCollection = new ObservableCollection<IDisplayCertificate>();
            this.LoadCertificateDetails();
            // The view starts expanded, which sets ReadLessMoreText to the read-less text.
            ShowMore = true;
            // Each execution flips ShowMore, and the ShowMore setter updates the label to match.
            ReadTextCommand = new Common.DelegateCommand(() =>
            {
                if (ShowMore)
                {
                    ShowMore = false;
                }
                else
                {
                    ShowMore = true;
                }
            });
        }

        #endregion

        private void Copy()
        {
            // Trims surrounding whitespace before placing the ID on the clipboard.
            System.Windows.Clipboard.SetText(UniqueId.Trim());
        }

        /// <summary>
        /// Activation needs a non-empty path to an existing file whose extension is exactly ".crt".
        /// The comparison is case-sensitive, so BrowseFile lower-casing the path lets "CERT.CRT"
        /// pass. The result is also written to CanActivate for bindings.
        /// </summary>
        private bool ValidateActivateExecution()
        {
         CanActivate = !string.IsNullOrEmpty(this.CertificateFileFullName) &&
                 File.Exists(CertificateFileFullName) &&
                 new FileInfo(CertificateFileFullName).Extension.Equals(".crt");
            return CanActivate;
        }
        #region Public Methods
        /// <summary>
        /// Rebuilds the displayed list, which holds at most the one installed certificate. It is
        /// added only when SSL configuration exists, the installed certificate and key files exist,
        /// and they validate as a pair. Each failing check instead sets its own NoCertificateAdded
        /// message.
        /// </summary>
        internal void LoadCertificateDetails()
        {
            CeritificateCollection.Clear();
            if (CertManager.IsValidSSLConfigDataAvailable)
            {
                if (CertManager.IsCertificateFilesExist)
                {
                    if (CertManager.IsValidCertificate(CertManager.WsCertFileName, CertManager.WskeyFileName)
                        == CertManager.CertifcateStatus.Success)
                    {
                        IDisplayCertificate certificate = CertManager.GetInstalledCertificateInfo();
                        CeritificateCollection.Add(certificate);
                    }
                    else
                    {
                        NoCertificateAdded = MLStrings.CertificateIsNotValid;
                    }
                }
                else
                {
                    NoCertificateAdded = MLStrings.NoCertificate;
                }
            }
            else
            {
                NoCertificateAdded = MLStrings.SSLConfigDataNotAvailable;
            }
        }

        /// <summary>
        /// Starts a new request. The picked certificate is forgotten first, so Activate cannot run
        /// until a certificate is chosen again. Without SSL configuration no dialog opens. An
        /// IOException becomes a generic CSR error and is logged, and the temp folder is removed in
        /// every case.
        /// </summary>
        public void GenerateRequest()
        {
            string errMsg = string.Empty;
            try
            {
                // The full path is cleared before the name, so the CanActivate notification raised
                // by the name setter re-validates against the empty path.
                this.CertificateFileFullName = string.Empty;
                this.CertificateFileName = string.Empty;
                if (CertManager.IsValidSSLConfigDataAvailable)
                {
                    SaveFileDialog saveCsrDialog = new SaveFileDialog();
                    saveCsrDialog.Filter = $"{MLStrings.CsrFileExtensionName}(*.csr)|*.csr";
                    saveCsrDialog.FileName = $"{UniqueId}.csr";
                    saveCsrDialog.AddExtension = true;
                    errMsg = CheckDialogResult(errMsg, saveCsrDialog);
                }
                else
                {
                    errMsg = MLStrings.SSLConfigDataNotAvailable;
                }
            }
            catch (IOException ex)
            {
                errMsg = MLStrings.UnableToGenerateCSRFile;
                LoggerProvider.Current.Log(ex.StackTrace, false);
            }
            finally
            {
                // Errors while deleting are ignored, so cleanup never replaces the message chosen
                // above.
                try
                {
                    if (Directory.Exists(TempFolderPath))
                    {
                        Directory.Delete(TempFolderPath, true);
                    }
                }
                catch (Exception)
                {

                }
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                Common.Ui.Views.MessageBox.Show(errMsg, Common.MLStrings.CertificateManager);
            }
        }

        /// <summary>
        /// Runs CSR generation only when the user confirms the save dialog; on cancel, errMsg comes
        /// back unchanged.
        /// </summary>
        private string CheckDialogResult(string errMsg, SaveFileDialog saveCsrDialog)
        {
            if (saveCsrDialog.ShowDialog() == DialogResult.OK)
            {
                // Any leftover temp folder is replaced by an empty one, so the parameter file is
                // written fresh.
                if (Directory.Exists(TempFolderPath))
                {
                    Directory.Delete(TempFolderPath, true);
                }
                Directory.CreateDirectory(TempFolderPath);
                // Subject fields for the request; the common name is the workstation UniqueId.
                string csrParameter = $"/C=IN/O=Example Org/OU=Example Unit/CN={UniqueId}";
                // Forces the .csr extension whatever the user typed; for example, "req.txt"
                // becomes "req.csr".
                string csrFile = Path.ChangeExtension(saveCsrDialog.FileName, ".csr");
                string pemFile = Path.Combine(TempFolderPath, "ECPARAM.pem");
                // First command: generate EC parameters for the P-256 curve into the temp folder.
                // The executable path and the output file are each quoted, and the whole line is
                // wrapped in one more pair of quotes.
                string cmd = @"""""C:\Program Files\OpenSSL-Win64\bin\openssl"" genpkey -genparam -algorithm ec -pkeyopt ec_paramgen_curve:P-256 -out " + $@"""{pemFile}""""";
                // Both are passed by ref: errMsg carries a failure back, and cmd is reused for the
                // second command.
                ValidateExecDosCmd(ref errMsg, csrParameter, csrFile, pemFile, ref cmd);
            }
            return errMsg;
        }

        /// <summary>
        /// Runs the two OpenSSL steps in order, because the request step reads the parameter file
        /// the first step writes. Only a missing CSR after a successful second step sets errMsg. A
        /// failed step is only logged, and errMsg keeps its incoming value. Returns the output text
        /// of the last command run.
        /// </summary>
        private string ValidateExecDosCmd(ref string errMsg, string parameters, string csrFile, string pemFile, ref string cmd)
        {
            const string KeyPasswordVariable = "MATRIX_CSR_KEY_PASSWORD";
            string cmdResult;
            if (Common.UtilityConstants.ExecuteDOSCommand(cmd, out cmdResult))
            {
                // Any earlier pending key is removed before the request step writes a new one at
                // the same path.
                File.Delete(CertManager.WsCsrkeyFileName);
                // The pending key is written encrypted with the workstation key password; Activate
                // later copies this same key file to the installed key location. OpenSSL reads the
                // password from the environment it inherits, not from its command line.
                Environment.SetEnvironmentVariable(KeyPasswordVariable, CertManager.WsKeyPassword);
                // Second command: make a new EC key from the parameter file, write it encrypted to
                // the pending key file, and write the CSR with the given subject.
                cmd = @"""""C:\Program Files\OpenSSL-Win64\bin\openssl"" req -passout env:" + $"{KeyPasswordVariable} -newkey ec:\"{pemFile}\" -keyout \"{CertManager.WsCsrkeyFileName}\" -out " + $@"""{csrFile}"" -subj ""{parameters}""""";
                if (Common.UtilityConstants.ExecuteDOSCommand(cmd, out cmdResult))
                {
                    // The temp folder is deleted here on success; the finally block in
                    // GenerateRequest also removes it if it remains.
                    Directory.Delete(TempFolderPath, true);
                    if (File.Exists(csrFile))
                    {
                        Common.Ui.Views.MessageBox.Show(Common.MLStrings.CSRGeneratedSuccessfully + "\n" + csrFile, Matrix.Common.MLStrings.CertificateManager);
                        // Opens the folder that holds the new CSR.
                        System.Diagnostics.Process.Start(Path.GetDirectoryName(csrFile));
                    }
                    else
                    {
                        errMsg = MLStrings.UnableToGenerateCSRFile;
                        Common.LoggerProvider.Current.Log("Unable To Generate csr File from cmd", true);
                    }
                }
                else
                {
                    Common.LoggerProvider.Current.Log("Unable To Generate csr File from cmd", true);
                }
            }
            else
            {
                Common.LoggerProvider.Current.Log("Unable To Generate pem File from cmd", true);
            }
            // Cleared after both successful and failed command runs, so the key password does not
            // stay in this process's environment.
            Environment.SetEnvironmentVariable(KeyPasswordVariable, null);
            return cmdResult;
        }

        public void BrowseFile()
        {

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = $"{MLStrings.CertificateFileExtensionName} (*.crt)|*.crt"
            };

            // Only a confirmed dialog changes the selection; cancelling keeps the previous file.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Display name only; the full path below is lower-cased for the case-sensitive
                // extension check.
                this.CertificateFileName = openFileDialog.SafeFileName;
                this.CertificateFileFullName = openFileDialog.FileName.ToLower();
                // Needed because the name setter above raised CanActivate before the full path was
                // updated; this second notification re-validates with the new path.
                RaisePropertyChanged(nameof(this.CanActivate));
            }
            openFileDialog = null;
        }

        /// <summary>
        /// Installs the chosen certificate only if it validates against the pending key from the
        /// last request. On success, the certificate and key overwrite the installed files and the
        /// list is reloaded. Any exception, including a failed copy, is logged and reported as an
        /// install failure.
        /// </summary>
        public void Activate()
        {
            string errMsg = string.Empty;
            try
            {
                if (CertManager.IsValidSSLConfigDataAvailable)
                {
                    if (File.Exists(CertificateFileFullName))
                    {
                        // Without a pending key there is nothing to pair the certificate with, so
                        // the user is told to create a new request and certificate.
                        if (File.Exists(CertManager.WsCsrkeyFileName))
                        {
                            switch (CertManager.IsValidCertificate(CertificateFileFullName, CertManager.WsCsrkeyFileName))
                            {

                                case CertManager.CertifcateStatus.Success:
                                    File.Copy(CertificateFileFullName, CertManager.WsCertFileName, true);
                                    // The pending key becomes the installed key; File.Copy leaves
                                    // the pending file in place.
                                    File.Copy(CertManager.WsCsrkeyFileName, CertManager.WskeyFileName, true);
                                    this.LoadCertificateDetails();
                                    Common.Ui.Views.MessageBox.Show(MLStrings.CertificateActivated, Common.MLStrings.CertificateManager);
                                    break;

                                case CertManager.CertifcateStatus.CsrNotMatched:
                                    errMsg = MLStrings.InvalidCertificateFileForThisWorkstation;
                                    break;

                                case CertManager.CertifcateStatus.InvalidSslConfig:
                                    errMsg = MLStrings.SSLConfigDataNotAvailable;
                                    break;

                                // Any other status is reported as an invalid certificate.
                                default:
                                    errMsg = MLStrings.CertificateIsNotValid;
                                    break;
                            }
                        }
                        else
                        {
                            errMsg = MLStrings.RegenerateCSRAndCertificate;
                        }
                    }
                    else
                    {
                        errMsg = MLStrings.SelectValidCertificateFile;
                    }
                }
                else
                {
                    errMsg = MLStrings.SSLConfigDataNotAvailable;
                }

            }
            catch (Exception ex)
            {
                Common.LoggerProvider.Current.Log(ex.StackTrace, false);
                errMsg = MLStrings.UnableToInstallCertificate;
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                Common.Ui.Views.MessageBox.Show(errMsg, Common.MLStrings.CertificateManager);
            }
        }

        #endregion

    }
}
