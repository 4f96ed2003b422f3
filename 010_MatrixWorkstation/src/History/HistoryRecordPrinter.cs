using Matrix.Common;
using Matrix.Common.Db;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Matrix.Workstation.History
{
    internal sealed class HistoryRecordPrinter
    {
        public HistoryRecordPrinter(Settings settings)
        {
            PrintSettings = settings;
        }

        private Settings PrintSettings { get; }

        public DocumentPaginator Print(DataSource dataSource, CancellationToken token, int maxPageCount)
        {
            FixedDocument doc = null;

            // Ensure that the custom document is created on the main thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                doc = new FixedDocument();
                doc.DocumentPaginator.PageSize = PrintSettings.PageSize;
            });

            // Row and column indexes start at zero, and the first page is numbered page 1, part 1.
            // The loop stops when cancelled, when GeneratePage returns null after the last record,
            // or once the page number passes maxPageCount, so no page numbered higher than
            // maxPageCount is ever built.
            var nextPageSettings = new PageSettings(1, 1, 0, 0);
            while (!token.IsCancellationRequested && nextPageSettings.PageNumber <= maxPageCount)
            {
                // The page is built on the UI thread when it goes idle, while this thread blocks
                // until the handle is set. Building one page per dispatch lets the UI keep
                // responding between pages.
                var waitHandle = new System.Threading.ManualResetEvent(false);
                Application.Current.InvokeUiIdle(() =>
                {
                    nextPageSettings = GeneratePage(doc, dataSource, nextPageSettings, waitHandle);
                });
                waitHandle.WaitOne();
                if (nextPageSettings == null)
                {
                    break;
                }
            }

            return doc.DocumentPaginator;
        }

        /// <summary>
        /// The handle is set in a finally block so that Print never blocks for good, even when
        /// building a page throws.
        /// </summary>
        private PageSettings GeneratePage(FixedDocument doc, DataSource dataSource, PageSettings pageSettings, System.Threading.EventWaitHandle waitHandle)
        {
            try
            {
                return GeneratePage2(doc, dataSource, pageSettings);
            }
            finally
            {
                waitHandle.Set();
            }
        }

        /// <summary>
        /// Builds one printed page from pageSettings and returns where the next page starts, or
        /// null after the last record. Rows are sized only while the first column of the page is
        /// being filled. Later columns reuse those rows and are then checked against the page
        /// width.
        /// </summary>
        private PageSettings GeneratePage2(FixedDocument doc, DataSource dataSource, PageSettings pageSettings)
        {
            var pageElementContainer = CreatePageContentContainer(PrintSettings.Extent.Width, PrintSettings.Origin);
            var header = GenerateHeader(dataSource, pageSettings);
            pageElementContainer.Children.Add(header);

            var grid = new Grid();
            pageElementContainer.Children.Add(grid);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var gridColumnIndex = 0;

            // This starts at the last record and is lowered to the last row that fits the page
            // height. The index of the next page's first row is derived from it.
            var lastRecordIndex = dataSource.Count - 1;

            // For each column until we reach the page's horizontal limit in the FixedDocument.
            for (
                var dataSourceColumnIndex = pageSettings.DataSourceColumnIndex;
                dataSourceColumnIndex < dataSource.Columns.Count;
                dataSourceColumnIndex += 1, gridColumnIndex += 1)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var columnDefinition = dataSource.Columns[dataSourceColumnIndex];
                SetCellValue(grid, columnDefinition.HeaderText, gridColumnIndex, 0);

                var rowIndex = 1;

                for (
                    var dataSourceRowIndex = pageSettings.DataSourceRowIndex;
                    dataSourceRowIndex <= lastRecordIndex;
                    dataSourceRowIndex += 1, rowIndex += 1)
                {
                    // Row definitions are added only while the first column of this page is
                    // filled, since every later column shares the same rows.
                    if (pageSettings.DataSourceColumnIndex == dataSourceColumnIndex) // first time for this page (for loop over all columns)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    // Cell values are read by reflection on the record's runtime type. If the
                    // record has no such property, the cell stays empty instead of throwing.
                    var recordType = dataSource.GetRecord(dataSourceRowIndex).GetType();
                    var propertyInfo = recordType.GetProperty(columnDefinition.PropertyName);
                    var value = propertyInfo?.GetValue(dataSource.GetRecord(dataSourceRowIndex));

                    SetCellValue(grid, value?.ToString(), gridColumnIndex, rowIndex);

                    // check whether the height of the regenerated container is larger than the height of the page.
                    if (pageSettings.DataSourceColumnIndex == dataSourceColumnIndex)
                    {
                        var containerSize = GetSize(pageElementContainer, PrintSettings.Extent);
                        if (containerSize.Height > PrintSettings.Extent.Height)
                        {
                            lastRecordIndex = dataSourceRowIndex;
                            // The row that overflowed is hidden only when it is not the page's
                            // first row. A single row taller than the page is still kept, so each
                            // page shows at least one record and the loop keeps moving forward.
                            if (dataSourceRowIndex > pageSettings.DataSourceRowIndex)
                            {
                                // remove last row definition - there is no need for that now.
                                grid.RowDefinitions.RemoveAt(rowIndex);

                                // remove the elements that are placed in the current row
                                foreach (UIElement uiElement in grid.Children)
                                {
                                    if (Grid.GetRow(uiElement) == rowIndex)
                                    {
                                        uiElement.Visibility = Visibility.Collapsed;
                                    }
                                }

                                // The hidden row goes to the next page. For example, rows 100 to
                                // 140 fit, and row 141 overflows. lastRecordIndex becomes 140, and
                                // the next page starts at row 141.
                                lastRecordIndex--;

                            }

                            // if we are in the last column - we must generate a page or return if this is all
                            if (dataSourceColumnIndex < dataSource.Columns.Count - 1)
                            {
                                break;
                            }

                            AddPage(doc, pageElementContainer);

                            // Moving down to the next band of rows resets the part to 1 and the
                            // column to 0, so the next rows start again from the first column.
                            return lastRecordIndex == dataSource.Count - 1 ? null : new PageSettings(
                                pageSettings.PageNumber + 1, 1, lastRecordIndex + 1, 0);
                        }
                    }
                }

                // check whether the width of the regenerated container is larger than the width of the page.
                var containerSize2 = GetSize(pageElementContainer, PrintSettings.Extent);
                if (containerSize2.Width > PrintSettings.Extent.Width)
                {
                    // The container is too wide
                    // In that case, we have 2 special cases:
                    if (pageSettings.DataSourceColumnIndex != dataSourceColumnIndex)
                        // this happens when the problem occurred with the second column. If this happens at the first column, then we currently don't have any other solution for case that a single column is too wide...
                    {
                        // remove last column definition - there is no need for that now.
                        grid.ColumnDefinitions.RemoveAt(gridColumnIndex);

                        // remove the elements that are placed in the current column
                        foreach (UIElement uiElement in grid.Children)
                        {
                            if (Grid.GetColumn(uiElement) == gridColumnIndex)
                            {
                                uiElement.Visibility = Visibility.Collapsed;
                            }
                        }

                        AddPage(doc, pageElementContainer);

                        return new PageSettings(
                            pageSecondaryNumber: pageSettings.PageSecondaryNumber + 1,
                            pageNumber: pageSettings.PageNumber,
                            dataSourceRowIndex: pageSettings.DataSourceRowIndex,
                            dataSourceColumnIndex: dataSourceColumnIndex);
                    }

                    // If we know that the first column is too wide - that is the special case. we need to add a page,
                    // and to continue next with the second column. The first column will not be displayed in this page at all.
                    
                    AddPage(doc, pageElementContainer);
                    
                    if (dataSourceColumnIndex >= dataSource.Columns.Count - 1)
                    {
                        return lastRecordIndex == dataSource.Count - 1 ? null : new PageSettings(
                            pageSettings.PageNumber + 1, 1, lastRecordIndex + 1, 0);
                    }
                    
                    return new PageSettings(
                        dataSourceColumnIndex: dataSourceColumnIndex + 1,
                        pageSecondaryNumber: pageSettings.PageSecondaryNumber + 1,
                        pageNumber: pageSettings.PageNumber,
                        dataSourceRowIndex: pageSettings.DataSourceRowIndex);
                }

                // this is the last column, so any record that is printed, even if some of its fields are cut since the paper is too short - then return a new page
                if (dataSourceColumnIndex >= dataSource.Columns.Count - 1)
                {
                    AddPage(doc, pageElementContainer);

                    return lastRecordIndex == dataSource.Count - 1 ? null : new PageSettings(
                            pageSettings.PageNumber + 1, 1, lastRecordIndex + 1, 0);
                }
            }

            // Should be unreachable
            return null;
        }

        private static StackPanel CreatePageContentContainer(double width, Point origin)
        {
            var stackPanel = new StackPanel { Width = width };
            stackPanel.FlowDirection = TranslatorProvider.Current.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            FixedPage.SetLeft(stackPanel, origin.X);
            FixedPage.SetTop(stackPanel, origin.Y);

            return stackPanel;
        }

        /// <summary>
        /// The panel is measured and arranged against the printable extent so that the ActualHeight
        /// and ActualWidth of its children are current before they are summed.
        /// </summary>
        private static Size GetSize(Panel stackPanel, Size extent)
        {
            double height = 0;
            double maxFixedWidth = 0;

            // Ensure that size calculations exclude margins - by invoking Measure.
            stackPanel.Measure(extent);
            stackPanel.Arrange(new Rect(extent));
            stackPanel.UpdateLayout();

            // Iterate over all elements and aggregate their total height and maximum width
            // using the elements' actual size (not actual width) because we are using that
            // size in Grid.RowDefinition and Grid.ColumnDefinition instances.
            foreach (FrameworkElement item in stackPanel.Children)
            {
                height += item.ActualHeight;
                maxFixedWidth = Math.Max(maxFixedWidth, item.ActualWidth);
            }

            // The actual content has a border + padding and its margins should be accounted for.
            // by adding the size of its first canvas row (which is the header).
            if (stackPanel.Children.Count > 0)
            {
                // Half the header's height is added as a safety margin for the header border,
                // padding and margins. This makes the height check cut rows a little earlier than
                // the exact fit.
                height += ((FrameworkElement) stackPanel.Children[0]).ActualHeight / 2;
            }

            return new Size(maxFixedWidth, height);
        }

        private FrameworkElement GenerateHeader(DataSource dataSource, PageSettings pageSettings)
        {
            return new Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(8),
                Margin = new Thickness(0,0,0,12),
                Child = GenerateHeaderContent(dataSource, pageSettings)
            };
        }

        private FrameworkElement GenerateHeaderContent(DataSource dataSource, PageSettings pageSettings)
        {
            var dockPanel = new DockPanel
            {
                LastChildFill = false
            };

            var titleTextBlock = new TextBlock
            {
                Text = dataSource.Title,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = PrintSettings.FontSize,
                FontFamily = PrintSettings.FontFamily,
                Margin = new Thickness(3)
            };

            dockPanel.Children.Add(titleTextBlock);
            DockPanel.SetDock(titleTextBlock, Dock.Top);

            var datetimeTextBlock = new TextBlock
            {
                Text = TranslatorExtensions.Translate("Report Date: %1", 8364, dataSource.Time.ToShortDateString()),
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = PrintSettings.FontSize,
                FontFamily = PrintSettings.FontFamily,
                Margin = new Thickness(3)
            };
            DockPanel.SetDock(datetimeTextBlock, Dock.Left);
            dockPanel.Children.Add(datetimeTextBlock);

            var pageTextBlock = new TextBlock
            {
                Text = $"{TranslatorExtensions.Translate("Page: %1", 8365, pageSettings.PageNumber.ToString(System.Globalization.CultureInfo.CurrentCulture))}, {TranslatorExtensions.Translate("Part", 9884)}: {pageSettings.PageSecondaryNumber}",
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,

                FontSize = PrintSettings.FontSize,
                FontFamily = PrintSettings.FontFamily,
                Margin = new Thickness(3)
            };

            dockPanel.Children.Add(pageTextBlock);
            DockPanel.SetDock(pageTextBlock, Dock.Right);

            return dockPanel;
        }

        /// <summary>
        /// The container becomes the child of a new FixedPage, so it must not be reused after this
        /// call.
        /// </summary>
        private static void AddPage(FixedDocument doc, StackPanel pageElementContainer)
        {
            var fixedPage = new FixedPage
            {
                Width = doc.DocumentPaginator.PageSize.Width,
                Height = doc.DocumentPaginator.PageSize.Height
            };
            fixedPage.Children.Add(pageElementContainer);
            IAddChild pageContent = new PageContent();
            pageContent.AddChild(fixedPage);
            doc.Pages.Add((PageContent) pageContent);
        }

        /// <summary>
        /// Each cell is a TextBlock that trims with an ellipsis. With grid lines, every cell gets a
        /// thin border. Without them, only header cells in row 0 get a bottom line.
        /// </summary>
        private void SetCellValue(Panel grid, string value, int columnIndex, int rowIndex)
        {
            var textBox = new TextBlock
            {
                Text = value,
                TextTrimming = TextTrimming.CharacterEllipsis,
                FontFamily = PrintSettings.FontFamily,
                FontSize = PrintSettings.FontSize,
                Margin = new Thickness(PrintSettings.HasGridLines ? 5 : 0, 0, 5, 0)
            };

            if (PrintSettings.HasGridLines)
            {
                var border = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0.3),
                    Child = textBox
                };

                border.SetValue(Grid.RowProperty, rowIndex);
                border.SetValue(Grid.ColumnProperty, columnIndex);
                grid.Children.Add(border);
            }
            else if (rowIndex == 0)
            {
                // only bottom border line
                var border = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 0, 0.3),
                    Child = textBox
                };

                border.SetValue(Grid.RowProperty, rowIndex);
                border.SetValue(Grid.ColumnProperty, columnIndex);
                grid.Children.Add(border);
            }
            else
            {
                textBox.SetValue(Grid.ColumnProperty, columnIndex);
                textBox.SetValue(Grid.RowProperty, rowIndex);
                grid.Children.Add(textBox);
            }
        }

        /// <summary>
        /// Says where a page starts in the data. PageNumber moves forward with each band of rows,
        /// and PageSecondaryNumber counts the parts of that band that are split across the width.
        /// </summary>
        public sealed class PageSettings
        {
            public PageSettings(int pageNumber, int pageSecondaryNumber, int dataSourceRowIndex, int dataSourceColumnIndex)
            {
                PageNumber = pageNumber;
                PageSecondaryNumber = pageSecondaryNumber;
                DataSourceRowIndex = dataSourceRowIndex;
                DataSourceColumnIndex = dataSourceColumnIndex;
            }

            public int PageNumber { get; }

            public int PageSecondaryNumber { get; }

            public int DataSourceRowIndex { get; }

            public int DataSourceColumnIndex { get; }
        }

        /// <summary>
        /// Reads records in windows of CacheSize and keeps only one window in memory at a time.
        /// </summary>
        public sealed class DataSource
        {
            private const int CacheSize = 50000;

            public DataSource(string title, DateTime time, IReadOnlyList<ColumnDefinition> columnns, HistoryRecordPageLoader listLoader)
            {
                Columns = columnns;
                ListLoader = listLoader;
                Time = time;
                Title = title;
            }

            private HistoryRecordPageLoader ListLoader { get; }
            public string Title { get; }
            public DateTime Time { get; }
            public IReadOnlyList<ColumnDefinition> Columns { get; }
            public int Count { get; private set; }
            private PageRange PageRange { get; set; }
            private object[] Cache { get; set; }

            public object GetRecord(int index)
            {
                // Load must run first. Before it runs, PageRange and Cache are null and this call
                // throws.
                if (!index.InRange(PageRange.PageFrom, PageRange.PageTo))
                {
                    // The new window opens a quarter of its size before the requested index, so
                    // small steps back stay cached. For example, index 60000 loads records 47500
                    // to 97499.
                    var pageStart = Math.Max(index - (CacheSize / 4), 0);
                    CachePage(pageStart, pageStart + CacheSize - 1);
                }

                // Slots past the loaded items stay null. Callers must keep index below Count.
                return Cache[index - PageRange.PageFrom];
            }

            public void Load()
            {
                // The first call only reads TotalCount. CachePage then loads the same 50000-record
                // range again into the cache.
                var result = ListLoader.LoadRange(new Range<int>(0, 49999), new EmptyCancelled());
                Count = result.TotalCount;
                CachePage(0, 49999);
            }

            private void CachePage(int start, int end)
            {
                PageRange = new PageRange(start, end);
                Cache = new object[CacheSize];
                var items = ListLoader.LoadRange(new Range<int>(start, end), new EmptyCancelled());
                var cacheIndex = 0;
                foreach (var item in items.Items)
                {
                    Cache[cacheIndex++] = item;
                }
            }

            public sealed class ColumnDefinition
            {
                public ColumnDefinition(string propertyName, string headerText)
                {
                    PropertyName = propertyName;
                    HeaderText = headerText;
                }

                public string PropertyName { get; }
                public string HeaderText { get; }
            }
        }

        public sealed class Settings
        {
            public Settings(
                FontFamily fontFamily,
                float fontSize,
                bool hasGridLines,
                Size pageSize,
                Size extent,
                Point origin)
            {
                FontFamily = fontFamily;
                FontSize = fontSize;
                HasGridLines = hasGridLines;
                PageSize = pageSize;
                Extent = extent;
                Origin = origin;
            }

            public FontFamily FontFamily { get; }

            public float FontSize { get; }

            public bool HasGridLines { get; }

            public Size PageSize { get; }

            public Size Extent { get; }

            public Point Origin { get; }
        }
    }
}
