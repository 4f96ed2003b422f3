/*
 * Turns one event into the text of a single output-format field. GetValue switches on the
 * requested field and reads from the event and its device, node and network. It falls back to
 * addresses when descriptions are empty, and it returns an empty string for fields it does not
 * handle.
 */
using System;
using System.Globalization;

using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    internal sealed class EventFieldReader : ITextOutputFieldValueReader
    {
        public EventFieldReader(IEvent @event, IOutputFormat outputFormat)
        {
            Event = @event;
            OutputFormat = outputFormat;
        }

        private IEvent Event { get; }

        private IOutputFormat OutputFormat { get; }

        public string GetValue(OutputFormatFieldType field, bool abbreviate)
        {
            switch ((OutputFormatFieldType)field)
            {
                case OutputFormatFieldType.ActionDescription:
                    return Event.ActionDescription;

                case OutputFormatFieldType.Address:
                    // Uses the event's device description, or the device address when that
                    // description is empty.
                    return Event.DeviceDescription.DefaultIfEmpty(Event.Device.Address);

                case OutputFormatFieldType.Date:
                    return Event.Time.ToString(CultureInfo.CurrentCulture);

                case OutputFormatFieldType.CardTime:
                    return Event.CardTime.ToString(CultureInfo.CurrentCulture);

                case OutputFormatFieldType.CardAccessCode:
                    return (Event.CardFacilityCode);

                case OutputFormatFieldType.CardNumber:
                    // Non-positive card numbers give an empty string; other numbers are
                    // zero-padded to ten digits, so 42 becomes 0000000042.
                    return Event.CardNumber <= 0
                        ? string.Empty
                        : Event.CardNumber.ToString("0000000000", CultureInfo.InvariantCulture);

                case OutputFormatFieldType.DeviceType:
                    return Event.Device.DeviceType.Description.Translate(Event.Device.DeviceType.NumDescription);

                case OutputFormatFieldType.Point:
                    // Falls back from the point alias to the device description, and then to the
                    // device address.
                    return Event.Device.PointAlias.DefaultIfEmpty(Event.DeviceDescription.DefaultIfEmpty(Event.Device.Address));

                case OutputFormatFieldType.StatusClass:
                    // Looks up the output format's custom value for the off-normal status class
                    // id; an unmatched id yields an empty string.
                    return (OutputFormat.GetCustomValue(Event.OffnormalStatusClass.Id)?.Value ?? string.Empty);

                case OutputFormatFieldType.Node:
                    return Event.Node.Description.DefaultIfEmpty(Event.Node.Address);

                case OutputFormatFieldType.Network:
                    // Network addresses of 1 or below show the translated generic Network label
                    // instead of the network's name.
                    return Event.Network.Address <= 1
                        ? "Network".Translate(2456)
                        : Event.Network.Name;

                case OutputFormatFieldType.State:
                    // For an acknowledged, unreliable event with status Alarm and description
                    // Door, the result is the translated ACKed text with Alarm substituted. It is
                    // prefixed by * and followed by " - Door" unless abbreviation was requested.
                    string result = Event.Status;

                    if (Event.IsNodeAcknowledged || Event.IsClientAcknowledged)
                    {
                        result = "ACKed %1".Translate(8360, result);
                    }

                    if (!Event.IsReliable)
                    {
                        // The asterisk is inserted after the ACKed wrapping, so it prefixes the
                        // whole text.
                        result = result.Insert(0, "*");
                    }

                    // If the abbreviation was not requested by the caller AND
                    // the event has a description, append the event description.
                    if (!abbreviate && !string.IsNullOrWhiteSpace(Event.EventDescription))
                    {
                        result += " - " + Event.EventDescription;
                    }

                    return result;

                default:
                    return String.Empty;
            }
        }
    }
}
