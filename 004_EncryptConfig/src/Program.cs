/*
 * Writes two encrypted key-value configuration files, then checks the security log folder's
 * permissions and runs an external permission tool. Main fills the six static password properties
 * from six command-line arguments or from a plain key-value file. CreationOfEncryptData writes the
 * five database passwords with SetEnc, then calls EncryptCertificateManagerData, which writes the
 * certificate file paths and password with SetDPAPIEnc. Each step catches its own exceptions and
 * prints or logs them, so the later steps run even when an earlier one fails.
 */
using System;
using System.IO;
using Matrix.Common;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;

namespace EncryptConfig
{
    public class Program
    {
        /// <summary>
        /// Ends with a directory separator, so the certificate file name properties below append a
        /// bare file name to it.
        /// </summary>
        public static readonly string ProgramDataHoneywellCertificatePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                                        Path.DirectorySeparatorChar + @"Honeywell\Certificate" + Path.DirectorySeparatorChar;

        private static void Main(string[] args)
        {
            // Argument order is old main, old history, verifier, new main, new history,
            // certificate password. This differs from the key order in the file branch. Any other
            // count, including zero, reads the file instead.
            if (args.Length == 6)
            {
                MatrixOldDB = args[0];
                HistoryOldDb = args[1];
                VerifierDb = args[2];
                MatrixDB = args[3];
                HistoryDb = args[4];
                CertPwd = args[5];
                CreationOfEncryptData();
            }
            else
            {
                // Get is given an empty-string default, so a missing key still yields a value, and
                // that value is encrypted and saved like any other.
                KeyValueFile temp = new KeyValueFile(MatrixApplication.SystemResourcePath +
                                            @"\EncryptConfigTool\ConfigurationPass.DAT");
                MatrixOldDB = temp.Get("matrixOldDbPw", "");
                HistoryOldDb = temp.Get("historyOldDbPw", "");
                MatrixDB = temp.Get("matrixDbPw", "");
                HistoryDb = temp.Get("historyDbPw", "");
                VerifierDb = temp.Get("verifierDbPw", "");
                CertPwd = temp.Get("CertPwd", "");
                CreationOfEncryptData();
            }

            // Runs whether or not encryption succeeded, because CreationOfEncryptData catches its
            // own exceptions.
            CreateFoldersInLocalAppDataIfNotExists();

            UpdateSecurityLogFilePermission();
            // Runs on every start with argument 2. When the permission check also triggered
            // argument 1, the tool runs twice, one run after the other.
            ExcecuteUpdateFilePermissionExe(2);
        }

        /// <summary>
        /// These static properties are shared state: Main must set them before
        /// CreationOfEncryptData reads them.
        /// </summary>
        private static string MatrixDB { get; set; }
        private static string HistoryDb { get; set; }
        private static string MatrixOldDB { get; set; }
        private static string HistoryOldDb { get; set; }
        private static string VerifierDb { get; set; }
        private static string CertPwd { get; set; }
        /// <summary>
        /// Recomputed on each access from the shared certificate folder.
        /// </summary>
        public static string KeyFileName => ProgramDataHoneywellCertificatePath + "ws.key";
        public static string CsrKeyFileName => ProgramDataHoneywellCertificatePath + "csr.key";
        private static string CertFileName => ProgramDataHoneywellCertificatePath + "ws.crt";
        private static string CACertFileName => ProgramDataHoneywellCertificatePath + "ca.crt";

