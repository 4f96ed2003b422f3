/*
 * Converts advise events into printable event reports and into history database records. The
 * collection overload puts one per-event report under a translated title for each source item, in
 * source order.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation.AdviseEvents
{
    internal static class AdviseEventExtensions
    {
        public static EventsReport ToEventReport(this IEnumerable<AdviseEvent> source)
        {
            EventsReport eventsReport = new EventsReport("Advise Events".Translate());
            eventsReport.Events.AddRange(source.Select(ToEventReport));
            return eventsReport;
        }

        public static EventReport ToEventReport(this AdviseEvent source)
        {
            EventReport eventReport = new EventReport();
            // The time is turned into text using the current culture's date and time format.
            eventReport.AddProperty("Date/Time:".Translate(), source.DateTime.ToString((System.IFormatProvider)System.Globalization.CultureInfo.CurrentCulture));
            eventReport.AddProperty("Network:".Translate(), source.NetworkName);
            eventReport.AddProperty("Node:".Translate(), source.Device.Node);
            eventReport.AddProperty("Point:".Translate(), source.Device.Device);
            eventReport.AddProperty("Description:".Translate(), source.Description);
            return eventReport;
        }

        public static Matrix.Common.Db.HistoryRecord ToHistoryRecord(this AdviseEvent source)
        {
            // The event's local time fills the first two time slots and its UTC conversion fills
            // the third. The message, network, node and device values come from the event, and the
            // other slots get fixed placeholders.
            return new Matrix.Common.Db.HistoryRecord(source.DateTime, source.DateTime, source.DateTime.ToUniversalTime(), "Advise".Translate(), "Advise".Translate(), 
                source.Description, null, false, "N/A".Translate(), " ", source.Device.Network, source.NetworkName, source.Device.Node,
                source.Device.Node, "Node Not Defined", source.Device.Device, source.Device.Device, null,
                "Device Type Unavailable".Translate(), null,
                0);
        }
    }
}
