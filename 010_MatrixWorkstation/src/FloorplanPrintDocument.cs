/*
 * Renders a floorplan control onto each printed page. It converts the printable area, given in
 * hundredths of an inch, into device pixels. It has the control draw itself through a raw device
 * context inside a 100-pixel margin. It then adds a footer row with the current date and time and
 * the screen path.
 */
using Matrix.Common;
using Matrix.Workstation.Views;
using System;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class FloorplanPrintDocument : PrintDocument
    {
        public FloorplanPrintDocument(FloorplanControl floorplanControlHost, string screenPath, bool useTonerSaver)
        {
            FloorplanControlHost = floorplanControlHost;
            ScreenPath = screenPath;
            UseTonerSaver = useTonerSaver;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // Example: a printable area of 800×1050 at 600 dpi gives `height` 8 and `width` 10.5,
            // so the page is 4800×6300 pixels. In landscape it becomes 6300×4800.
            double height = e.PageSettings.PrintableArea.Width / 100;
            double width = e.PageSettings.PrintableArea.Height / 100;

            float graphicsXDpi = e.Graphics.DpiX;
            float graphicsYDpi = e.Graphics.DpiY;
            int pageWidth = (int)(graphicsXDpi * height);
            int pageHeight = (int)(graphicsYDpi * width);
            if (e.PageSettings.Landscape)
            {
                pageWidth = (int)(graphicsXDpi * width);
                pageHeight = (int)(graphicsYDpi * height);
            }

            // The margins are subtracted on both sides, so in the example the control gets
            // 4600×6100 pixels.
            int xOffset = 100;
            int yOffset = 100;

            using (var footerFont = new Font(TranslatorProvider.Current.DefaultFont, 10))
            {
                IntPtr hdc = e.Graphics.GetHdc();
                try
                {
                    FloorplanControlHost.Print(hdc, xOffset, yOffset, pageWidth - 2 * xOffset, pageHeight - 2 * yOffset, UseTonerSaver);
                }
                finally
                {
                    // The device context is released in `finally`, before any text is drawn,
                    // because `Graphics` cannot be used while its HDC is held.
                    e.Graphics.ReleaseHdc(hdc);
                }

                string dateString = DateTime.Now.ToString(CultureInfo.CurrentCulture).Trim();
                SizeF stringSize = e.Graphics.MeasureString(dateString, footerFont, e.PageBounds.Size);
                if (e.PageSettings.Landscape)
                {
                    e.Graphics.DrawString(dateString, footerFont, Brushes.Black, e.PageBounds.Left + e.PageSettings.PrintableArea.Width + stringSize.Width, stringSize.Height + e.PageBounds.Top);
                }
                else
                {
                    // In portrait the date ends at the printable width, so it is right-aligned
                    // against the screen path drawn at the left.
                    e.Graphics.DrawString(dateString, footerFont, Brushes.Black, e.PageBounds.Left + e.PageSettings.PrintableArea.Width - stringSize.Width, stringSize.Height + e.PageBounds.Top);
                }

                e.Graphics.DrawString(ScreenPath, footerFont, Brushes.Black, e.PageBounds.Left, stringSize.Height + e.PageBounds.Top);
            }
        }

        #region Non-Public Members

        private FloorplanControl FloorplanControlHost
        {
            get;
        }

        private string ScreenPath
        {
            get;
        }

        private bool UseTonerSaver { get; }

        #endregion
    }

    #endregion
}
