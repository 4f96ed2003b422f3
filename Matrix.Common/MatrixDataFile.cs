/*
 * Keeps a system's display and behaviour options in a key=value file. Read builds a MatrixData
 * from the file's keys, each falling back to a built-in default, and Write stores all sixteen
 * properties back under the same key names and then saves. Numbers, colours and enums are written
 * as invariant-culture integers and the flag as 1 or 0, the forms that GetInt parses on the way
 * back in, so the numbers Write stores read back as the same values. Each call opens its own
 * KeyValueFile and disposes it before returning.
 */
using System.Globalization;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// The options of a system that are kept beside its database, one key=value line each.
    /// </summary>
    public sealed class MatrixData
    {
        public string SystemDescription { get; set; }

        /// <summary>
        /// Reads as SystemModeEnum.Auto when the key is missing or not a number.
        /// </summary>
        public SystemModeEnum SystemMode { get; set; }

        /// <summary>
        /// The time server that the panels are synchronised with.
        /// </summary>
        public string SntpIP { get; set; }

        /// <summary>
        /// Win32 colour values (0x00BBGGRR).
        /// </summary>
        public int FloorplanBackgroundColor { get; set; }

        public int FloorplanForegroundColor { get; set; }

        /// <summary>The zoom of the device icons on the floor plans, in percent.</summary>
        public int IconZoom { get; set; }

        public int NavigationAreaBorderColor { get; set; }

        public NavigationAreaDisplay NavigationAreaDisplay { get; set; }

        public NetworkDisplay IconNetworkDisplay { get; set; }

        public NodeDisplay IconNodeDisplay { get; set; }

        public DeviceDisplay IconDeviceDisplay { get; set; }

        public MassNotificationMode MassNotificationMode { get; set; }

        /// <summary>Whether the panels' descriptions of nodes and devices take the place of the stored ones.</summary>
        public bool UsePanelDescriptions { get; set; }

        /// <summary>The user security bits whose commands the operator confirms before they are sent.</summary>
        public int ConfirmedCommands { get; set; }

        public SmokeControlMode SmokeControlMode { get; set; }

        /// <summary>The seconds within which a smoke-control command must be verified.</summary>
        public int SmokeControlTimeout { get; set; }
    }

    /// <summary>
    /// Reads and writes the options file of one system, named by the path given at construction.
    /// </summary>
    public sealed class MatrixDataFile
    {
        /// <summary>
        /// Only keeps the path; the file is opened on each Read or Write, not here.
        /// </summary>
        public MatrixDataFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>
        /// A missing file or key reads as the default value.
        /// </summary>
        public MatrixData Read()
        {
            using (var file = new KeyValueFile(FileName))
            {
                // A key that is present but not an integer also reads as its default: with
                // "IconZoom=abc" IconZoom is 100. The defaults are a white floor-plan background
                // (0xFFFFFF, all three channels 255), black foreground and border, 100 percent
                // zoom, a 60 second smoke-control timeout, and 0 for the rest.
                return new MatrixData
                {
                    SystemDescription = file.Get("SystemDescription", string.Empty),
                    SystemMode = (SystemModeEnum)GetInt(file, "SystemMode", (int)SystemModeEnum.Auto),
                    SntpIP = file.Get("SntpIP", string.Empty),
                    FloorplanBackgroundColor = GetInt(file, "FloorplanBackgroundColor", 0xFFFFFF),
                    FloorplanForegroundColor = GetInt(file, "FloorplanForegroundColor", 0),
                    IconZoom = GetInt(file, "IconZoom", 100),
                    NavigationAreaBorderColor = GetInt(file, "NavigationAreaBorderColor", 0),
                    NavigationAreaDisplay = (NavigationAreaDisplay)GetInt(file, "NavigationAreaDisplay", 0),
                    IconNetworkDisplay = (NetworkDisplay)GetInt(file, "IconNetworkDisplay", 0),
                    IconNodeDisplay = (NodeDisplay)GetInt(file, "IconNodeDisplay", 0),
                    IconDeviceDisplay = (DeviceDisplay)GetInt(file, "IconDeviceDisplay", 0),
                    MassNotificationMode = (MassNotificationMode)GetInt(file, "MassNotificationMode", 0),
                    UsePanelDescriptions = GetInt(file, "UsePanelDescriptions", 0) != 0,
                    ConfirmedCommands = GetInt(file, "ConfirmedCommands", 0),
                    SmokeControlMode = (SmokeControlMode)GetInt(file, "SmokeControlMode", 0),
                    SmokeControlTimeout = GetInt(file, "SmokeControlTimeout", 60)
                };
            }
        }

        /// <summary>
        /// Sets every key from the given data, so each stored option is replaced by the current
        /// value.
        /// </summary>
        public void Write(MatrixData data)
        {
            using (var file = new KeyValueFile(FileName))
            {
                file.Set("SystemDescription", data.SystemDescription);
                file.Set("SystemMode", ((int)data.SystemMode).ToString(CultureInfo.InvariantCulture));
                file.Set("SntpIP", data.SntpIP);
                file.Set("FloorplanBackgroundColor", data.FloorplanBackgroundColor.ToString(CultureInfo.InvariantCulture));
                file.Set("FloorplanForegroundColor", data.FloorplanForegroundColor.ToString(CultureInfo.InvariantCulture));
                file.Set("IconZoom", data.IconZoom.ToString(CultureInfo.InvariantCulture));
                file.Set("NavigationAreaBorderColor", data.NavigationAreaBorderColor.ToString(CultureInfo.InvariantCulture));
                file.Set("NavigationAreaDisplay", ((int)data.NavigationAreaDisplay).ToString(CultureInfo.InvariantCulture));
                file.Set("IconNetworkDisplay", ((int)data.IconNetworkDisplay).ToString(CultureInfo.InvariantCulture));
                file.Set("IconNodeDisplay", ((int)data.IconNodeDisplay).ToString(CultureInfo.InvariantCulture));
                file.Set("IconDeviceDisplay", ((int)data.IconDeviceDisplay).ToString(CultureInfo.InvariantCulture));
                file.Set("MassNotificationMode", ((int)data.MassNotificationMode).ToString(CultureInfo.InvariantCulture));
                // Written as 1 or 0; Read takes any non-zero number as true, so a stored 2 also
                // reads as true.
                file.Set("UsePanelDescriptions", data.UsePanelDescriptions ? "1" : "0");
                file.Set("ConfirmedCommands", data.ConfirmedCommands.ToString(CultureInfo.InvariantCulture));
                file.Set("SmokeControlMode", ((int)data.SmokeControlMode).ToString(CultureInfo.InvariantCulture));
                file.Set("SmokeControlTimeout", data.SmokeControlTimeout.ToString(CultureInfo.InvariantCulture));
                // Saved once, after all sixteen keys are set.
                file.Save();
            }
        }

        /// <summary>
        /// Asks for the key with a null default, so a missing key gives null, TryParse fails and
        /// the caller's default comes back. NumberStyles.Integer lets a sign and surrounding spaces
        /// through: " -5 " gives -5, while "12.5" or "0x10" give the default.
        /// </summary>
        private static int GetInt(KeyValueFile file, string key, int defaultValue)
        {
            return int.TryParse(file.Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }
    }
}
