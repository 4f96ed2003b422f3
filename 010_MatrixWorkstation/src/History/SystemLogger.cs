/*
 * Records software events by writing each HistoryRecord to the history writer and, when an output
 * format is configured, also printing it. The helper overloads only build a record with a
 * HistoryWriter factory method and pass it on with the device's node. The record overload then
 * decides whether the record is printed. A nested reader gives the text formatter each field value
 * of the record.
 */
namespace Matrix.Workstation.History {
    using System.Globalization;
    using Common;
    using Common.Db;
    using Workstation;
    using Workstation.Client;


    internal sealed class SystemLogger {
        public SystemLogger(HistoryWriter historyLogger, IPrinterLogger printer, ClientPrintLoggerConfiguration printConfiguration)
        {
            HistoryLogger = historyLogger;
            Printer = printer;
            PrintConfiguration = printConfiguration;
        }


        HistoryWriter HistoryLogger { get; }


        IPrinterLogger Printer { get; }


        ClientPrintLoggerConfiguration PrintConfiguration { get; }


        public void Log(string text, IDevice device = null)
        {
            HistoryRecord record = HistoryWriter.CreateSoftwareHistoryRecord(text, device);
            // A call without a device passes a null node. The printing check below always lets a
            // null node through.
            Log(record, device?.Node);
        }


        public void Log(string eventDesc, string actDesc)
        {
            HistoryRecord record = HistoryWriter.CreateSoftwareHistoryRecord(eventDesc, actDesc);
            Log(record);
        }


        /// <summary>
        /// The status defaults to a single space when the caller gives none.
        /// </summary>
        public void LogSmokeControl(string text, IDevice device = null, string status = " ")
        {
            HistoryRecord record = HistoryWriter.CreateSmokeControlHistoryRecord(text, device, status);
            Log(record, device?.Node);
        }


        /// <summary>
        /// The record is always written to history first. It is printed only when an output format
        /// exists and either there is no node or the configuration marks that node's network and
        /// address as printed.
        /// </summary>
        public void Log(HistoryRecord record, INode node = null)
        {
            HistoryLogger.Write(record);

            IOutputFormat outputFormat = PrintConfiguration.OutputFormat;
            if (outputFormat != null && (node == null || PrintConfiguration.IsNodePrinted(node.Network.Address, node.Address))) {
                Printer.Print(PrintConfiguration.TextOutputFormatter.Generate(new HistoryRecordFieldReader(record), outputFormat));
            }
        }




        /// <summary>
        /// Gives the text formatter the value of each output field from one record. Fields not
        /// handled by the switch return an empty string.
        /// </summary>
        sealed class HistoryRecordFieldReader : ITextOutputFieldValueReader {
            public HistoryRecordFieldReader(HistoryRecord historyRecord)
            {
                HistoryRecord = historyRecord;
            }


            HistoryRecord HistoryRecord { get; }


            public string GetValue(OutputFormatFieldType field, bool abbreviate)
            {
                switch (field) {

                    case OutputFormatFieldType.ActionDescription:
                        return HistoryRecord.ActionDescription;

                    case OutputFormatFieldType.DeviceDescription:
                        return HistoryRecord.DeviceDescription;

                    case OutputFormatFieldType.EventTime:
                        // Uses the local event time in the current culture, so printed times
                        // follow the machine's regional settings.
                        return HistoryRecord.ActualTimeLocal.ToString(CultureInfo.CurrentCulture);

                    case OutputFormatFieldType.DeviceType:
                        return HistoryRecord.DeviceType;

                    case OutputFormatFieldType.Node:
                        return HistoryRecord.NodeAlias;

                    case OutputFormatFieldType.Network:
                        return HistoryRecord.NetworkAlias;

                    case OutputFormatFieldType.Status: {
                            var status = HistoryRecord.EventStatus;
                            // The full form adds the description after the status. For example,
                            // status "Alarm" with description "Door open" gives "Alarm - Door
                            // open". In abbreviated form, or when the description is blank, only
                            // the status is returned.
                            if (!abbreviate && !string.IsNullOrWhiteSpace(HistoryRecord.EventDescription)) {
                                status += $" - {HistoryRecord.EventDescription}";
                            }
                            return status;
                        }
                }
                return string.Empty;
            }
        }
    }
}
