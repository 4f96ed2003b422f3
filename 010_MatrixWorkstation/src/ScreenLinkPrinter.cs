/*
 * Prints one landscape page to the default queue of the local print server without showing a
 * dialog. The page has a bordered header with a title and a date/time, and below it an image
 * loaded from a file. `Print` sizes a fixed document from the dialog's printable area and reads
 * the printer's imageable area. `GeneratePage` then stacks the header and image in a panel placed
 * at that area's origin, and `AddPage` wraps the panel in a fixed page added to the document.
 */
using System;
using System.Drawing.Imaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Workstation;
using Image = System.Drawing.Image;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class ScreenLinkPrinter :
		PrinterBase
	{
		public void Print(
			string imageFilePath,
			string header,
			DateTime dateTime)
		{
			// The dialog is never shown, so the queue is chosen here and the job goes straight to
			// it.
			var printDialog = new PrintDialog
			{
				PrintQueue = new LocalPrintServer().DefaultPrintQueue
			};

			printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;

			// create the FixedDocument - we use this to reflow the content to the page
			var document = new FixedDocument();
			document.DocumentPaginator.PageSize = new Size(
				printDialog.PrintableAreaWidth,
				printDialog.PrintableAreaHeight);

			// get the origin and size of the page - this is the page's imageable area,
			// the area that content can be drawn on
			var pageImageableArea = printDialog.PrintQueue.GetPrintCapabilities().PageImageableArea;
			// If the printer reports no imageable area, nothing is printed.
			if (pageImageableArea is null)
			{
				return;
			}

			// X comes from `OriginHeight` and width from `ExtentHeight`, swapping the axes
			// reported by the capabilities to match the landscape ticket.
			var origin = new Point(
				pageImageableArea.OriginHeight,
				pageImageableArea.OriginWidth);

			var size = new Size(
				pageImageableArea.ExtentHeight,
				pageImageableArea.ExtentWidth);

			GeneratePage(
				imageFilePath,
				header,
				dateTime,
				document,
				size,
				origin);

			printDialog.PrintDocument(document.DocumentPaginator, "Workstation");
		}

		#region Non-Public Members

		private static void GeneratePage(
			string imageFilePath,
			string title,
			DateTime dateTime,
			FixedDocument doc,
			Size extent,
			Point origin)
		{
			// create a panel to hold the images and header bar
			var panel = new StackPanel
			{
				Width = extent.Width,
				FlowDirection = TranslatorProvider.Current.IsRightToLeft ?
					FlowDirection.RightToLeft :
					FlowDirection.LeftToRight
			};

			FixedPage.SetLeft(panel, origin.X);
			FixedPage.SetTop(panel, origin.Y);

			var header = GenerateHeader(
				title,
				dateTime);

			panel.Children.Add(header);

			Image image;
			// EMF and WMF files, matched by extension in any letter case, load as metafiles; every
			// other file loads as a bitmap.
			if (imageFilePath.EndsWith("EMF", StringComparison.InvariantCultureIgnoreCase) ||
				imageFilePath.EndsWith("WMF", StringComparison.InvariantCultureIgnoreCase))
			{
				image = new Metafile(imageFilePath);
			}
			else
			{
				image = new System.Drawing.Bitmap(imageFilePath);
			}

			// The image spans the full width, and its height is the extent minus 40 to leave room
			// for the header.
			panel.Children.Add(new System.Windows.Controls.Image
			{
				Width = extent.Width,
				Height = extent.Height - 40,
				Source = System.Drawing.ImageExtensions.ToBitmapImage(image),
			});

			// The drawing image is disposed only after it has been converted for WPF, since the
			// conversion reads from it.
			image.Dispose();

			AddPage(doc, panel);
		}

		private static FrameworkElement GenerateHeader(
			string title,
			DateTime dateTime)
		{
			return new
				 Border
			{
				BorderThickness = new Thickness(1),
				BorderBrush = new SolidColorBrush(Colors.Black),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Padding = new Thickness(1),
				Margin = new Thickness(0, 0, 0, 12),
				Child = new Border
				{
					BorderThickness = new Thickness(1),
					BorderBrush = new SolidColorBrush(Colors.Black),
					Padding = new Thickness(8, 8, 8, 1),
					Child = GenerateHeaderContent(
						title,
						dateTime),
				}
			};
		}

		private static FrameworkElement GenerateHeaderContent(
			string title,
			DateTime dateTime)
		{
			// `LastChildFill` is false so the date block stays docked right at its own width
			// instead of stretching across the row.
			var panel = new DockPanel
			{
				Height = 25,
				LastChildFill = false,
			};

			var titleBlock = new TextBlock
			{
				Text = title,
				VerticalAlignment = VerticalAlignment.Bottom,
				FontSize = 14,
				FontWeight = FontWeights.Bold,
				FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont),
			};

			panel.Children.Add(titleBlock);
			DockPanel.SetDock(titleBlock, Dock.Left);

			var dateBlock = new TextBlock
			{
				Text = $"{"Date/Time:".Translate()} {dateTime}",
				VerticalAlignment = VerticalAlignment.Bottom,
				FontWeight = FontWeights.Bold,
				FontSize = 14,
				FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont),
			};

			panel.Children.Add(dateBlock);
			DockPanel.SetDock(dateBlock, Dock.Right);

			return panel;
		}

		private static void AddPage(
			FixedDocument doc,
			UIElement pageElementContainer)
		{
			// The page is sized to the paginator's page size, while the content is placed at the
			// imageable-area origin.
			var page = new FixedPage
			{
				// set the size of the page, even though it has no content
				Width = doc.DocumentPaginator.PageSize.Width,
				Height = doc.DocumentPaginator.PageSize.Height,
			};

			// append the content onto the page
			page.Children.Add(pageElementContainer);

			// `PageContent` is filled through `IAddChild` and then cast back so it can be added to
			// the document's pages.
			IAddChild pageContent = new PageContent();
			pageContent.AddChild(page);
			doc.Pages.Add((PageContent)pageContent);
		}

		#endregion
	}

	#endregion
}
