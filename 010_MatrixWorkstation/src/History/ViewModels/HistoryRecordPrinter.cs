/*
 * Turns stored history records into a paginated print document and gets the printer to send it to.
 * GetPrinter shows the print dialog on the UI thread and wraps the chosen queue's page geometry in
 * a Printer. CreatePrintDocument picks the report columns from the column settings and loads a
 * data source through a page loader over the same accessor and query. It then hands the data
 * source to the report printer with the font settings and page geometry, and returns a paginator
 * that is null when building failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Common.Db;
using HistoryDB = Matrix.Common.Db.HistoryDB;
using ReportPrinter = Matrix.Workstation.History.HistoryRecordPrinter;

namespace Matrix.Workstation.History.ViewModels {
    internal sealed class HistoryRecordPrinter {

        public HistoryRecordPrinter(HistoryDataAccessor db, SqlQueryCommand sql) {
            Db = db;
            Sql = sql;
        }

        private HistoryDataAccessor Db { get; }

        private SqlQueryCommand Sql { get; }

        /// <summary>
        /// Builds the document in one pass: column choice, data load, then layout. Any exception,
        /// including one from the column map lookup, is logged and becomes a null result, so
        /// callers must check for null before printing or previewing.
        /// </summary>
        public DocumentPaginator CreatePrintDocument(Printer printer, Settings documentSettings) {
            try {
                // Maps each history table column id to the field name the report data source uses
                // for it; the comparison is ordinal, so ids must match exactly. A configured
                // column whose id has no entry here makes the lookup below throw, which ends in
                // the null return.
                var map = new Dictionary<string, string>(StringComparer.Ordinal) {
                    { HistoryDB.HistoryTable.Ack, "Acknowledged" },
                    { HistoryDB.HistoryTable.ActionDesc, "ActionDescription" },
                    { HistoryDB.HistoryTable.AnalogInfo, "AnalogInfo" },
                    { HistoryDB.HistoryTable.CardInfo, "CardInfo" },
                    { HistoryDB.HistoryTable.EventDesc, "EventDescription" },
                    { HistoryDB.HistoryTable.EventInfo, "EventStatus" },
                    { HistoryDB.HistoryTable.NetAlias, "NetworkAlias" },
                    { HistoryDB.HistoryTable.NodeAddr, "NodeAddress" },
                    { HistoryDB.HistoryTable.NodeAlias, "NodeAlias" },
                    { HistoryDB.HistoryTable.NodeType, "NodeType" },
                    { HistoryDB.HistoryTable.PointAddr, "DeviceAddress" },
                    { HistoryDB.HistoryTable.PointAlias, "DeviceAlias" },
                    { HistoryDB.HistoryTable.Screen, "Screen" },
                    { HistoryDB.HistoryTable.TimeLocal, "ActualTimeLocal" },
                    { HistoryDB.HistoryTable.ReceiveTime, "ReceivedTime" },
                    { HistoryDB.HistoryTable.TimeUtc, "ActualTimeUtc" },
                    { HistoryDB.HistoryTable.NetNum, "NetworkNumber" },
                    { HistoryDB.HistoryTable.SeqNum, "SequenceNumber" },
                    { HistoryDB.HistoryTable.PointType, "DeviceType" },
                    { HistoryDB.HistoryTable.PointDesc, "DeviceDescription" },
                    { HistoryDB.HistoryTable.StatusClass, "StatusClass" }
                };

                // Keeps the user's column order from Order; with AllColumns set every configured
                // column is printed, otherwise only visible ones. Each header is the column name
                // translated through its resource id.
                var columns = (from c in Db.ColumnSettings.OrderBy(c => c.Order)
                               where documentSettings.AllColumns || c.IsVisible
                               select new ReportPrinter.DataSource.ColumnDefinition(map[c.Id], c.Name.Translate(c.NameResourceId))).ToList();

                var pageLoader = new HistoryRecordPageLoader(Db, Sql);
                var dataSource = new ReportPrinter.DataSource(
                    "H I S T O R Y   R E P O R T".Translate(0xAED),
                    DateTime.Now,
                    columns,
                    pageLoader);
                // Records are loaded before the report printer is created, so layout works on a
                // filled data source.
                dataSource.Load();

                // Layout gets the font settings plus three pieces of page geometry: the dialog's
                // printable size and the imageable extent and origin.
                var printerManager = new ReportPrinter(
                    new ReportPrinter.Settings(
                        documentSettings.FontFamily,
                        documentSettings.FontSize,
                        documentSettings.HasGridLines,
                        printer.PrintableSize,
                        printer.Extent,
                        printer.Origin)
                );

                return printerManager.Print(dataSource, documentSettings.CancelToken, documentSettings.MaxPageCount);
            }
            catch (Exception ex) {
                LoggerProvider.Current.Log(ex);
            }

            return null;
        }

        public sealed class Printer {

            /// <summary>
            /// For landscape and reverse landscape tickets the imageable area's width and height
            /// values are swapped, so Origin and Extent line up with the rotated page; any other
            /// orientation takes them as given.
            /// </summary>
            public Printer(System.Windows.Controls.PrintDialog printDialog, System.Printing.PageImageableArea area) {
                PrintDialog = printDialog;
                PrintableSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                if (printDialog.PrintTicket.PageOrientation is System.Printing.PageOrientation.Landscape
                    || printDialog.PrintTicket.PageOrientation is System.Printing.PageOrientation.ReverseLandscape) {
                    Origin = new Point(area.OriginHeight, area.OriginWidth);
                    Extent = new Size(area.ExtentHeight, area.ExtentWidth);
                }
                else {
                    Origin = new Point(area.OriginWidth, area.OriginHeight);
                    Extent = new Size(area.ExtentWidth, area.ExtentHeight);
                }
            }

            private System.Windows.Controls.PrintDialog PrintDialog { get; }

            public Size PrintableSize { get; }

            public Size Extent { get; }

            public Point Origin { get; }

            public void Print(DocumentPaginator document, string documentName) {
                PrintDialog.PrintDocument(document, documentName);
            }
        }

        /// <summary>
        /// Runs the dialog through the application dispatcher with Invoke, so it can be called from
        /// any thread and blocks until the dialog closes. Returns null when the user cancels or the
        /// queue reports no imageable area.
        /// </summary>
        public static Printer GetPrinter() {
            Printer printer = null;

            Application.Current.Dispatcher.Invoke(() => {
                var printDialog = new System.Windows.Controls.PrintDialog();
                if (printDialog.ShowDialog().GetValueOrDefault()) {
                    var area = printDialog.PrintQueue.GetPrintCapabilities().PageImageableArea;
                    if (area != null) {
                        printer = new Printer(printDialog, area);
                    }
                }
            });

            return printer;
        }

        public sealed class Settings {
            public FontFamily FontFamily { get; set; }

            public float FontSize { get; set; }

            public bool HasGridLines { get; set; }
            public bool AllColumns { get; set; }
            public CancellationToken CancelToken { get; set; }
            /// <summary>
            /// Defaults to no practical limit; the preview path lowers it to 100 pages.
            /// </summary>
            public int MaxPageCount { get; set; } = int.MaxValue;
        }
    }
}
