using System;
using System.IO;
using Matrix.Common.Interop.LdcSharedKernel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Linq;
using Matrix.Common;
using System.Windows.Media.Imaging;
using Honeywell.Ldc.Ui;
using Color = System.Windows.Media.Color;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides support for printing floorplans to standard 8.5x11 printers.
    /// </summary>
    /// <remarks>
    /// You can print to other paper sizes via 'PrintTicket' settings.
    /// </remarks>
    internal sealed class AutomaticFloorplanPrinter
    {
        /// <summary>
        /// Header height in device-independent units; stays 50 unless the settings file has
        /// READFROMFILE equal to YES, in which case it is replaced with the value read from the
        /// file.
        /// </summary>
        private int HeaderHeight = 50;
        private int HeaderBottomMargin;
        /// <summary>
        /// Footer height that is reserved when sizing the content area. The footer panel itself is
        /// always 100 high, so when this value is 90 the footer can extend past the reserved space.
        /// </summary>
        private int FooterHeight = 90;
        /// <summary>
        /// Both offsets are subtracted from the printer's imageable extent and stay 0 unless the
        /// settings file supplies them.
        /// </summary>
        private int pageHeightOffset;
        private int pageWidthOffset;
        private bool isLandscape;
        /// <summary>
        /// Serializes Print, CreateImage and GenerateContent on one instance. GenerateContent takes
        /// this same lock again while it is already held, which works because Monitor locks are
        /// reentrant.
        /// </summary>
        private readonly object LockObject = new object();
        private XmlDocument SettingsDocument { get; set; }
        /// <summary>
        /// Holds the READFROMFILE text from Pagesetting.xml. The file values are applied only when
        /// this is exactly "YES", compared case-sensitively.
        /// </summary>
        private string ReadSettingsFromFile { get; set; }
        private XmlNodeList settings { get; set; }
        /// <summary>
        /// Prints the specified <paramref name="report"/>.
        /// </summary>
        /// <param name="report">Report to print.</param>
        public void Print(AutomaticFloorplanReport report, int pageOrientation)
        {
            // Layout fields are mutable instance state and are rewritten on every call, so
            // concurrent calls on the same instance must not interleave.
            lock (LockObject)
            {
                var ticket = new System.Windows.Controls.PrintDialog
                {
                    PrintQueue = new LocalPrintServer().DefaultPrintQueue,
                    PrintTicket =
                    {
                        PageOrientation = (System.Printing.PageOrientation)pageOrientation
                    }
                };
                FixedDocument document = new FixedDocument();

                // The page size comes from the dialog's printable area, but element placement uses
                // the capabilities' imageable area below, so the two sizes can differ.
                document.DocumentPaginator.PageSize = new Size(ticket.PrintableAreaWidth, ticket.PrintableAreaHeight);

                PageImageableArea printArea = ticket.PrintQueue.GetPrintCapabilities().PageImageableArea;
                // When the queue reports no imageable area, nothing is printed and no error is
                // raised.
                if (printArea != null)
                {
                    isLandscape = pageOrientation.Equals((int)System.Printing.PageOrientation.Landscape);
                    settings = ReadSettings(isLandscape);
                    // Yields null when Pagesetting.xml is missing, because ReadSettings returns
                    // null in that case.
                    var HeaderNode = settings?[0].SelectSingleNode("HEADERSECTION");//parent node header section
                    // ReadSettingsFromFile keeps its value from an earlier call when the file is
                    // later missing, so stale YES can pair with null settings;
                    // Convert.ToInt32(null) then returns 0.
                    if (!string.IsNullOrEmpty(ReadSettingsFromFile) && ReadSettingsFromFile.Equals("YES"))
                    {
                        // The child indexes are positional, so the order of elements in
                        // Pagesetting.xml matters. Example: element 0 of HEADERSECTION is the
                        // header height and element 4 is its bottom margin.
                        HeaderHeight = Convert.ToInt32(HeaderNode != null ? HeaderNode.ChildNodes?[0].InnerText : null); //readerheight in header section
                        HeaderBottomMargin = Convert.ToInt32(HeaderNode != null ? HeaderNode.ChildNodes?[4].InnerText : null);//HeaderMarginBottom in header section
                        FooterHeight = Convert.ToInt32(settings?[0].ChildNodes?[1].InnerText); //FooterHeight in bothmode method
                        pageWidthOffset = Convert.ToInt32(settings?[0].ChildNodes?[4].InnerText); //Height and weigth of printable area - using extent
                        pageHeightOffset = Convert.ToInt32(settings?[0].ChildNodes?[5].InnerText); //Height and weigth of printable area - using extent
                    }
                    Point printOrigin = new Point(printArea.OriginWidth, printArea.OriginHeight);
                    // Example: an extent of 768 x 1008 with offsets 20 and 40 gives 748 x 968.
                    var printExtent = new Size(printArea.ExtentWidth - pageWidthOffset, printArea.ExtentHeight - pageHeightOffset);

                    StackPanel page = this.GeneratePage(report, document, printExtent, printOrigin);
                    FrameworkElement header = this.GenerateHeader(report.Title, report.DateTime);
                    // The fixed 30 is extra slack taken beyond the header and footer heights.
                    // Example: with a height of 968, header 50 and footer 90, the result is 968 -
                    // 50 - 90 - 30 = 798.
                    FrameworkElement contentBorder = this.GenerateContentBorder(report, printExtent.Width, printExtent.Height - HeaderHeight - FooterHeight - 30);
                    FrameworkElement footer = this.GenerateFooter(report);

                    // A StackPanel stacks children in insertion order, so this order is also the
                    // vertical order on the page.
                    page.Children.Add(header);
                    page.Children.Add(contentBorder);
                    page.Children.Add(footer);

                    this.AddPage(document, page);
                    // Sends the job to the default queue without showing the dialog.
                    ticket.PrintDocument(document.DocumentPaginator, "Workstation");

                    // Setting this to null forces ReadSettings to reload the file on the next
                    // call.
                    SettingsDocument = null;
                }
            }
        }
        /// <summary>
        /// Renders the same page as Print, but it contains only the content border, with no header
        /// or footer, and writes it as a JPEG instead of sending it to a printer.
        /// </summary>
        public void CreateImage(AutomaticFloorplanReport report, int pageOrientation)
        {
            lock (LockObject)
            {
                var ticket = new System.Windows.Controls.PrintDialog
                {
                    PrintQueue = new LocalPrintServer().DefaultPrintQueue,
                    PrintTicket =
                    {
                        PageOrientation = (System.Printing.PageOrientation)pageOrientation
                    }
                };
                FixedDocument document = new FixedDocument();
               

                // The default print queue is still queried here, even though nothing is printed.
                document.DocumentPaginator.PageSize = new Size(ticket.PrintableAreaWidth, ticket.PrintableAreaHeight);

                PageImageableArea printArea = ticket.PrintQueue.GetPrintCapabilities().PageImageableArea;
                if (printArea != null)
                {
                    isLandscape = pageOrientation.Equals((int)System.Printing.PageOrientation.Landscape);
                    settings = ReadSettings(isLandscape);
                    var HeaderNode = settings?[0].SelectSingleNode("HEADERSECTION");//parent node header section
                    if (!string.IsNullOrEmpty(ReadSettingsFromFile) && ReadSettingsFromFile.Equals("YES"))
                    {
                        HeaderHeight = Convert.ToInt32(HeaderNode != null ? HeaderNode.ChildNodes?[0].InnerText : null); //readerheight in header section
                        HeaderBottomMargin = Convert.ToInt32(HeaderNode != null ? HeaderNode.ChildNodes?[4].InnerText : null);//HeaderMarginBottom in header section
                        FooterHeight = Convert.ToInt32(settings?[0].ChildNodes?[1].InnerText); //FooterHeight in bothmode method
                        pageWidthOffset = Convert.ToInt32(settings?[0].ChildNodes?[4].InnerText); //Height and weigth of printable area - using extent
                        pageHeightOffset = Convert.ToInt32(settings?[0].ChildNodes?[5].InnerText); //Height and weigth of printable area - using extent
                    }
                    Point printOrigin = new Point(printArea.OriginWidth, printArea.OriginHeight);
                    var printExtent = new Size(printArea.ExtentWidth - pageWidthOffset, printArea.ExtentHeight - pageHeightOffset);

                    StackPanel page = this.GeneratePage(report, document, printExtent, printOrigin);
                    FrameworkElement header = this.GenerateHeader(report.Title, report.DateTime);
                    FrameworkElement contentBorder = this.GenerateContentBorder(report, printExtent.Width, printExtent.Height - HeaderHeight - FooterHeight - 30);
                    // The header and footer are built here but never added to the page.
                    FrameworkElement footer = this.GenerateFooter(report);

                    page.Children.Add(contentBorder);


                    this.AddPage(document, page);
                    // The file name is the event's sequence number. Saving a second time for the
                    // same sequence number replaces the existing file.
                    string fileName = "C:/Facilities Monitoring/" + report.Event.SequenceNumber + ".jpg";
                    SaveDocumentPagesToImages(document, fileName);
                    //http://stackoverflow.com/questions/21074662/how-to-render-fixeddocument-to-image

                    SettingsDocument = null;
                }
            }
        }
        //Here the saveImage take FixedDocument.
        public void SaveDocumentPagesToImages(IDocumentPaginatorSource document, string filename)
        {
            MemoryStream[] imageStreams = null;
            try
            {
                int pageCount = document.DocumentPaginator.PageCount;
                DocumentPage[] pages = new DocumentPage[pageCount];
                for (int i = 0; i < pageCount; i++)
                {
                    pages[i] = document.DocumentPaginator.GetPage(i);
                }


                imageStreams = new MemoryStream[pages.Count()];
                for (int i = 0; i < pages.Count(); i++)
                {
                    DocumentPage page = pages[i];
                    imageStreams[i] = new MemoryStream();
                    // Renders at 96 DPI, so one device-independent unit maps to one pixel; the
                    // page size is truncated to whole pixels.
                    var rendertargetBitmap = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, PixelFormats.Default);
                    rendertargetBitmap.Render(page.Visual);
                    JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                    jpegBitmapEncoder.QualityLevel = 100;
                    jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(rendertargetBitmap));
                    jpegBitmapEncoder.Save(imageStreams[i]);
                    FileStream file = new FileStream(filename, FileMode.Create);
                    // GetBuffer can be longer than the stream's data, so only Length bytes are
                    // written.
                    file.Write(imageStreams[i].GetBuffer(), 0, (int)imageStreams[i].Length);
                    file.Close();
                    imageStreams[i].Position = 0;
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the exception's stack trace to this line.
                throw ex;
            }
            finally
            {
                // The array can hold null entries when an exception occurs partway through the
                // loop. Closing a null entry here would throw a NullReferenceException from inside
                // finally.
                if (imageStreams != null)
                {
                    foreach (MemoryStream stream in imageStreams)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Generates a <see cref="StackPanel"/> with the specified <paramref name="extent"/> and <paramref name="origin"/>.
        /// </summary>
        /// <param name="report">Report to generate <see cref="StackPanel"/> for.</param>
        /// <param name="doc">Current Document for which to generated Page.</param>
        /// <param name="extent"><see cref="Size"/> of the page that should be for generated.</param>
        /// <param name="origin"><see cref="Point"/> of the position for the generated page.</param>
        /// <returns>StackPanel that represets a page.</returns>
        private StackPanel GeneratePage(AutomaticFloorplanReport report, FixedDocument doc, Size extent, Point origin)
        {
            var measure = new Size(extent.Width, extent.Height);
            var result = new StackPanel
            {
                Width = extent.Width,
                Height = extent.Height,
                FlowDirection = TranslatorProvider.Current.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
            };

            // These attached positions take effect only once the panel is placed inside a
            // FixedPage, which happens in AddPage.
            FixedPage.SetLeft(result, origin.X);
            FixedPage.SetTop(result, origin.Y);

            // Measuring and arranging now gives the panel its final size before the children are
            // added.
            result.Measure(measure);
            result.Arrange(new Rect(measure));
            result.UpdateLayout();

            return result;
        }

        /// <summary>
        /// Generates a <see cref="FrameworkElement"/> with the specified <paramref name="title"/> and <paramref name="dateTime"/>.
        /// </summary>
        /// <param name="title">The title to use to generate a <see cref="FrameworkElement"/> for.</param>
        /// <param name="dateTime">The dateTime to use to generate a <see cref="FrameworkElement"/> for.</param>
        /// <returns>A <see cref="FrameworkElement"/> containing the the specified <paramref name="title"/> and <paramref name="dateTime"/>.</returns>
        private FrameworkElement GenerateHeader(string title, DateTime dateTime)
        {
            // The height comes from HeaderHeight, so it follows the settings file.
            var result = new Border
            {
                VerticalAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(1d),
                BorderBrush = new SolidColorBrush(Colors.Black),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Height = HeaderHeight,
                Padding = new Thickness(8, 8, 8, 1),
                Margin = new Thickness(0, 5, 0, this.HeaderBottomMargin),
                Child = this.GenerateHeaderContent(title, dateTime)
            };

            return result;
        }

        /// <summary>
        /// Generates a DockPanel with the specified <paramref name="title"/> and <paramref name="dateTime"/>.
        /// </summary>
        /// <param name="title">The title to use to generate a TextBlock for.</param>
        /// <param name="dateTime">The dateTime to use to generate a TextBlock for.</param>
        /// <returns>A FrameworkElement containing the the specified <paramref name="title"/> and <paramref name="dateTime"/>.</returns>
        private FrameworkElement GenerateHeaderContent(string title, DateTime dateTime)
        {
            // This DockPanel consists of two dock-aligned TextBlocks that display the provided text.
            var result = new DockPanel { Height = 35, LastChildFill = false };

            var textBlock = new TextBlock
            {
                Text = title,
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            };

            result.Children.Add(textBlock);
            DockPanel.SetDock(textBlock, Dock.Left);

            textBlock = new TextBlock
            {
                Text = string.Format("{0} {1}", "Date/Time:".Translate(8450), dateTime),
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            };

            result.Children.Add(textBlock);
            DockPanel.SetDock(textBlock, Dock.Right);

            return result;
        }

        /// <summary>
        /// Generates the content border for <paramref name="report"/>.
        /// </summary>
        /// <param name="report">The <see cref="AutomaticFloorplanReport"/> to generate a <see cref="Border"/> for.</param>
        /// <param name="width">Width of printable area of the page.</param>
        /// <param name="height">The Available height for displaying drawing.</param>
        /// <returns>A <see cref="FrameworkElement"/> that contains the <see cref="Border"/> with the <paramref name="report"/> content.</returns>
        private FrameworkElement GenerateContentBorder(AutomaticFloorplanReport report, double width, double height)
        {
            // Without file settings, 20 and 6 are trimmed from the passed size. With YES, both
            // dimensions are replaced outright by file values and the passed size is ignored.
            if (!string.Equals(ReadSettingsFromFile, "YES"))
            {
                width -= 20;
                height -= 6;
            }
            else
            {
                // Despite the trailing note, this index-2 value is used as the content width.
                width = Convert.ToDouble(settings?[0].ChildNodes?[2].InnerText); //distancebetweenheaderandbody
                height = Convert.ToDouble(settings?[0].ChildNodes?[3].InnerText); //bodyheight
            }

            var result = new Border
            {
                BorderThickness = new Thickness(1d),
                BorderBrush = new SolidColorBrush(Colors.Black),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Height = height,
                MaxHeight = height,
                Padding = new Thickness(1),
                Child = new Border
                {
                    BorderThickness = new Thickness(1d),
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    Padding = new Thickness(8, 0, 8, 0),
                    Child = this.GenerateContent(report, width, height)
                }
            };

            return result;
        }

        /// <summary>
        /// Generates the <see cref="FrameworkElement">footer</see> for the specified <paramref name="data"/>.
        /// </summary>
        /// <param name="data">The <see cref="AutomaticFloorplanReport"/> to generate a footer for.</param>
        /// <returns>A <see cref="FrameworkElement"/> that represents the footer for <paramref name="data"/>.</returns>
        private FrameworkElement GenerateFooter(AutomaticFloorplanReport data)
        {
            // This fixed height of 100 is independent of FooterHeight.
            var result = new StackPanel { Height = 100, Margin = new Thickness(30, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };

            string[] footerItems =
            {
                $"{data.Event.Status} {data.Event.Device.Address}",
                $"{data.Event.Network.Name} {data.Event.Node.Description} {data.Event.Device.Description}",
                $"{data.Event.Device.DeviceType.Description.Translate(data.Event.Device.DeviceType.NumDescription)} - {data.Event.DeviceDescription}"
            };

            foreach (var footerItem in footerItems)
            {
                result.Children.Add(
                    new TextBlock
                    {
                        Text = footerItem,
                        FontWeight = FontWeights.Bold,
                        FontSize = 14,
                        FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                    });
            }

            return result;
        }

        /// <summary>
        /// Generates the content of the specified <paramref name="report"/>.
        /// </summary>
        /// <param name="report">The report to generate content for.</param>
        /// <param name="width">Indicates the width of the report.</param>
        /// <param name="availableHeight">The Available height for displaying drawing.</param>
        /// <returns>A <see cref="FrameworkElement"/> that contains the generated content.</returns>
        private FrameworkElement GenerateContent(AutomaticFloorplanReport report, double width, double availableHeight)
        {
            lock (LockObject)
            {
                //this Ratio provides exact screen resolution
                const double Ratio = 0.8382923673997412;
                // Fixes the drawing's aspect ratio, so the height follows the width. Example: a
                // width of 700 gives a height of about 586.8.
                double height = width * Ratio;
                // Centres the drawing vertically. Example: with availableHeight 798 and height
                // 586.8, the margin is (798 - 20 - 586.8) / 2 = 95.6. The margin goes negative
                // when the drawing is taller than the space.
                double margin = (availableHeight - 20 - height) / 2;

                DrawControlWpf drawControl = new DrawControlWpf()
                {
                    Width = width,
                    Height = height,
                    Margin = new Thickness(0, margin, 0, margin)
                };
                // Hosting the control in a shown, minimized window gives it a live visual tree
                // before the background, image and icons are created. The window is closed again
                // before printing.
                Window tempWindow = new Window { Height = availableHeight, Width = width, Content = drawControl, WindowState = WindowState.Minimized, ShowInTaskbar = false };
                tempWindow.Show();
                drawControl.CreateBackground(report.BackgroundImagePath);
                drawControl.CreateImage(report.DrawingObjectPath);
                foreach (AutomaticFloorplanReport.Icon icon in report.Icons)
                {
                    // Icon rectangle coordinates are truncated to int, and only the width is
                    // passed, not the height.
                    drawControl.CreateIcon(icon.Title, icon.IconImagePath, (int)icon.Rectangle.Left, (int)icon.Rectangle.Top, (int)icon.Rectangle.Width).SetTint(true, icon.Color);
                }
                tempWindow.Close();

                // The bitmap dimensions are truncated, so a width below 1 makes the Bitmap
                // constructor throw.
                using (var bitmap = new System.Drawing.Bitmap((int)width, (int)height))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // The HDC must be released before the bitmap is converted. The finally
                        // block ensures this happens even when Print throws.
                        var handle = graphics.GetHdc();
                        try
                        {
                            drawControl.Print(handle, 0, 0, (int)width, (int)height, report.UseTonerSaver);
                        }
                        finally
                        {
                            graphics.ReleaseHdc(handle);
                        }
                    }

                    // The conversion happens inside the using block, while the bitmap is still
                    // alive.
                    var image = System.Drawing.ImageExtensions.ToBitmapImage(bitmap);
                    return new Image
                    {
                        Width = width,
                        Height = height,
                        Margin = new Thickness(0, margin, 0, margin),
                        Source = image
                    };
                }
            }
        }

        /// <summary>
        /// Adds a page to the specified document.
        /// </summary>
        /// <param name="doc">The document to add the page to.</param>
        /// <param name="pageElementContainer">A element that contains the generated page.</param>
        private void AddPage(FixedDocument doc, FrameworkElement pageElementContainer)
        {
            // The FixedPage matches the paginator's page size, which was set from the dialog's
            // printable area.
            FixedPage fixedPage = new FixedPage
            {
                Width = doc.DocumentPaginator.PageSize.Width,
                Height = doc.DocumentPaginator.PageSize.Height,
                Margin = new Thickness(0)
            };

            fixedPage.Children.Add(pageElementContainer);

            // PageContent is populated through IAddChild.AddChild.
            IAddChild pageContent = new PageContent();
            pageContent.AddChild(fixedPage);

            doc.Pages.Add((PageContent)pageContent);
        }
        private XmlNodeList ReadSettings(bool isLandscape)
        {
            string settingPath = MatrixApplication.GetApplicationPath(AppType.Workstation);
            SettingsDocument = new XmlDocument();
            // A missing file returns null and leaves ReadSettingsFromFile unchanged.
            if (!System.IO.File.Exists(settingPath + "\\Pagesetting.xml"))  //if the file not found return normal mode
            {
                return null;
            }
            SettingsDocument.Load(settingPath + "\\Pagesetting.xml");
            // Throws NullReferenceException when the file lacks SETTINGS/READFROMFILE, because
            // indexing an empty node list returns null.
            ReadSettingsFromFile = SettingsDocument.SelectNodes("SETTINGS/READFROMFILE")[0].InnerText;
            if (isLandscape)
            {
                return SettingsDocument.SelectNodes("SETTINGS/LANDSCAPE");
            }
            return SettingsDocument.SelectNodes("SETTINGS/PORTRAITMODE");
        }
    }
}
