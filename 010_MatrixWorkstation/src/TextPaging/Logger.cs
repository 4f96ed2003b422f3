using Matrix.Common;
using Matrix.Workstation.AdviseEvents;

namespace Matrix.Workstation.TextPaging
{
    /// <summary> A logger. </summary>
    /// <seealso cref="T:Matrix.Workstation.TextPaging.ILogger"/>
    internal sealed class Logger : ILogger
    {
        /// <summary> Initializes a new instance of the <see cref="Logger" /> class. </summary>
        /// <param name="adviseEventReporter"> The advise event reporter. </param>
        public Logger(IAdviseEventReporter adviseEventReporter)
        {
            AdviseEventReporter = adviseEventReporter;
        }

        private IAdviseEventReporter AdviseEventReporter { get; }

        /// <inheritdoc />
        public void Log(string message)
        {
            // Pager messages appear as advise events with the translated pager device name, which
            // EventMonitor filters out.
            AdviseEventReporter.Add(new AdviseEvent(message, "Pager".Translate(3784)));
        }
    }
}
