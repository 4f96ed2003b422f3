/*
 * Drives the print options dialog for the history list and starts either a preview or a real
 * print. Font, size and grid line choices live in static fields, so they carry over between
 * dialogs for the life of the process, while the all-columns choice resets with each instance.
 * Both paths get a printer from HistoryRecordPrinter.GetPrinter and build the document inside a
 * cancelable progress window from a snapshot of these options. They drop the result if building
 * returned null or was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.Views;
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels {
    internal sealed class PrintOptionsViewModel : BindableBase {
        public PrintOptionsViewModel(DialogService dialogService, HistoryDataAccessor db, SqlQueryCommand sql) {
            DialogService = dialogService;
            Db = db;
            Sql = sql;
            CancelCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
            PreviewCommand = new DelegateCommand(Preview);
            PrintCommand = new DelegateCommand(Print);

            // Only the first instance sets up the shared font list and the Arial default; later
            // instances keep the list and whichever font was last chosen. If Arial is not
            // installed the font starts as null.
            if (_fontFamilies == null) {
                _fontFamilies = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
                _font = FontFamilies.FirstOrDefault(f => f.Source == "Arial");
            }
        }

        public event EventHandler Exit;

        private DialogService DialogService { get; }

        private SqlQueryCommand Sql { get; }

        private HistoryDataAccessor Db { get; }

        private static FontFamily _font;

        private static int _fontSize = 12;

        private static bool _hasGridLines = false;
        private bool _isAllColumns = false;

        private static ICollection<FontFamily> _fontFamilies;

        public ICollection<FontFamily> FontFamilies => _fontFamilies;

        public FontFamily Font { get => _font; set => SetProperty(ref _font, value); }

        public int FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }

        public bool IsAllColumns { get => _isAllColumns; set => SetProperty(ref _isAllColumns, value); }

        public bool HasGridLines { get => _hasGridLines; set => SetProperty(ref _hasGridLines, value); }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand PreviewCommand { get; }

        public DelegateCommand PrintCommand { get; }

        private void Preview() {
            var printer = HistoryRecordPrinter.GetPrinter();
            if (printer == null) {
                return;
            }

            CancelableActionWindow.Show(
                "Generating document to print".Translate(0x2A18),
                "Printing...".Translate(0xB28),
                (token) => {
                    // Preview is capped at 100 pages, and the finished document is shown through
                    // the dialog service once the UI is idle.
                    var document = new HistoryRecordPrinter(Db, Sql).CreatePrintDocument(printer, GetPrintSettings(token, 100));
                    if (document != null && !token.IsCancellationRequested) {
                        Application.Current.InvokeUiIdle(() => DialogService.PreviewPrint(document.Source));
                    }
                }
            );
        }

        private void Print() {
            // Exit is raised before the printer dialog opens, unlike Preview, which leaves the
            // options open.
            Exit?.Invoke(this, EventArgs.Empty);

            var printer = HistoryRecordPrinter.GetPrinter();
            if (printer == null) {
                return;
            }

            CancelableActionWindow.Show(
                "Generating document to print".Translate(0x2A18),
                "Printing...".Translate(0xB28),
                (token) => {
                    // A real print has no page cap and is sent to the printer through the UI
                    // thread.
                    var document = new HistoryRecordPrinter(Db, Sql).CreatePrintDocument(printer, GetPrintSettings(token, int.MaxValue));
                    if (document != null && !token.IsCancellationRequested) {
                        Application.Current.InvokeUi(() => {
                            printer.Print(document, "Event History");
                        });
                    }
                }
            );
        }

        /// <summary>
        /// Captures the current options together with the progress window's token, so edits made
        /// afterwards do not reach a document already being built.
        /// </summary>
        private HistoryRecordPrinter.Settings GetPrintSettings(CancellationToken token, int maxPageCount) {
            return new HistoryRecordPrinter.Settings() {
                FontFamily = Font,
                FontSize = FontSize,
                AllColumns = IsAllColumns,
                HasGridLines = HasGridLines,
                CancelToken = token,
                MaxPageCount = maxPageCount
            };
        }
    }

}
