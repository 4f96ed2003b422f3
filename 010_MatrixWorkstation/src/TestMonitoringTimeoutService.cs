/*
 * Runs two one-shot timers for a test monitoring session, using the end time from the
 * workstation's contact details. One fires a set number of minutes before the end time and posts a
 * warning advise event. The other fires at the end time; it raises
 * TestMonitoringSessionTimeOutEvent on the UI dispatcher and posts an expiry advise event, whose
 * text depends on PPCU mode. Timers start only through SetTestMonitoringTimeout. The constructor
 * also calls it whenever the workstation's timeout changes, after disposing the pending timers.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Timers;
    using System.Windows;

    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;

    internal sealed class TestMonitoringTimeoutService : IDisposable
    {
        public delegate void TestMonitoringSessionTimeOutEventDelegate();

        public event TestMonitoringSessionTimeOutEventDelegate TestMonitoringSessionTimeOutEvent;

        /// <summary>
        /// Minutes before the end time at which the warning fires; 20 unless changed.
        /// </summary>
        private int AdviseEventTime { get; set; } = 20;
        
        public TestMonitoringTimeoutService(DataModule data, AdviseEvents.IAdviseEventReporter adviseEventReporter)
        {
            this.Data = data;
            this.AdviseEventReporter = adviseEventReporter;

            // Listen to the event of change in profile 'Test Monitoring Tab Timeout' field through configuration pane
            // Reset timer and event advise time changes as per new timeout
            this.Data.WorkstationData.TestMonitoringTimeoutChanged += delegate
            {
                // The old timers are disposed first so they cannot fire after the new ones are set
                // up.
                this.TestMonitoringTimer?.Dispose();
                this.AdviseEventTimer?.Dispose();
                this.SetTestMonitoringTimeout();
            };
        }

        public AdviseEvents.IAdviseEventReporter AdviseEventReporter { get; }

        private DataModule Data { get; set; }

        private IDisposable TestMonitoringTimer
        {
            get;
            set;
        }

        private IDisposable AdviseEventTimer
        {
            get;
            set;
        }

        public void Dispose()
        {
            this.TestMonitoringTimer?.Dispose();
            this.AdviseEventTimer?.Dispose();
        }

        public void SetTestMonitoringTimeout()
        {
            // Without a contact number, no timers are started.
            if (Data.WorkstationData.TestMonitoringConfigContactDetails.ContactNo != null)
            {
                this.TestMonitoringTimer = this.StartTestMonitoringSession(Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime);
                this.AdviseEventTimer = this.StartAdviseEventSession(Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime);
            }             
        }

        /// <summary>
        /// Starts the timer that ends the test monitoring session.
        /// </summary>
        /// <param name="endTime">The end time of session.</param>
        private IDisposable StartTestMonitoringSession(DateTime endTime)
        {
            // The interval is the milliseconds from now to the end time; e.g. an end time 90
            // minutes ahead gives 5,400,000.
            double timeDiff = endTime.Subtract(DateTime.Now).TotalMilliseconds;

            if (timeDiff > 0)
            {
                Timer timer = new Timer();
                timer.Elapsed += this.OnTestMonitoringSessionTimeout;
                timer.Interval = timeDiff;
                // AutoReset false makes the timer fire once.
                timer.AutoReset = false;
                timer.Start();
                return timer;
            }

            // An end time already past starts no timer; Disposable.Empty still lets the caller
            // dispose the result in the same way.
            return Disposable.Empty;
        }

        private IDisposable StartAdviseEventSession(DateTime endTime)
        {
            // Show Advise event xx min before Session time out
            double timeDiff = endTime.AddMinutes(-this.AdviseEventTime).Subtract(DateTime.Now).TotalMilliseconds;

            if (timeDiff > 0)
            {
                Timer timer = new Timer();
                timer.Elapsed += this.OnAdviceEventSessionTimeout;
                timer.Interval = timeDiff;
                timer.AutoReset = false;
                timer.Start();
                return timer;
            }

            return Disposable.Empty;
        }

        /// <summary>
        /// This event is executed once the test monitoring session has expired. 
        /// Display message in warning event box.
        /// </summary>
        /// <param name="source">TestMonitoring timer</param>
        /// <param name="e">Time elapsed event argument</param>
        private void OnTestMonitoringSessionTimeout(object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread. The end time and a positive timeout are
            // checked again here, because the details may have changed since the timer started.
            if(Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime <= DateTime.Now && Data.WorkstationData.TestMonitoringConfigContactDetails.TimeOut > 0)
            {
               // Invoke runs the subscribers on the UI thread and blocks this timer thread until
               // they finish.
               Application.Current.Dispatcher.Invoke(() => { this.TestMonitoringSessionTimeOutEvent(); });
               // PPCU mode selects a different expiry message text.
               if (Data.SystemConfiguration.SystemMode == SystemModeEnum.PPCU)
               {
                    this.AdviseEventReporter.Add(new AdviseEvents.AdviseEvent(MLStrings.TestMonitoingSessionExpired_PPCU, MLStrings.TestMonitoring));
               }
               else
               {
                    this.AdviseEventReporter.Add(new AdviseEvents.AdviseEvent(MLStrings.TestMonitoingSessionExpired, MLStrings.TestMonitoring));
               }
            }
        }

        private void OnAdviceEventSessionTimeout(object source, ElapsedEventArgs e)
        {
            // Unlike the expiry handler, the warning is posted without checking the session
            // details again.
            this.AdviseEventReporter.Add(new AdviseEvents.AdviseEvent(MLStrings.TestMonitoingSessionExpires, MLStrings.TestMonitoring));
        }
    }
}
