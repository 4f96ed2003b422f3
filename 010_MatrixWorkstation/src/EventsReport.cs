/*
 * Titled group of event reports printed as one section; IsTitleCentered moves the title toward the
 * header's middle, and an empty Events list skips the section.
 */
using System.Collections.Generic;

namespace Matrix.Workstation
{
    internal sealed class EventsReport
    {
        public EventsReport(string title)
        {
            Title = title;
            Events = new List<EventReport>();
        }

        public string Title { get; }

        public bool IsTitleCentered { get; set; }

        public IList<EventReport> Events { get; }
    }
}
