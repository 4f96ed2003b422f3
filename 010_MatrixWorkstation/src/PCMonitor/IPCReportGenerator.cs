/*
 * Generates a report and returns it as a single string.
 */
namespace Matrix.Workstation.PCMonitor
{
    public interface IPCReportGenerator
    {
        string Generate();
    }
}
