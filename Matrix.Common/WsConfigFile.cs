using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// The workstation's configuration file (WsConfig.dat), with its layout and monitoring settings:
    /// one key=value line for each property of WsConfig, under the property's name.
    /// </summary>
    public sealed class WsConfigFile
    {
        // The items of a list value are separated by tabs, as an operator response may hold commas.
        private const char ListSeparator = '\t';

        public WsConfigFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>A missing file, or a missing key, reads as the value that a new WsConfig has.</summary>
        public WsConfig Read()
        {
            var config = new WsConfig();
            using (var file = new KeyValueFile(FileName))
            {
                foreach (var property in typeof(WsConfig).GetProperties())
                {
                    var text = file.Get(property.Name, null);
                    if (text != null)
                        property.SetValue(config, Parse(property.PropertyType, text));
                }
            }
            return config;
        }

        public void Write(WsConfig config)
        {
            using (var file = new KeyValueFile(FileName))
            {
                foreach (var property in typeof(WsConfig).GetProperties())
                    file.Set(property.Name, Format(property.GetValue(config)));
                file.Save();
            }
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(List<int>))
                return text.Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(t => int.Parse(t, CultureInfo.InvariantCulture)).ToList();
            if (type == typeof(List<string>))
                return text.Length == 0 ? new List<string>() : text.Split(ListSeparator).ToList();
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum)
                return Enum.ToObject(type, int.Parse(text, CultureInfo.InvariantCulture));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case List<int> numbers:
                    return string.Join(ListSeparator.ToString(), numbers.Select(n => n.ToString(CultureInfo.InvariantCulture)));
                case List<string> texts:
                    return string.Join(ListSeparator.ToString(), texts);
                case DateTime time:
                    return time.ToString("o", CultureInfo.InvariantCulture);
                case Enum e:
                    return Convert.ToInt32(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// The workstation's settings. Version counts the upgrades of the file that have run.
    /// </summary>
    public sealed class WsConfig
    {
        public int Version { get; set; }

        // The new and acknowledged events panes need a width and a place for each of their 7 data columns: all shown, 150
        // pixels wide, in their order.
        public List<int> NewEventsColumnWidths { get; set; } = Enumerable.Repeat(150, 7).ToList();

        public List<int> NewEventsColumnOrders { get; set; } = Enumerable.Range(0, 7).ToList();

        public List<int> AcknowledgedEventsColumnWidths { get; set; } = Enumerable.Repeat(150, 7).ToList();

        public List<int> AcknowledgedEventsColumnOrders { get; set; } = Enumerable.Range(0, 7).ToList();

        // The walk test pane needs a width and a place for each of its 7 columns: all shown, 150 pixels wide, in their order.
        public List<int> WalkTestColumnWidths { get; set; } = Enumerable.Repeat(2250, 7).ToList();

        public List<int> WalkTestColumnOrders { get; set; } = Enumerable.Range(0, 7).ToList();

        public List<string> OperatorResponses { get; set; } = new List<string>();

        public int UnacknowledgedEventTimeout { get; set; }

        public int AutomaticPrintingMonitoringProfile { get; set; }

        public bool AutomaticPrintingPrintFloorplan { get; set; }

        public bool AutomaticPrintingPrintLinkedImage { get; set; }

        public int ActiveMonitoringProfile { get; set; }

        public int PageOrientation { get; set; }

        public int ReportPrinterPitch { get; set; }

        public DateTime LastHistoryBackup { get; set; }

        public bool CanSavePrinterToner { get; set; }

        public bool AutoActivateAfterAck { get; set; }

        public bool AutoNavigate { get; set; }

        public bool EmailNormalEvents { get; set; }

        public int InactiveTimeout { get; set; }

        public bool EnableEmailsPagers { get; set; }

        public HistoryBackupUnit HistoryBackupUnit { get; set; }

        public int HistoryBackupInterval { get; set; }

        public NetworkDisplay NetLabel { get; set; }

        public NodeDisplay NodeLabel { get; set; }

        public DeviceDisplay DeviceLabel { get; set; }

        public bool HasNavigationIconLabels { get; set; }

        public bool ShowBackgroundEventsOnNavigationIcon { get; set; }

        public bool ShowToolbarOnSchematic { get; set; }

        public bool ShowSmokeControlDeviceCountOnSchemetic { get; set; }

        public bool ShowSmokeControlDeviceModuleStatus { get; set; }

        public bool CanEnableControlButtonOnFan { get; set; }

        public bool CanEnableControlButtonOnDamper { get; set; }

        public bool ShowNormalIcons { get; set; }

        public bool SignOverride { get; set; }

        public bool UnackSupervision { get; set; }

        public string UnackMacro { get; set; } = string.Empty;

        public bool HistoryNoBackgroundEvents { get; set; }

        public bool IsNetLogicEnabled { get; set; }

        public bool BlockAcknowledge { get; set; }

        public bool UseNodeControl { get; set; }

        public bool AllowSCSAutoCommandDuringFire { get; set; }
    }

    /// <summary>The unit of the history backup interval.</summary>
    public enum HistoryBackupUnit
    {
        Days = 0,
        Month = 1
    }

    /// <summary>How networks, nodes and devices are named in the lists and on the icons.</summary>
    public sealed class DeviceLabelFormat
    {
        public DeviceLabelFormat(NetworkDisplay netLabel, NodeDisplay nodeLabel, DeviceDisplay deviceLabel)
        {
            NetLabel = netLabel;
            NodeLabel = nodeLabel;
            DeviceLabel = deviceLabel;
        }

        public NetworkDisplay NetLabel { get; }

        public NodeDisplay NodeLabel { get; }

        public DeviceDisplay DeviceLabel { get; }
    }
}
