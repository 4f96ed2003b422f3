/*
 * Prints one or more EventsReport objects, passed as a params array.
 */
using Matrix.Common;

namespace Matrix.Workstation
{
    internal interface IEventsReportPrinter
    {
        void Print(params EventsReport[] reports);
    }
}
