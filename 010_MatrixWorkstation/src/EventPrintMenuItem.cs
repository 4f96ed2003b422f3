/*
 * Offers a Print Events menu entry that splits the monitored events by client acknowledgement into
 * an unacknowledged and an acknowledged report and prints both, unacknowledged first. Each event
 * becomes four labeled rows through CreateEventReport. Visibility follows the current user's
 * local-control permission, set at construction and again on every user change.
 */
using System;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal sealed class EventPrintMenuItem : MenuItemViewModel
    {
        public EventPrintMenuItem(
            MainEventListService mainEventListService,
            EventListReportPrinter eventListReportPrinter,
            IUserLoginService userLoginService,
            WorkstationData workstationData) : base("Print Events".TranslateUi(4560))
        {
            MainEventListService = mainEventListService;
            EventListReportPrinter = eventListReportPrinter;
            UserLoginService = userLoginService;
            WorkstationData = workstationData;

            UserLoginService.UserChanged.Subscribe(_ =>
            {
                UpdateIsVisible();
            });

            UpdateIsVisible();
        }

        private MainEventListService MainEventListService { get; }

        private EventListReportPrinter EventListReportPrinter { get; }

        private IUserLoginService UserLoginService { get; }

        private WorkstationData WorkstationData { get; }

        protected override void Execute()
        {
            var unackedEventReport = new EventsReport("U N A C K E D   E V E N T   R E P O R T".Translate(1890)) { IsTitleCentered = true };
            // The two filters are complementary, so each monitored event lands in exactly one of
            // the two reports.
            MainEventListService.MonitoredEvents
                .Where(e => !e.IsClientAcknowledged)
                .Select(CreateEventReport)
                .ForEach(unackedEventReport.Events.Add);

            var ackedEventReport = new EventsReport("A C K E D   E V E N T   R E P O R T".Translate(465)) { IsTitleCentered = true };
            MainEventListService.MonitoredEvents
                .Where(e => e.IsClientAcknowledged)
                .Select(CreateEventReport)
                .ForEach(ackedEventReport.Events.Add);

            // The printer skips a report left empty, and when both are empty nothing prints and no
            // dialog appears.
            EventListReportPrinter.Print(unackedEventReport, ackedEventReport);
        }

        private void UpdateIsVisible()
        {
            IsVisible = UserLoginService.User.Permissions.HasLocalControl;
        }

        /// <summary>
        /// Rows come out in this order: point, description, status, date/time; the point joins the
        /// network name with the device label in the workstation's label format.
        /// </summary>
        private EventReport CreateEventReport(IEvent e)
        {
            var eventReport = new EventReport();

            eventReport.AddProperty(
                "Point:".Translate(6119),
                $"{e.Network.Name} {e.Device.ToString(WorkstationData.DeviceLabelFormat)}");

            eventReport.AddProperty(
                "Description:".Translate(6176),
                e.DeviceDescription.DefaultIfEmpty("None".Translate(2454)));

            // With a null or empty event description only the status is shown; otherwise both are
            // joined, so "Fault" and "Open circuit" give "Fault - Open circuit".
            eventReport.AddProperty(
                "Status:".Translate(4670),
                string.IsNullOrEmpty(e.EventDescription)
                    ? e.Status
                    : $"{e.Status} - {e.EventDescription}");

            eventReport.AddProperty(
                "Date/Time:".Translate(8450),
                e.Time.ToString(CultureInfo.CurrentCulture));

            return eventReport;
        }
    }
}
