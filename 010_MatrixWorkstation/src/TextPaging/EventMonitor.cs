/*
 * Turns event updates into text pages: each qualifying event is matched against the configured
 * pagers, formatted with each pager's output format and handed to the transport. Disposing the
 * returned subscription stops forwarding.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.TextPaging
{
    internal static class EventMonitor
    {
        public static IDisposable ForwardEvents(
            IObservable<EventUpdateEvent> eventUpdates,
            ITransport transport,
            IConfiguration configuration)
        {
            var formatter = new OutputFormatter();

            // IsEnabled is read per update, so configuration changes apply without resubscribing.
            // Take runs before the time and profile filters, so with a cap of 5 only the first
            // five enabled pagers are candidates, even if some are outside their hours. A null
            // profile key looks up id 0, and a missing profile lets every event through.
            return eventUpdates.Where(a => configuration.IsEnabled && IsTextPaged(a.Event)).Select(e => e.Event)
                    .Subscribe(
                        e =>
                            configuration.Pagers
                                .Where(pager => !pager.Disabled)
                                .Take(configuration.MaximumPagesPerEvent)
                                .Where(pager => pager.AllDay || DateTime.Now.IsTimeInRange(pager.StartTime, pager.EndTime))
                                .Where(
                                    pager =>
                                        configuration
                                            .GetMonitoringProfile(pager.MonitoringProfileKey ?? 0)
                                            ?.IsIncluded(e.StatusId, e.Network.Address, e.Node.Address) ?? true)
                                .ForEach(
                                    pager =>
                                    {
                                        IOutputFormat outputFormat = configuration.GetOutputFormat(pager.OutputFormatName);

                                        // A pager whose output format name resolves to nothing
                                        // gets no page.
                                        if (outputFormat != null)
                                        {
                                            transport.Send(
                                                pager.PhoneNumber,
                                                pager.Pin,
                                                formatter.Generate(new EventFieldReader(e, outputFormat), outputFormat));
                                        }
                                    }));
        }

        /// <summary>
        /// Pages only new, unacknowledged, undeleted off-normal events that are not advise,
        /// background or internal statuses, and skips events whose device address is the translated
        /// Pager name.
        /// </summary>
        private static bool IsTextPaged(this IEvent e)
        {
            return !e.IsClientAcknowledged && !e.IsExistingEvent && !e.IsDeleted && !e.IsAdvise && !e.IsBackground
                   && !e.StatusId.In(Status.InternalStatuses) && !e.IsNodeAcknowledged && e.IsOffnormal
                   && e.Device.Address != "Pager".Translate(3784);
        }
    }
}
