/*
 * Holds the texts of the Certificate Manager, License Manager, Workstation and Configuration Tool
 * as public constants, grouped by the program or screen they belong to. Because they are const,
 * each value is copied into every assembly that uses it when that assembly is built. A changed
 * text therefore shows only after those assemblies are rebuilt. Some texts carry placeholders such
 * as %1, %2 or %BuildingName for a value put in when the text is shown. Others begin or end with a
 * space or colon so they join to another text.
 */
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
        /// <summary>
        /// These two name kinds of file, not extensions: neither text holds a dot or an extension.
        /// </summary>
        public const string CertificateFileExtensionName = "Certificate File";
        public const string CsrFileExtensionName = "Certificate Signing Request";
        /// <summary>
        /// The success and failure messages are full sentences ending in a full stop, so they can
        /// be shown on their own.
        /// </summary>
        public const string CSRGeneratedSuccessfully = "The certificate signing request was generated successfully.";
        public const string UnableToGenerateCSRFile = "Unable to generate the certificate signing request file.";
        public const string CertificateActivated = "The certificate was activated successfully.";
        public const string CertificateIsNotValid = "The certificate is not valid.";
        public const string NoCertificate = "No certificate is installed.";
        public const string SSLConfigDataNotAvailable = "The SSL configuration data is not available.";
        public const string InvalidCertificateFileForThisWorkstation = "The certificate file is not valid for this workstation.";
        /// <summary>
        /// Holds two sentences: the cause first, then what the user must do about it.
        /// </summary>
        public const string RegenerateCSRAndCertificate = "No pending certificate request was found. Generate a new certificate request and certificate.";
        public const string SelectValidCertificateFile = "Select a valid certificate file.";
        public const string UnableToInstallCertificate = "Unable to install the certificate.";
        /// <summary>
        /// ShowMore and ReadLess are separate constants with different verbs, so a toggle switching
        /// between them needs both kept in step.
        /// </summary>
        public const string ShowMore = "Show more";
        public const string ReadLess = "Read less";

        // License Manager
        public const string SoftwareLicense = "Software License";
        /// <summary>
        /// WorkstationIdLabel has no colon, unlike EnterMigrationCode below, which ends with one.
        /// </summary>
        public const string WorkstationIdLabel = "Workstation ID";
        public const string LicenseFileExtensionName = "License File";
        public const string CannotGenerateWorkstationID = "The workstation ID cannot be generated.";
        public const string CannotFindValidFeature = "No valid licensed feature was found.";
        public const string CheckSystemDateTimeSettings = "Check the system date and time settings.";
        public const string LicenseActivatedWithoutValidFeature = "The license was activated, but it holds no valid feature.";
        public const string USBLicenseMigration = "USB License Migration";
        /// <summary>
        /// Ends with a colon, so it reads as a prompt for an entry that follows.
        /// </summary>
        public const string EnterMigrationCode = "Enter the migration code:";
        public const string MigrationHint = "The migration code comes with the license file.";
        public const string EnterValidMigrationCode = "Enter a valid migration code.";

        // Workstation: test monitoring and monitoring profiles
        public const string TestMonitoingSessionExpired = "The test monitoring session has expired.";
        /// <summary>
        /// The _PPCU variant repeats the base text and adds the step for a PPCU, so editing one of
        /// the two does not change the other.
        /// </summary>
        public const string TestMonitoingSessionExpired_PPCU = "The test monitoring session has expired. Restore the PPCU to normal operation.";
        public const string TestMonitoingSessionExpires = "The test monitoring session expires soon.";
        public const string TestMonitoingNodeHasActiveEvent = "The node has active events in test monitoring.";
        public const string OneOrMoreNodesHaveActiveEvents = "One or more nodes have active events in test monitoring.";
        public const string TestMonitoringConfigurationUpdated = "The test monitoring configuration was updated.";
        public const string TestMonitoringConfigurationNotExistMessage = "Test monitoring is not active: no test monitoring configuration exists.";
        public const string TestMonitoringEvents = "Test Monitoring Events";
        /// <summary>
        /// %1 is a placeholder inside the text itself; anything showing it has to replace the sign,
        /// or "%1" appears as written.
        /// </summary>
        public const string ModifiedByUser = "Modified by %1";
        /// <summary>
        /// The Required texts are instructions for a field left empty; IncorrcetEmailAddress is for
        /// a field filled in wrongly.
        /// </summary>
        public const string NodeRequired = "Select at least one node.";
        public const string UserNameRequired = "Enter the user name.";
        public const string PhoneNoRequired = "Enter the phone number.";
        public const string EmailIdRequired = "Enter the e-mail address.";
        public const string IncorrcetEmailAddress = "The e-mail address is not valid.";
        public const string UserName = "User Name";
        public const string PhoneNumber = "Phone Number";
        public const string EmailId = "E-mail Address";
        public const string Description = "Description";
        public const string SessionTimeLabel = "Session Time";
        public const string PointLabel = "Point";
        public const string ClearEvents = "Clear Events";
        public const string ClearEventsMessage = "Clear all test monitoring events?";
        public const string MonitorInNewTab = "Monitor in New Tab";
        public const string CommonTabHeader = "Common";
        public const string ProfileActivationTitle = "Profile Activation";
        public const string ProhibitProfileSwitchingErrorMsg = "The monitoring profile cannot be switched now.";

        // Workstation: PC monitor
        public const string Warning = "Warning";
        /// <summary>
        /// All three refusals end with "while test monitoring is active", the condition under which
        /// each action is refused.
        /// </summary>
        public const string BackupProhibitedOnTestMonitoringActive = "System data can't be backed up while test monitoring is active.";
        public const string RestoreProhibitedOnTestMonitoringActive = "System data can't be restored while test monitoring is active.";
        public const string ExportToAllWSProhibitedOnTestMonitoringActive = "System data can't be exported to all workstations while test monitoring is active.";
        public const string ExportToAllWSConfirm = "Export the system data to all workstations?";

        // Configuration Tool: smoke control
        public const string AutoHeaderText = "Auto";
        /// <summary>
        /// DuplicatePointsNotAllowedMessage and Smokeoperation_SelectallPoints are validation texts
        /// for choosing smoke control points, one per row and none twice.
        /// </summary>
        public const string DuplicatePointsNotAllowedMessage = "A point cannot be chosen twice.";
        /// <summary>
        /// The parentheses set this entry apart from real names in a list.
        /// </summary>
        public const string NoneListItem = "(None)";
        public const string OffHeaderText = "Off";
        public const string OnHeaderText = "On";
        public const string Smokeoperation_SelectallPoints = "Select a point on every row.";
        /// <summary>
        /// Switch1HeaderText to Switch3HeaderText are numbered one by one, so a fourth switch would
        /// need a constant of its own.
        /// </summary>
        public const string Switch1HeaderText = "Switch 1";
        public const string Switch2HeaderText = "Switch 2";
        public const string Switch3HeaderText = "Switch 3";
        public const string WidgetTextRequired = "Every LED and button of every widget needs a text.";

        // Configuration Tool
        public const string BuildingSchematicContainsDevices = "The building schematic contains devices.";
        public const string CancelBuildingSchematics = "Cancel the changes to the building schematics?";
        /// <summary>
        /// Each CannotEdit text names the column kind that was there first and then the kind it
        /// cannot become.
        /// </summary>
        public const string CannotEditDamperToFan = "A damper column cannot be changed to a fan column.";
        public const string CannotEditFanToDamper = "A fan column cannot be changed to a damper column.";
        public const string CannotEditShaftToDamper = "A shaft column cannot be changed to a damper column.";
        public const string CannotEditShaftToFan = "A shaft column cannot be changed to a fan column.";
        public const string CannotEditStaicaseToDamper = "A staircase column cannot be changed to a damper column.";
        public const string CannotEditStaicaseToFan = "A staircase column cannot be changed to a fan column.";
        public const string ColumnContainDevice = "The column contains devices.";
        public const string CustomizeBuilding = "Customize Building";
        public const string CustomizeBuildingLayout = "Customize the building layout?";
        /// <summary>
        /// %1 marks where a name is put into the question.
        /// </summary>
        public const string DeleteSmokeoperation = "Delete the smoke control operations of %1?";
        /// <summary>
        /// Ends with a colon, so it reads complete only when more text follows it, such as the
        /// reason the file is refused.
        /// </summary>
        public const string DXFValidationMsg = "The DXF file is not supported:";
        public const string FileNotSupportedMsg = "File Not Supported";
        public const string FloorContainsDevices = "The floor contains devices.";
        public const string FloorCountValidation = "A building needs at least one floor or basement.";
        public const string FloorLabelCannotAdd = "A floor label column cannot be added.";
        public const string FloorLabelCannotRemove = "The last floor label column cannot be removed.";
        public const string FloorLabelRequired = "Every floor needs a floor label.";
        public const string Left = "Left";
        public const string LicenseRequired = "A license is required to run the Configuration Tool.";
        public const string LinkToOperation = "Link to Operation";
        /// <summary>
        /// The limits are spelled out in words (five, three), so they follow no number in code and
        /// must be edited by hand if a limit changes.
        /// </summary>
        public const string MaximumFiveColumnsAllowed = "At most five columns are allowed.";
        public const string MinimumThreeCoulumnRequired = "At least three columns are required.";
        public const string PleaseSelectColumn = "Please select a column.";
        public const string ProhibitActiveProfileDeletingValidationMessage = "The profile is in use by the active test monitoring and cannot be deleted.";
        public const string ProhibitActiveProfileEditingValidationMessage = "The profile is in use by the active test monitoring and cannot be edited.";
        public const string Right = "Right";
        public const string SecurityLogControlProfileWindowName = "Control Profiles";
        /// <summary>
        /// %1 marks where the added profile is named in these security log entries.
        /// </summary>
        public const string SecurityLogEntryForControlProfileAdded = "Control profile %1 added.";
        public const string SecurityLogEntryForMonitoringProfilesAdded = "Monitoring profile %1 added.";
        public const string SecurityLogMonitoringProfilesWindowName = "Monitoring Profiles";
        /// <summary>
        /// Uses the named placeholder %BuildingName instead of %1, so only that exact sign is the
        /// one to replace.
        /// </summary>
        public const string UniqueFloorLabelRequired = "The floor labels of building %BuildingName must be unique.";
        public const string UniqueNameRequired = "Every building needs a unique name.";

        // Workstation
        public const string SecurityLogMenuString = "Security Log";
        public const string EnterUserResponse = "Enter User Response";
        public const string SmokeControlDeviceStatus = "Smoke Control Device Status";
        public const string SmokeControlOperations = "Smoke Control Operations";
        public const string TestMonitoringFilterText = "Test Monitoring: ";
        public const string TestMonitoring = "Test Monitoring";
        public const string TestMonitoringConfiguration = "Test Monitoring Configuration";
        public const string NodeTroubleMessage = "The node is under test monitoring.";
        public const string NodeTroubleRestoredMessage = "The node is no longer under test monitoring.";
        public const string PCAGatewayNotSupportedVersion = "The PCA gateway version is not supported.";
        public const string LicenseNotAvailableTrouble = "The gateway license is not available.";
        public const string LicenseNotAvailableTroubleRestored = "The gateway license is available.";
        public const string PanelLicenseNotAvailableTrouble = "The panel license is not available.";
        public const string PanelLicenseNotAvailableTroubleRestore = "The panel license is available.";
        public const string PanelLicenseCountMissmatch = "The panel license count does not match the panels.";
        public const string PanelLicenseCountMissmatchRestore = "The panel license count matches the panels.";
        /// <summary>
        /// %1 is a count: with 3 the text reads "3 panels are not licensed."
        /// </summary>
        public const string PanelLicenseCountMissmatchActionDesc = "%1 panels are not licensed.";
        /// <summary>
        /// Each trouble text has a Restore or Restored counterpart that states the opposite
        /// condition.
        /// </summary>
        public const string PanelLicenseCountExpired = "Panel licenses have expired.";
        public const string PanelLicenseCountExpiredRestore = "No panel license has expired.";
        public const string PanelLicenseCountExpiredActionDesc = "%1 panel licenses have expired.";
        public const string PanelLicenseMismacthAndExpired = "The panel license count does not match the panels, and panel licenses have expired.";
        public const string PanelLicenseMismacthAndExpiredRestore = "The panel licenses match the panels and none has expired.";
        /// <summary>
        /// Two placeholders: %1 for the panels not licensed and %2 for the expired licenses, so
        /// with 2 and 3 it reads "2 panels are not licensed; 3 panel licenses have expired."
        /// </summary>
        public const string PanelLicenseMismacthAndExpiredActionDesc = "%1 panels are not licensed; %2 panel licenses have expired.";
        public const string OneTimeLicenseRequired = "A one-time software license is required.";
        public const string SubscriptionLicenseRequired = "A subscription software license is required.";
        public const string SoftwareLicenseExpired = "The software license has expired.";
        public const string SoftwareLicenseRenew = "The software license has expired: renew it.";
        public const string SoftwareLicenseNotValid = "The software license is not valid.";
        public const string SoftwareLicenseRestored = "The software license is valid.";
        public const string SmokeControlSchematics = "Smoke Control Schematics";
        /// <summary>
        /// With "Fan 1" for %1 and "On" for %2, the text reads "Fan 1 changed to On".
        /// </summary>
        public const string SmokeControlStatusChange = "%1 changed to %2";
        /// <summary>
        /// Ends with a colon and a space, so a device can be named right after it.
        /// </summary>
        public const string SmokeControlDeviceConfigTroubleText = "Smoke control device not configured: ";
        /// <summary>
        /// The single word "by" with no spaces, so whatever joins it to other text adds them.
        /// </summary>
        public const string ByUser = "by";
        /// <summary>
        /// Begins with a space so it can follow another text directly: "Trouble" plus Restored
        /// gives "Trouble Restored".
        /// </summary>
        public const string Restored = " Restored";
        /// <summary>
        /// Differs from Off only by its trailing space, which keeps the word apart from a text
        /// joined after it.
        /// </summary>
        public const string Off_ = "Off ";
        public const string Fan = "Fan";
        public const string Damper = "Damper";
        public const string Operation = "Operation";
        public const string Fault = "Fault";
        public const string SmokeControlActivate = "Smoke Control Activate";
        public const string SmokeControlDeactivate = "Smoke Control Deactivate";
        public const string AccessDenied = "Access Denied";
        public const string ControlRequired = "Control Required";
        public const string On = "On";
        public const string Off = "Off";
        public const string Open = "Open";
        public const string Close = "Close";
        public const string Normal = "Normal";
        public const string Active = "Active";
        public const string Trouble = "Trouble";
        public const string MultiStationSmokeControl = "Multi-Station Smoke Control";
        public const string LocalControlDeviceValidation = "Select the network, node and device of the local control device.";
        public const string LockoutDeviceRequiredValidation = "Select the network, node and device of every lockout device.";
        /// <summary>
        /// Ends with "by" and no space, so a name joined to it needs a space put between them.
        /// </summary>
        public const string SmokeControlLockoutMessage = "Smoke control is locked out by";
        public const string SmokeControl = "Smoke Control";
        public const string SaveKeyControlConfigurations = "Save changes to the smoke control key configurations?";
        /// <summary>
        /// These three explain why a logout or closing is held back while test monitoring runs.
        /// </summary>
        public const string TestMonitoringInProgressCannotLogoutOnUnackedTimeout = "Test monitoring is in progress: the user is not logged out on the unacknowledged event timeout.";
        public const string TestMonitoringInProgressCannotExit = "Test monitoring is in progress: the Workstation can't be closed.";
        public const string TestMonitoringInProgressCannotAutolLogout = "Test monitoring is in progress: the user is not logged out automatically.";
        public const string InvalidKey = "The hardware key does not allow this feature.";
        /// <summary>
        /// %1 is a number of seconds: with 30 the text reads "The application closes in 30
        /// seconds."
        /// </summary>
        public const string ApplicationClosureMessage = "The application closes in %1 seconds.";
        /// <summary>
        /// %1 marks the device in each of the three smoke control test messages.
        /// </summary>
        public const string SCSTestStarted = "Smoke control test started on device %1.";
        public const string SCSTestFailed = "Smoke control test failed on device %1.";
        public const string SCSTestSuccess = "Smoke control test succeeded on device %1.";
        /// <summary>
        /// %1 marks the user who exited.
        /// </summary>
        public const string UserExitingSoftwareLogMessage = "%1 exited the software.";
        /// <summary>
        /// A bare label with no full stop, unlike the message sentences above it.
        /// </summary>
        public const string Logout = "Logout";
    }
}