        public static void CreationOfEncryptData()
        {
            try
            {
                string configFileName = MatrixApplication.SystemResourcePath +
                                        @"\EncryptedConfiguration.DAT";

                // Deleting any earlier file first means the saved file is rebuilt holding only the
                // keys set below.
                if (File.Exists(configFileName))
                {
                    File.Delete(configFileName);
                }

                KeyValueFile obj = new KeyValueFile(MatrixApplication.SystemResourcePath +
                                                @"\EncryptedConfiguration.DAT");
                // The database passwords go through SetEnc, while the certificate data below goes
                // through SetDPAPIEnc, a different call.
                obj.SetEnc("matrixOldDbPw", MatrixOldDB);
                obj.SetEnc("historyOldDbPw", HistoryOldDb);
                obj.SetEnc("matrixDbPw", MatrixDB);
                obj.SetEnc("historyDbPw", HistoryDb);
                obj.SetEnc("verifierDbPw", VerifierDb);
                obj.Save();
                obj.Close();
                obj.Dispose();

                // Reached only if the database file was saved without an exception. That method
                // catches its own errors, so the success line below prints even if the certificate
                // file fails.
                EncryptCertificateManagerData(CertPwd);
                Console.WriteLine("Encryption Sucessful for Worksation");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public static void EncryptCertificateManagerData(string password)
        {
            try
            {
                string configFileName = MatrixApplication.SystemResourcePath +
                                        @"\CertificateConfiguration.DAT";

                if (File.Exists(configFileName))
                {
                    File.Delete(configFileName);
                }

                KeyValueFile obj = new KeyValueFile(MatrixApplication.SystemResourcePath +
                                                @"\CertificateConfiguration.DAT");
                // Stores the four file paths built from the shared certificate folder, so readers
                // of this file get paths rather than certificate contents.
                obj.SetDPAPIEnc("KeyFilePath", KeyFileName);
                obj.SetDPAPIEnc("CsrKeyFilePath", CsrKeyFileName);
                obj.SetDPAPIEnc("CertFilePath", CertFileName);
                obj.SetDPAPIEnc("CACertFilePath", CACertFileName);
                obj.SetDPAPIEnc("CertPwd", password);
                obj.Save();
                obj.Close();
                obj.Dispose();
                Console.WriteLine("Encryption Sucessful for Certificate Manager");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Creates the security log folder if it doesn't exist
        /// </summary>
        private static void CreateFoldersInLocalAppDataIfNotExists()
        {
            try
            {
                //Create the Databases folder if it doesn't exist.
                string databasesFolder = Path.GetDirectoryName(MatrixFileSystem.SecurityLogDbPath);

                // The folder is the parent directory of the security log database path. The same
                // directory is checked for permissions afterwards, so it must exist first.
                if (!Directory.Exists(databasesFolder))
                {
                    Directory.CreateDirectory(databasesFolder);
                }

            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
            }
        }

        /// <summary>
        /// Updates the permission of security log database and backup folder if permissions are not set correctly
        /// </summary>
        private static void UpdateSecurityLogFilePermission()
        {
            try
            {
                //Check if Delete permission needs to be denied
                if(CheckIfDeletePermissionNeedsToBeRemoved(Path.GetDirectoryName(MatrixFileSystem.SecurityLogDbPath)))
                {
                    // Runs the tool with argument 1 only when the check below reports that Delete
                    // is not yet denied for both principals. The call waits for the tool to exit
                    // before the message is logged.
                    ExcecuteUpdateFilePermissionExe(1);

                    string message = "Triggered UpdateFilePermission.exe to remove delete permissions from SecurityLog files";
                    LoggerProvider.Current.Log(message, true);

                }

            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
            }
        }

        /// <summary>
        /// This method returns true unless Delete is denied both for Authenticated Users and for the current user
        /// </summary>
        static bool CheckIfDeletePermissionNeedsToBeRemoved(string filePath)
        {
            // The first flag tracks Authenticated Users and the second the current user. The
            // method returns true unless both are cleared. For example, a Deny-Delete rule for
            // Authenticated Users alone clears only the first flag, so the result is true.
            bool permissionNeedsToBeUpdated1 = true;
            bool permissionNeedsToBeUpdated2 = true;
            IdentityReference authenticatedUsersId = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

            // Both explicit and inherited rules are read, with identities as SIDs. This lets the
            // Authenticated Users comparison work directly, while the current user is matched by
            // translating the SID to an account name.
            AuthorizationRuleCollection existingDirectorySecurity = Directory.GetAccessControl(filePath)
                .GetAccessRules(true, true, typeof(SecurityIdentifier));
            foreach (FileSystemAccessRule rule in existingDirectorySecurity)
            {
                // Tests the Delete bit in the mask, so a deny rule covering wider rights that
                // include Delete, such as FullControl, also matches.
                if ((rule.FileSystemRights & FileSystemRights.Delete) == FileSystemRights.Delete
                    && rule.AccessControlType == AccessControlType.Deny)
                {
                    if (rule.IdentityReference == authenticatedUsersId
                        || rule.IdentityReference.Translate(typeof(NTAccount)).Value == WindowsIdentity.GetCurrent().Name)
                    {
                        if (rule.IdentityReference == authenticatedUsersId)
                        {
                            permissionNeedsToBeUpdated1 = false;
                        }
                        else if (rule.IdentityReference.Translate(typeof(NTAccount)).Value == WindowsIdentity.GetCurrent().Name)
                        {
                            permissionNeedsToBeUpdated2 = false;
                        }
                    }

                    // break, since the rule has been evaluated.
                    if (permissionNeedsToBeUpdated1 == false && permissionNeedsToBeUpdated2 == false)
                        break;
                }

            }

            // Allow rules are never examined. Only the presence of the two deny rules decides the
            // result.
            return (permissionNeedsToBeUpdated1 || permissionNeedsToBeUpdated2);
        }

        /// <summary>
        /// OperationType is passed as the tool's only command-line argument. The tool is located
        /// relative to the application root path.
        /// </summary>
        public static void ExcecuteUpdateFilePermissionExe(int OperationType)
        {
            // Execute the UpdateFilePermission.exe
            string fileName = Path.Combine(MatrixApplication.RootPath, @"Applications\System\UpdateFilePermission.exe");
            var startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.FileName = fileName;
            startInfo.Arguments = OperationType.ToString(); // passing argument to started application
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    // Blocks until the tool exits, so successive calls never overlap.
                    process.WaitForExit();
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, for example when the executable cannot be
                // started. The caller continues either way.
                LoggerProvider.Current.Log(ex.StackTrace, false);
            }
        }
    }
}
