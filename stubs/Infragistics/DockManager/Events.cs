// Stand-in for the event arguments of Infragistics.Windows.DockManager.Events
// (InfragisticsWPF4.DockManager.v17.1) that the suite handles.
using System;
using System.ComponentModel;
using System.Windows;

namespace Infragistics.Windows.DockManager.Events
{
    /// <summary>
    /// A pane is about to close; Cancel keeps it open.
    /// </summary>
    public class PaneClosingEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// A pane closed; routed, as the suite's handlers take RoutedEventArgs.
    /// </summary>
    public class PaneClosedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// Loading a layout met a pane by its name: NewPane, a placeholder of that name, is replaced by
    /// the pane to show, or set to null to leave it out.
    /// </summary>
    public class InitializePaneContentEventArgs : EventArgs
    {
        public InitializePaneContentEventArgs(ContentPane newPane)
        {
            NewPane = newPane;
        }

        public ContentPane NewPane { get; set; }
    }
}
