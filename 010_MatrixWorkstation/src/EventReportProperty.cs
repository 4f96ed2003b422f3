/*
 * Name and value pair, fixed at construction, forming one printed row of an event report.
 */
namespace Matrix.Workstation
{
    internal sealed class EventReportProperty
    {
        public EventReportProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
