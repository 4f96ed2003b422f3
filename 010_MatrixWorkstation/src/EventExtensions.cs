namespace Matrix.Workstation
{
    internal static class EventExtensions
    {
        /// <summary>
        /// The status followed by the event's description, as "Alarm - Smoke in lobby"; the status
        /// alone when the event has no description.
        /// </summary>
        public static string GetDetailedEventStatus(this IEvent e)
        {
            return string.IsNullOrWhiteSpace(e.EventDescription) ? e.Status : e.Status + " - " + e.EventDescription;
        }

        /// <summary>The status as the event lists show it, with the event's description (GetDetailedEventStatus).</summary>
        public static string ToDisplayString(this IEvent e) => e.GetDetailedEventStatus();
    }
}
