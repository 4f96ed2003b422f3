namespace Matrix.Workstation.Client;

using System;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;

/// <summary>
/// The default client print logger. This class subscribes to the events received on
/// <see cref="EventUpdateEvent"/> updates, filters them, formats each printable event
/// and passes it to the printer logger. The configuration controls monitoring profile
/// and output format selection.
/// </summary>
internal sealed class ClientPrintLogger : IDisposable
{
    public ClientPrintLogger(
        IEventAggregator eventAggregator,
        ClientPrintLoggerConfiguration configuration,
        IPrinterLogger printerLogger)
    {
        Configuration = configuration;
        PrinterLogger = printerLogger;

        EventAggregator = eventAggregator;
        EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(PrintEvent);
    }

    private IEventAggregator EventAggregator { get; }

    private IPrinterLogger PrinterLogger { get; }

    private ClientPrintLoggerConfiguration Configuration { get; }

    private IDisposable EventSubscription { get; }

    public void Dispose() => EventSubscription.Dispose();

    /// <summary>
    /// Determine the effective criteria for printing this event, the criteria is a combination
    /// of configuration and a predefined set of rules.
    /// </summary>
    /// <param name="e">The event to check.</param>
    /// <returns>True if the event should be printed.</returns>
    private bool IsEventPrinted(IEvent e)
    {
        // Determine if printing is enabled.
        if (!PrinterLogger.IsRunning)
        {
            return false;
        }

        // Advise events, background events, existing events and test monitored events are
        // not printed.
        //
        // If an event is not monitored it can still be printed, on purpose.
        //
        // Events with internal statuses should not be printed, except the ones returning to history.
        if (e.IsAdvise || e.IsBackground || e.IsExistingEvent || e.IsTestMonitored ||
            (e.StatusId.In(Status.InternalStatuses) && !e.StatusId.In(Status.MNResetToHistory, Status.ResetToHistory)))
        {
            return false;
        }

        // Check the monitoring profile for the node and the status of the event.
        if (!Configuration.IsNodePrinted(e.Network.Address, e.Node.Address) ||
            !Configuration.IsStatusPrinted(e.StatusId))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Print an event received from the event updates (<see cref="EventUpdateEvent"/>). The event is filtered
    /// according to the configuration, then formatted with the configured output format by the
    /// <see cref="PrinterTextOutputFormatter"/> and sent to the printer logger.
    /// </summary>
    /// <param name="e">The event to print.</param>
    private void PrintEvent(IEvent e)
    {
        if (!IsEventPrinted(e))
        {
            return;
        }

        var outputFormat = Configuration.OutputFormat;

        // When the printer has no output format that resolves, nothing is printed.
        if (outputFormat != null)
        {
            var reader = new EventFieldReader(e, outputFormat);
            var content = Configuration.TextOutputFormatter.Generate(reader, outputFormat);
            PrinterLogger.Print(content);
        }
    }
}
