/*
 * Queues history text and prints it on a Windows printer from a one-second poll while printing is
 * enabled and the printer is installed. Print only enqueues. PrintQueue, called by the poll, opens
 * a "History" print job, prints queued lines until the queue is empty or the poll is cancelled,
 * then ends the job. ConfigurationChanged starts or stops the printer and poll as the enabled flag
 * changes.
 */
using System;
using System.Threading;
using Matrix.Common;

namespace Matrix.Workstation.History
{
    internal sealed class PrinterLogger : IDisposable, IPrinterLogger
    {
        public PrinterLogger(PrinterLoggerConfiguration configuration, PrinterLoggerQueue queue)
        {
            this.Configuration = configuration;
            this.Queue = queue;
            this.Configuration.ConfigurationChanged += this.OnConfigurationChanged;
            this.InitializePrinter();
        }

        private PrinterLoggerQueue Queue { get; }

        private PrinterLoggerConfiguration Configuration { get; }

        private WindowsPrinter Printer { get; set; }

        private IDisposable PrintPollingTask { get; set; }

        public bool IsRunning => this.Printer != null;

        public void Dispose()
        {
            this.DisablePrinting();
        }

        public void Print(string text)
        {
            // Text is queued whenever printing is enabled, even if the printer is not installed;
            // it stays queued until a poll drains it.
            if (this.Configuration.IsEnabled)
            {
                this.Queue.Enqueue(text);
            }
        }

        private void InitializePrinter()
        {
            if (this.Configuration.IsInstalled && this.Configuration.IsEnabled)
            {
                this.Printer = new WindowsPrinter(this.Configuration.PrinterName);
                this.PrintPollingTask = TaskHelpers.Poll(this.PrintQueue, 1000);
            }
        }

        private void DisablePrinting()
        {
            this.PrintPollingTask?.Dispose();
            this.PrintPollingTask = null;

            this.Printer?.Dispose();
            this.Printer = null;

            // The queue is cleared only when printing is disabled. Disposing while enabled leaves
            // pending text in the queue.
            if (!this.Configuration.IsEnabled)
            {
                this.Queue.Clear();
            }
        }

        private void PrintQueue(CancellationToken token)
        {
            this.Printer?.BeginPrint("History");

            // Cancellation is checked before each line; any lines not yet printed stay queued for
            // the next run.
            while (!token.IsCancellationRequested && this.Queue.TryDequeue(out var text))
            {
                this.Printer?.Print(text);
            }

            this.Printer?.EndPrint();
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            // If printing is enabled but the printer is not installed, InitializePrinter does
            // nothing and PrintPollingTask stays null, so the next change event tries again.
            if (this.PrintPollingTask == null && this.Configuration.IsEnabled)
            {
                this.InitializePrinter();
            }
            else if (this.PrintPollingTask != null && !this.Configuration.IsEnabled)
            {
                this.DisablePrinting();
            }
        }
    }
}
