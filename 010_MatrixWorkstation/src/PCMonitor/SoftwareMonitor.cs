/*
 * Watches UI responsiveness. One 10-second poll stamps pingTime whenever the UI thread reaches
 * idle. A second 10-second poll sets IsAudibleActive when the last stamp is more than 20 seconds
 * old. Disposing the result stops both polls in reverse order.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.Linq;
    using System.Windows;
    using Matrix.Common;
    using Matrix.Common.Ui;

    internal static class SoftwareMonitor
    {
        public static IDisposable Run(PCHealth  pcHealth)
        {
            pcHealth.IsAudibleActive = false;
            var pingTime = DateTime.Now;

            var subscriptions = new[]
            {
                TaskHelpers.Poll(() => System.Windows.Application.Current.InvokeUiIdle(() => pingTime = DateTime.Now), 10000),
                TaskHelpers.Poll(() => pcHealth.IsAudibleActive = (DateTime.Now - pingTime).TotalSeconds > 20, 10000),
            };

            return Disposable.Create(() => subscriptions.Reverse().ForEach(s => s.Dispose()));
        }
    }
}
