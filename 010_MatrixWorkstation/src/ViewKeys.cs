/*
 * Holds the string keys that name the workstation's views. Most keys are plain names. Three are
 * format strings whose numbered placeholders take parameters, with an underscore separating the
 * base name from them. GetKeyWithoutParameters recovers the base name by cutting at the first
 * underscore, so a base name must not contain one itself; none of the plain names here does.
 */
using System;

namespace Matrix.Workstation
{
    internal static class ViewKeys
    {
        internal const string NewEvents = "NewEvents";
        internal const string AcknowledgedEvents = "AcknowledgedEvents";
        internal const string EmergencyAudioGroups = "EmergencyAudioGroups";
        internal const string GeneralAudioGroups = "GeneralAudioGroups";
        internal const string Macros = "Macros";
        internal const string NavigationTree = "NavigationTree";
        internal const string Floorplan = "Floorplan";
        internal const string Overview = "Overview";
        internal const string Signs = "Signs";
        internal const string NetLogic = "NetLogic";
        internal const string ControlProfiles = "ControlProfiles";
        internal const string ClientDebugger = "ClientDebugger";
        internal const string DccNodeList = "DccNodeList";
        internal const string NfnExplorer = "NfnExplorer";
        internal const string AdviseEvents = "AdviseEvents";
        internal const string ArmedDisarmedEvents = "ArmedDisarmedEvents";
        internal const string AudiblesSilenced = "AudiblesSilenced";
        internal const string MonitoringProfiles = "MonitoringProfiles";
        internal const string SystemExplorer = "SystemExplorer";
        internal const string WalkTestEvents = "WalkTestEvents";
        internal const string Options = "Options";
        internal const string History = "History";
        internal const string SmokeControl = "SmokeControl";
        internal const string SmokeOperations = "SmokeOperations";
        /// <summary>
        /// Filled in with string.Format; for example, 5 gives IxdaRenExplorer_5, which reduces back
        /// to IxdaRenExplorer.
        /// </summary>
        internal const string IxdaRenExplorer = "IxdaRenExplorer_{0}";
        internal const string StatusClassEvents = "StatusClassEvents_{0}";
        /// <summary>
        /// Takes four parameters; any formatted result reduces to LinkedMedia.
        /// </summary>
        internal const string LinkedMedia = "LinkedMedia_{0}_{1}_{2}_{3}";
        internal const string TestMonitoring = "TestMonitoring";
        internal const string TestMonitorConfig = "TestMonitorConfig";
        internal const string SmokeControlDeviceStates = "SmokeControlDeviceStates";
        internal const string SecurityLog = "SecurityLog";

        /// <summary>
        /// Example: LinkedMedia_1_2_3_4 gives LinkedMedia, and Overview has no underscore, so it is
        /// returned unchanged; a null key throws NullReferenceException at Contains.
        /// </summary>
        public static string GetKeyWithoutParameters(string key)
        {
            if (!key.Contains("_"))
            {
                return key;
            }

            // Cuts at the first underscore, so only the base name is kept no matter how many
            // parameters follow.
            return key.Substring(0, key.IndexOf("_", StringComparison.Ordinal));
        }
    }
}
