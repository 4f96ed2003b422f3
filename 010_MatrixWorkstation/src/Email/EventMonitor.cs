/*
 * Forwards events by email. Each event update published on the aggregator passes the configuration
 * filter and IsEventEmailed, then fans out to the eligible recipients. The factory turns each
 * recipient into a message, and the transport receives every message that is not null.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Matrix.Workstation.Email
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal static class EventMonitor
    {
        /// <summary>
        /// Subscribes to event updates pushing the event to email recipients
        /// </summary>
        public static IDisposable ForwardEvents(IEventAggregator eventAggregator, ITransport transport, Configuration configuration, EmailMessageFactory emailMessageFactory)
        {
            return eventAggregator
                .GetEvent<EventUpdateEvent>()
                .Select(e => e.Event)
                .Where(e => configuration.IsNormalEventEmailed || e.IsOffnormal)
                .Where(e => e.IsEventEmailed())
                .Subscribe(e =>
                {
                    // Take caps recipients after disabled ones are dropped but before the
                    // time-window and profile checks. With a cap of 3 and five enabled addresses,
                    // only the first three are considered, even if some of them are outside their
                    // hours.
                    configuration.EmailAddresses
                        .Where(email => !email.Disabled)
                        .Take(configuration.MaximumEmailsPerEvent)
                        .Where(email => email.AllDay || System.DateTime.Now.IsTimeInRange(email.StartTime, email.EndTime))
                        .Where(email => configuration.GetMonitoringProfile(email.MonitoringProfileKey ?? 0)?
                            .IsIncluded(e.StatusId, e.Network.Address, e.Node.Address) ?? true)
                        .Select(email => emailMessageFactory.Create(email, e))
                        .Where(emailMessage => emailMessage != null)
                        .ForEach(transport.Send);
                });
        }

        public static bool IsEventEmailed(this IEvent e) => !e.IsClientAcknowledged &&
                                                            !e.IsExistingEvent &&
                                                            !e.IsDeleted &&
                                                            !e.IsAdvise &&
                                                            !e.IsBackground &&
                                                            !e.StatusId.In(Status.InternalStatuses);
    }
}
