using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.ViewModels;
using System.Globalization;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides support for automatically printing floorplans as events arrive.
    /// </summary>
    internal sealed class AutomaticPrintingService : IDisposable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="AutomaticPrintingService"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator to use to subscribe to events.</param>
        /// <param name="matrixDataCache">The matrix data cache to use to obtain <see cref="IIcon"/>s for printing.</param>
        /// <param name="fileSystem">The file system to use to open source data from.</param>
        /// <param name="workstationData">The <see cref="WorkstationData"/> to use to configure automatic printing.</param>
        /// <param name="adviseEventReporter">Used to report that no printer is available.</param>
        /// <param name="screenLinkPrinter">The ScreenLink Printer utility.</param>
        public AutomaticPrintingService(
            IEventAggregator eventAggregator,
            IMatrixDataCache matrixDataCache,
            IMatrixFileSystem fileSystem,
            WorkstationData workstationData,
            IAdviseEventReporter adviseEventReporter,
            ScreenLinkPrinter screenLinkPrinter)
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;
            FileSystem = fileSystem;
            WorkstationData = workstationData;
            AdviseEventReporter = adviseEventReporter;
            ScreenLinkPrinter = screenLinkPrinter;

            // Only reports a missing printer; the subscription is still made and printing is still
            // attempted.
            this.VerifyPrinter();

            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                                               .Select(e => e.Event)
                                               .Subscribe(OnEventUpdate);
            // LockObject is assigned after the subscription is made. An update delivered
            // synchronously during Subscribe would start threads before the lock object exists.
            LockObject = new object();
        }

        private object LockObject { get; }

        /// <summary>
        /// Gets the event aggregator to use to subscribe to events.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the matrix data cache to use to obtain <see cref="IIcon"/>s for printing.
        /// </summary>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// The ScreenLink Printer utility.
        /// </summary>
        private ScreenLinkPrinter ScreenLinkPrinter { get; }

        /// <summary>
        /// Gets the file system to use to open source data from.
        /// </summary>
        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        /// Gets the <see cref="WorkstationData"/> to use to configure automatic printing.
        /// </summary>
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// Gets the <see cref="IAdviseEventReporter"/> to use to report advise events for printing errors.
        /// </summary>
        private IAdviseEventReporter AdviseEventReporter { get; }

        /// <summary>
        /// Gets the <see cref="IDisposable">subscription</see> to the <see cref="IEventAggregator"/>'s <see cref="EventUpdateEvent"/>.
        /// </summary>
        private IDisposable EventSubscription { get; }

        /// <summary>
        /// Verifies that a printer is available.
        /// </summary>
        private void VerifyPrinter()
        {
            if (!this.ScreenLinkPrinter.HasPrinter)
            {
                if (this.WorkstationData.AutomaticPrintingPrintFloorplan || this.WorkstationData.AutomaticPrintingPrintLinkedImage)
                {
                    this.AdviseEventReporter.Add(new AdviseEvent("Automatic Printing requires a printer".Translate(10254), "Automatic Printing".Translate(10251), null));
                }
            }
        }

        /// <summary>
        /// Releases the services of this class.
        /// </summary>
        public void Dispose()
        {
            this.EventSubscription.Dispose();
        }

        /// <summary>
        /// Called when an event updates.
        /// </summary>
        /// <param name="e">The event that updated.</param>
        private void OnEventUpdate(IEvent e)
        {
            // Neither option is enabled, don't print anything
            if (!this.WorkstationData.AutomaticPrintingPrintFloorplan
                && !this.WorkstationData.AutomaticPrintingPrintLinkedImage)
            {
                return;
            }

            // Ignore non-alarm type events
            if (e.IsDeleted || !e.IsOffnormal || e.IsClientAcknowledged || e.IsNodeAcknowledged || e.IsExistingEvent || e.IsTestMonitored)
            {
                return;
            }

            // Ignore Background and Advise type events
            if (e.IsBackground || e.IsAdvise)
            {
                return;
            }

            // Obtain the monitoring profile involved
            var monitoringProfile = this.MatrixDataCache.GetMonitoringProfile(this.WorkstationData.AutomaticPrintingMonitoringProfile);

            // If the monitoring profile includes all, or specifically includes the status/address, then print it
            if (monitoringProfile?.IsIncluded(e.StatusId, e.Network.Address, e.Node.Address) != true)
            {
                return;
            }

            // If the device has no icons, it cannot be drawn on a screen, so return
            if (!e.Device.Icons.Any())
            {
                return;
            }

            // If the event has an internal status, don't print it
            if (e.StatusId.In(Status.InternalStatuses))
            {
                return;
            }

            // Obtain the screen the device is on
            var screen = e.Device.Icons.First().Screens.FirstOrDefault()?.Screen;
            if (screen == null)
            {
                return;
            }

            // Print Floorplan if enabled
            if (this.WorkstationData.AutomaticPrintingPrintFloorplan)
            {
                // Printing runs on a new STA thread because WPF elements, the dialog and the
                // temporary window require STA. A background thread does not keep the process
                // alive.
                var printThread = new Thread(() => this.PrintFloorplan(e, screen));
                printThread.SetApartmentState(ApartmentState.STA);
                printThread.IsBackground = true;
                printThread.Start();
            }

            // Print linked image if enabled
            if (this.WorkstationData.AutomaticPrintingPrintLinkedImage)
            {
                var printThread = new Thread(() => this.PrintScreenLink(e, screen));
                printThread.SetApartmentState(ApartmentState.STA);
                printThread.IsBackground = true;
                printThread.Start();
            }
        }

        /// <summary>
        /// Prints the floorplan with the current event's device.
        /// </summary>
        /// <param name="e">The event who's src screen should be printed.</param>
        /// <param name="screen">The screen to print.</param>
        private void PrintFloorplan(IEvent e, IScreen screen)
        {
            // Both print kinds share this lock, so floorplan and linked-image jobs run one at a
            // time.
            lock (LockObject)
            {
                var report = new AutomaticFloorplanReport
                {
                    Title = screen.Name,
                    DateTime = e.ReceivedTime,
                    BackgroundImagePath = string.IsNullOrEmpty(screen.BackgroundImage) ? null : this.FileSystem.LiveSystem.Backgrounds.GetFile(screen.BackgroundImage),
                    DrawingObjectPath = this.FileSystem.LiveSystem.BackgroundObjects.GetFile($"Screen{screen.Id.ToString(CultureInfo.InvariantCulture)}.draw"),
                    Event = e,
                    UseTonerSaver = this.WorkstationData.CanSavePrinterToner
                };

                var monitoringProfile = this.MatrixDataCache.GetMonitoringProfile(this.WorkstationData.AutomaticPrintingMonitoringProfile);
                // Adds at most one icon per device, coloured by the first off-normal, non-test
                // event that the profile includes.
                foreach (var icon in screen.Icons.Where(i => (i.Device?.EventCount ?? 0) > 0))
                {
                    foreach (var iEvent in icon.Device.Events.Where(deviceEvent=>deviceEvent.IsOffnormal&&!deviceEvent.IsTestMonitored))
                    {
                        // Unlike OnEventUpdate, a missing profile here includes the event, because
                        // of the ?? true.
                        if (monitoringProfile?.IsIncluded(iEvent.StatusId, iEvent.Network.Address, iEvent.Node.Address) ?? true)
                        {
                            // First throws if the icon has no location on this screen.
                            var iconLocation = icon.Screens.First(s => s.Screen.Id == screen.Id);
                            report.Icons.Add(
                                new AutomaticFloorplanReport.Icon
                                {
                                    Title = icon.Device.ToString(this.WorkstationData.DeviceLabelFormat),
                                    Rectangle = new System.Windows.Rect(iconLocation.X, iconLocation.Y, iconLocation.Width, iconLocation.Height),
                                    Color = iEvent.StatusClass?.Color ?? 0,
                                    IconImagePath = this.FileSystem.GetIconFileOrDefault(icon, iEvent)
                                });
                            break;
                        }
                    }
                }
                // Creates a new printer per job, so its layout state does not carry over between
                // jobs.
                var printer = new AutomaticFloorplanPrinter();
                printer.Print(report, this.WorkstationData.PageOrientation);
            }
        }

        /// <summary>
        /// Prints the screen's linked image.
        /// </summary>
        /// <param name="e">The event who's src screen linked image should be printed.</param>
        /// <param name="screen">The screen to print.</param>
        private void PrintScreenLink(IEvent e, IScreen screen)
        {
            lock (LockObject)
            {
                // A blank link or a file that does not exist is skipped silently.
                if (!string.IsNullOrWhiteSpace(screen.LinkedImage))
                {
                    var image = this.FileSystem.LiveSystem.Images.GetFile(screen.LinkedImage);
                    if (this.FileSystem.FileExists(image))
                    {
                        // A new instance is created here rather than using the injected
                        // ScreenLinkPrinter.
                        var linkPrinter = new ScreenLinkPrinter();
                        linkPrinter.Print(image, screen.Name, e.ReceivedTime);
                    }
                }
            }
        }
    }
}
