/*
 * Reports whether the event printer is enabled in WorkstationData and installed under the fixed
 * name "Local Event Printer". It re-raises WorkstationData.PrinterChanged as ConfigurationChanged.
 */
using System;
using System.Drawing.Printing;
using System.Linq;

namespace Matrix.Workstation.History
{
    internal sealed class PrinterLoggerConfiguration
    {
        public PrinterLoggerConfiguration(WorkstationData workstationData)
        {
            this.WorkstationData = workstationData;
            this.WorkstationData.PrinterChanged += this.OnPrinterChanged;
        }

        public event EventHandler ConfigurationChanged;

        private WorkstationData WorkstationData { get; }

        public string PrinterName => "Local Event Printer";

        /// <summary>
        /// A missing EventPrinter counts as disabled.
        /// </summary>
        public bool IsEnabled => !(this.WorkstationData.EventPrinter?.Disabled ?? true);

        /// <summary>
        /// Reads the installed-printer list every time this property is read; the name must match
        /// exactly.
        /// </summary>
        public bool IsInstalled => PrinterSettings.InstalledPrinters.Cast<string>().Any(printer => printer == this.PrinterName);

        private void OnPrinterChanged(object sender, EventArgs e)
        {
            this.ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
