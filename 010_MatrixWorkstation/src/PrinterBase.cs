/*
 * Reports whether at least one printer is installed on this machine.
 */
using System.Drawing.Printing;

namespace Matrix.Workstation
{
    internal abstract class PrinterBase
    {
        public bool HasPrinter => PrinterSettings.InstalledPrinters.Count > 0;
    }
}
