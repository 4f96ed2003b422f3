/*
 * Reads the unacknowledged-event supervision settings from WorkstationData: supervision is enabled
 * only when its flag is set and the timeout is above zero, and UnacknowledgedEventTimer reads
 * TimeOut as minutes.
 */
using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.Workstation.Commands
{
  internal class UnacknowledgedEventTimerConfiguration
  {
    public UnacknowledgedEventTimerConfiguration([NotNull] WorkstationData workstationData) => WorkstationData = workstationData;

    private WorkstationData WorkstationData { get; }

    public bool IsEnabled => WorkstationData.UnackSupervision && WorkstationData.UnacknowledgedEventTimeout > 0;

    public int TimeOut => WorkstationData.UnacknowledgedEventTimeout;

    public string Macro => WorkstationData.UnackMacro;
  }
}
