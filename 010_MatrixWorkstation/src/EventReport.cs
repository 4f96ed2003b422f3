/*
 * Holds one event's name and value rows for printing; AddProperty appends a row, and Properties
 * yields the rows in the order they were added.
 */
using System.Collections.Generic;

namespace Matrix.Workstation
{
    internal sealed class EventReport
    {
        private readonly List<EventReportProperty> _properties;

        public EventReport()
        {
            _properties = new List<EventReportProperty>();
        }

        public void AddProperty(string name, string value)
        {
            _properties.Add(new EventReportProperty(name, value));
        }

        public IEnumerable<EventReportProperty> Properties => _properties;
    }
}
