// Stand-in for Infragistics' TabItemEx (InfragisticsWPF4.v17.1): a tab item with the closing and
// closed events that the suite handles. The stand-in has no close button, so nothing raises them.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Infragistics.Windows.Controls.Events;

[assembly: XmlnsDefinition("http://infragistics.com/Windows", "Infragistics.Windows.Controls")]

namespace Infragistics.Windows.Controls
{
    /// <summary>
    /// A tab item that can be closed.
    /// </summary>
    public class TabItemEx : TabItem
    {
        public event EventHandler<TabClosingEventArgs> Closing;

        public event RoutedEventHandler Closed;

        /// <summary>Whether the tab may be closed; null leaves it to the tab control.</summary>
        public bool? AllowClosing { get; set; }
    }
}
