// Stand-in for Infragistics' ContentPane (InfragisticsWPF4.DockManager.v17.1): a pane of the dock
// manager, its close command and where it sits.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DockManager.Events;

namespace Infragistics.Windows.DockManager
{
    /// <summary>
    /// What closing a pane does.
    /// </summary>
    public enum PaneCloseAction
    {
        HidePane,
        RemovePane
    }

    /// <summary>
    /// Where a pane sits.
    /// </summary>
    public enum PaneLocation
    {
        Unknown,
        DockedLeft,
        DockedTop,
        DockedRight,
        DockedBottom,
        Document,
        Floating,
        FloatingOnly
    }

    public static class ContentPaneCommands
    {
        public static readonly RoutedCommand Close = new RoutedCommand(nameof(Close), typeof(ContentPane));
    }

    /// <summary>
    /// A pane of the dock manager, docked in a split pane, tabbed in a tab group or in the document
    /// area.
    /// </summary>
    public class ContentPane : HeaderedContentControl
    {
        public event EventHandler<PaneClosingEventArgs> Closing;

        public event EventHandler<PaneClosedEventArgs> Closed;

        public bool AllowClose { get; set; } = true;

        public bool AllowDocking { get; set; } = true;

        public bool AllowDockingFloating { get; set; } = true;

        public bool AllowDockingInTabGroup { get; set; } = true;

        public bool AllowInDocumentHost { get; set; } = true;

        public bool AllowDockingLeft { get; set; } = true;

        public bool AllowDockingRight { get; set; } = true;

        public bool AllowDockingTop { get; set; } = true;

        public bool AllowDockingBottom { get; set; } = true;

        public PaneCloseAction CloseAction { get; set; }

        /// <summary>
        /// Whether XamDockManager.SaveLayout writes the pane (by its Name).
        /// </summary>
        public bool SaveInLayout { get; set; } = true;

        /// <summary>
        /// The document area, or the docked location given to the pane's outermost split pane.
        /// </summary>
        public PaneLocation PaneLocation
        {
            get
            {
                for (DependencyObject element = this, parent; element != null; element = parent)
                {
                    parent = LogicalTreeHelper.GetParent(element);
                    if (parent is DocumentContentHost)
                    {
                        return PaneLocation.Document;
                    }
                    if (parent is XamDockManager)
                    {
                        return (PaneLocation)XamDockManager.GetInitialLocation(element);
                    }
                }
                return PaneLocation.Unknown;
            }
        }

        /// <summary>
        /// Runs the Close command: a closable pane whose Closing is not cancelled is hidden, or taken
        /// out of its split pane or tab group (CloseAction), and Closed is raised. Returns whether it
        /// closed; other commands do nothing.
        /// </summary>
        public bool ExecuteCommand(RoutedCommand command)
        {
            if (command != ContentPaneCommands.Close || !AllowClose)
            {
                return false;
            }

            var closing = new PaneClosingEventArgs();
            Closing?.Invoke(this, closing);
            if (closing.Cancel)
            {
                return false;
            }

            if (CloseAction == PaneCloseAction.RemovePane)
            {
                (Parent as SplitPane)?.Panes.Remove(this);
                (Parent as TabGroupPane)?.Items.Remove(this);
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
            Closed?.Invoke(this, new PaneClosedEventArgs());
            return true;
        }
    }
}
