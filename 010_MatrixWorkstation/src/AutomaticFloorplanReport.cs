namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Provides support for storing report data related to printing a floorplan for a <see cref="IEvent"/>.
    /// </summary>
    internal sealed class AutomaticFloorplanReport
    {
        /// <summary>
        /// Gets or sets the title of the report.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> that the report was generated.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or sets <c>true</c> if the printer should use toner-saving-mode; otherwise <c>false</c>.
        /// </summary>
        public bool UseTonerSaver { get; set; }

        /// <summary>
        /// Gets or sets the path to the background image that should be printed.
        /// </summary>
        public string BackgroundImagePath { get; set; }

        /// <summary>
        /// Gets or sets the path to the drawing object file that should be printed.
        /// </summary>
        public string DrawingObjectPath { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IEvent">Event</see> the report is being printed for.
        /// </summary>
        public IEvent Event { get; set; }

        /// <summary>
        /// Gets the collection of icons that should be printed.
        /// </summary>
        public ICollection<Icon> Icons { get; } = new List<Icon>();

        /// <summary>
        /// Provides support for storing the icon data to be represented in a report for a floorplan.
        /// </summary>
        public sealed class Icon
        {
            /// <summary>
            /// Gets or sets the title of the icon to print.
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// Gets or sets the rectangle to use to position the icon to print.
            /// </summary>
            public Rect Rectangle { get; set; }

            /// <summary>
            /// Gets or sets the path to the icon image to print.
            /// </summary>
            public string IconImagePath { get; set; }

            /// <summary>
            /// Gets or sets the RGB color to use to modify the icon image.
            /// </summary>
            public int Color { get; set; }
        }
    }
}
