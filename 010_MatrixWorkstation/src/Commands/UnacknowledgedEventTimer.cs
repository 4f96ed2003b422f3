/*
 * Watches for events that stay unacknowledged too long. CheckUnackedSupervision is polled through
 * TaskHelpers.Poll with 5000. It records when an unacknowledged event first appears and runs the
 * timeout action once the configured minutes have passed. Reset and the end of a timeout both
 * clear that start time, so the clock starts again on the next poll.
 */
using System;
using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.Workstation.Commands
{
  internal sealed class UnacknowledgedEventTimer : IDisposable
  {
    public UnacknowledgedEventTimer([NotNull] MainEventListService mainEvenListService, [NotNull] UnacknowledgedEventTimeOutAction timeOutAction,
                                    [NotNull] UnacknowledgedEventTimerConfiguration configuration)
    {
      MainEvenListService = mainEvenListService;
      TimeOutAction = timeOutAction;
      Configuration = configuration;
      UnackedSupervisionTask = TaskHelpers.Poll(CheckUnackedSupervision, 5000);
    }

    private MainEventListService MainEvenListService { get; }
    private UnacknowledgedEventTimerConfiguration Configuration { get; }
    private UnacknowledgedEventTimeOutAction TimeOutAction { get; }
    /// <summary>
    /// Holds the time the current unacknowledged period began, not an acknowledge time; null means
    /// no period is being timed.
    /// </summary>
    private DateTime? LastAcknowledge { get; set; }
    private IDisposable UnackedSupervisionTask { get; }

    public void Dispose() => UnackedSupervisionTask.Dispose();

    public void Reset() => LastAcknowledge = null;

    private void CheckUnackedSupervision()
    {
      if (Configuration.IsEnabled)
      {
        // When supervision is disabled, none of this runs and the stored start time is left as it
        // was.
        if (LastAcknowledge == null && MainEvenListService.HighestPriorityUnacknowledgedEvent != null)
          LastAcknowledge = DateTime.Now;

        else if (LastAcknowledge != null && MainEvenListService.HighestPriorityUnacknowledgedEvent == null)
          LastAcknowledge = null;

        if (LastAcknowledge != null)
        {
          var timePassedInMinutes = (DateTime.Now - (DateTime) LastAcknowledge).TotalMinutes;

          if (timePassedInMinutes >= Configuration.TimeOut)
          {
            TimeOutAction.Execute(Configuration);
            // Clearing here makes the action repeat every TimeOut minutes while events stay
            // unacknowledged. With TimeOut 5, it fires at the first poll at least 5 minutes after
            // the poll that saw the event, and the clock restarts on the following poll.
            LastAcknowledge = null;
          }
        }
      }
    }
  }
}
