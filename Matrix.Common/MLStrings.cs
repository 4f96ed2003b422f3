namespace Matrix.Common
{
    /// <summary>
    /// The texts the programs show, in English. The source holds no string tables, so each text is
    /// given here as it reads; the programs add those they use.
    /// </summary>
    public static class MLStrings
    {
        // Certificate Manager
        public const string CertificateManager = "Certificate Manager";
        public const string CertificateFileExtensionName = "Certificate File";
        public const string CsrFileExtensionName = "Certificate Signing Request";
        public const string CSRGeneratedSuccessfully = "The certificate signing request was generated successfully.";
        public const string UnableToGenerateCSRFile = "Unable to generate the certificate signing request file.";
        public const string CertificateActivated = "The certificate was activated successfully.";
        public const string CertificateIsNotValid = "The certificate is not valid.";
        public const string NoCertificate = "No certificate is installed.";
        public const string SSLConfigDataNotAvailable = "The SSL configuration data is not available.";
        public const string InvalidCertificateFileForThisWorkstation = "The certificate file is not valid for this workstation.";
        public const string RegenerateCSRAndCertificate = "No pending certificate request was found. Generate a new certificate request and certificate.";
        public const string SelectValidCertificateFile = "Select a valid certificate file.";
        public const string UnableToInstallCertificate = "Unable to install the certificate.";
        public const string ShowMore = "Show more";
        public const string ReadLess = "Read less";

        // License Manager
        public const string SoftwareLicense = "Software License";
        public const string WorkstationIdLabel = "Workstation ID";
        public const string LicenseFileExtensionName = "License File";
        public const string CannotGenerateWorkstationID = "The workstation ID cannot be generated.";
        public const string CannotFindValidFeature = "No valid licensed feature was found.";
        public const string CheckSystemDateTimeSettings = "Check the system date and time settings.";
        public const string LicenseActivatedWithoutValidFeature = "The license was activated, but it holds no valid feature.";
        public const string USBLicenseMigration = "USB License Migration";
        public const string EnterMigrationCode = "Enter the migration code:";
        public const string MigrationHint = "The migration code comes with the license file.";
        public const string EnterValidMigrationCode = "Enter a valid migration code.";
    }
}
