/*
 * Answers the print logger's filtering questions from the workstation's event printer settings:
 * which output format to use, and whether a node or status passes the printer's monitoring
 * profile. The settings are read again on every call, so a changed printer or profile applies to
 * the next event.
 */
namespace Matrix.Workstation.Client;

using Matrix.Common;
using Matrix.Common.Db;

/// <summary>
/// Provide data from the active configuration that is used by the client event printer to determine
/// which events to print.
/// </summary>
internal sealed class ClientPrintLoggerConfiguration
{
    public TextOutputFormatter TextOutputFormatter { get; } = new PrinterTextOutputFormatter();

    public ClientPrintLoggerConfiguration(IMatrixDataCache matrixDataCache, WorkstationData workstationData)
    {
        MatrixDataCache = matrixDataCache;
        WorkstationData = workstationData;
    }

    private IMatrixDataCache MatrixDataCache { get; }

    private WorkstationData WorkstationData { get; }

    public IOutputFormat OutputFormat => WorkstationData.GetOutputFormat(WorkstationData.EventPrinter?.OutputFormatName);

    public bool IsNodePrinted(int network, string node)
    {
        // With no event printer configured, the profile is looked up with key 0.
        int profile = WorkstationData.EventPrinter?.MonitoringProfileKey ?? 0;
        var monitoringProfile = MatrixDataCache.GetMonitoringProfile(profile);

        // When no profile exists for the key, the node counts as printed, so a missing profile
        // filters nothing; IsStatusPrinted follows the same rule.
        return monitoringProfile?.IsIncluded(network, node) ?? true;
    }

    public bool IsStatusPrinted(int status)
    {
        int profile = WorkstationData.EventPrinter?.MonitoringProfileKey ?? 0;
        var monitoringProfile = MatrixDataCache.GetMonitoringProfile(profile);

        return monitoringProfile?.IsIncluded(status) ?? true;
    }
}
