/*
 * Builds a landscape print job from one or more event reports, giving each non-empty report its
 * own run of pages, each page with a header and page numbers restarting at 1. Print asks the user
 * for a printer, sizes a FixedDocument to the printable area and calls GeneratePage repeatedly.
 * The event index is passed by reference, so each call resumes where the previous page stopped.
 * GeneratePage stacks the header and the bordered event grids, measuring after each addition and
 * backing out the event that overflows. AddPage wraps each finished panel in a page of the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal sealed class EventListReportPrinter : IEventsReportPrinter
    {
        public void Print(params EventsReport[] reports)
        {
            // Nothing to print
            if (reports.All(report => report.Events.Count == 0))
            {
                return;
            }

            var printDlg = new PrintDialog();
            printDlg.PrintTicket.PageOrientation = PageOrientation.Landscape;
            if (printDlg.ShowDialog() == false)
            {
                return;
            }

            var doc = new FixedDocument();
            doc.DocumentPaginator.PageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight);

            PageImageableArea imageableArea = printDlg.PrintQueue.GetPrintCapabilities().PageImageableArea;
            // When the queue reports no imageable area, no pages are built and nothing is sent to
            // the printer.
            if (imageableArea != null)
            {
                // X is taken from the capability's height origin and Y from its width origin; the
                // extent below swaps its height and width the same way.
                var origin = new Point(imageableArea.OriginHeight, imageableArea.OriginWidth);

                var extent = new Size(imageableArea.ExtentHeight, imageableArea.ExtentWidth);

                foreach (var eventListReport in reports.Where(r => r.Events.Count > 0))
                {
                    // The loop body is empty because GeneratePage, in the condition, builds one
                    // page per call and returns false on the last one; pageNumber restarts at 1
                    // for each report while eventIndex walks through its events.
                    for (int pageNumber = 1, eventIndex = 0; GeneratePage(eventListReport, doc, extent, origin, pageNumber, ref eventIndex); pageNumber++)
                    {
                    }
                }

                printDlg.PrintDocument(doc.DocumentPaginator, "Workstation");
            }
        }

        /// <summary>
        /// Adds one page of the report starting at eventIndex and returns true while events remain.
        /// Example with three events that fit two to a page: the first call places events 0 and 1,
        /// event 2 overflows and is removed, and the call returns true with eventIndex 2. The
        /// second call places event 2, clears pageConsumed as the last event, and returns false. If
        /// the first event on a page overflows by itself, a header-only page is added and false is
        /// returned, so that report's later events get no pages.
        /// </summary>
        private static bool GeneratePage(EventsReport eventListReport, FixedDocument doc, Size extent, Point origin, int pageNumber, ref int eventIndex)
        {
            bool pageConsumed = true;
            // Turns true once an event is on this page, and decides whether an overflow continues
            // on a new page or stops.
            bool fitOnePerPage = false;

            StackPanel pageContent = new StackPanel() { Width = extent.Width,FlowDirection = TranslatorProvider.Current.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight };
            FixedPage.SetLeft(pageContent, origin.X);
            FixedPage.SetTop(pageContent, origin.Y);

            pageContent.Children.Add(GenerateHeader(eventListReport, pageNumber));

            while (eventIndex < eventListReport.Events.Count)
            {
                var eventElement = GenerateEvent(eventListReport.Events[eventIndex]);
                double contentHeight = 0;
                pageContent.Children.Add(eventElement);
                // Each pass lays out the whole panel again at the page extent so that ActualHeight
                // includes the newly added event.
                Size size = new Size(extent.Width, extent.Height);
                pageContent.Measure(size);
                pageContent.Arrange(new Rect(size));
                pageContent.UpdateLayout();
                // ActualHeight excludes margins, so the header's 12-unit bottom margin is not part
                // of this sum.
                foreach (FrameworkElement added in pageContent.Children)
                {
                    contentHeight += added.ActualHeight;
                }

                // Backup the element if it would force us onto another page.
                if (contentHeight > extent.Height)
                {
                    // eventIndex is not advanced, so the removed event opens the next page.
                    pageContent.Children.Remove(eventElement);
                    pageConsumed = fitOnePerPage;
                    break;
                }

                // If we're all out of events, say the page is empty so we're done.
                pageConsumed &= eventIndex < eventListReport.Events.Count - 1;

                // On the last event pageConsumed was cleared just above, so the while condition
                // now ends the page and the method returns false.
                eventIndex++;

                fitOnePerPage = true;
            }

            AddPage(doc, pageContent);

            return pageConsumed;
        }

        /// <summary>
        /// Renders one event as a grid with one auto-height row per property, the name in an
        /// auto-width column and the value filling the rest, inside a border that draws only a top
        /// line.
        /// </summary>
        private static FrameworkElement GenerateEvent(EventReport e)
        {
            var contentGrid = new Grid();
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            var row = 0;

            foreach (var property in e.Properties)
            {
                contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                TextBlock name = new TextBlock()
                {
                    Text = property.Name,
                    Margin = new Thickness(5, 0, 20, 0),
                    FontSize = 14,
                    FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                };

                Grid.SetRow(name, row);
                contentGrid.Children.Add(name);

                TextBlock value = new TextBlock()
                {
                    Text = property.Value,
                    FontSize = 14,
                    FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                };

                Grid.SetRow(value, row);
                Grid.SetColumn(value, 1);
                contentGrid.Children.Add(value);

                ++row;
            }

            Border eventElement = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                BorderBrush = new SolidColorBrush(Colors.Black),
                Padding = new Thickness(8),
                Child = contentGrid
            };

            return eventElement;
        }

        /// <summary>
        /// Wraps the header content in two 1-unit black borders with a 1-unit gap between them,
        /// forming a double frame, and leaves 12 units before the first event.
        /// </summary>
        private static FrameworkElement GenerateHeader(EventsReport eventListReport, int pageNumber)
        {
            var innerBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black),
                Padding = new Thickness(8),
                Child = GenerateHeaderContent(eventListReport, pageNumber)
            };

            var outerBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(1),
                Margin = new Thickness(0, 0, 0, 12),
                Child = innerBorder
            };

            return outerBorder;
        }

        /// <summary>
        /// Lays out a 60-unit-high grid of four equal columns. The date sits at the bottom of
        /// column 0 and the page number at the bottom of column 2. The title spans two columns at
        /// the top, columns 1 and 2 when centered, otherwise 0 and 1, above the date. Column 3
        /// stays empty.
        /// </summary>
        private static FrameworkElement GenerateHeaderContent(EventsReport eventListReport, int pageNumber)
        {
            var content = new Grid
            {
                Height = 60
            };

            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            var reportDateText = new TextBlock
            {
                Text = "Report Date: %1".Translate(8364, DateTime.Now.ToShortDateString()),
                VerticalAlignment = VerticalAlignment.Bottom,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            };

            content.Children.Add(reportDateText);

            var titleText = new TextBlock
            {
                Text = eventListReport.Title,
                VerticalAlignment = VerticalAlignment.Top,
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            };

            content.Children.Add(titleText);
            Grid.SetColumn(titleText, eventListReport.IsTitleCentered ? 1 : 0);
            Grid.SetColumnSpan(titleText, 2);

            var pageNumberText = new TextBlock
            {
                Text ="Page: %1".Translate(8365,pageNumber.ToString(CultureInfo.CurrentCulture)),
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = 14,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            };

            content.Children.Add(pageNumberText);
            Grid.SetColumn(pageNumberText, 2);

            return content;
        }

        /// <summary>
        /// PageContent takes its page through IAddChild, so the page is attached through the
        /// interface and then cast back for the document's page list.
        /// </summary>
        private static void AddPage(FixedDocument doc, StackPanel pageElementContainer)
        {
            var page = new FixedPage
            {
                Width = doc.DocumentPaginator.PageSize.Width,
                Height = doc.DocumentPaginator.PageSize.Height
            };

            page.Children.Add(pageElementContainer);

            IAddChild pageContent = new PageContent();
            pageContent.AddChild(page);

            doc.Pages.Add((PageContent)pageContent);
        }
    }
}
