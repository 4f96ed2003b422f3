/*
 * Extension methods that walk a XamDockManager's pane tree and close or show individual content
 * panes. The dock manager overload yields panes from the document host first, if the manager's
 * content is one, and then from the docked split panes. The SplitPane overload flattens one split
 * level: it takes content panes directly, takes the items of a tab group that are content panes,
 * and recurses into nested split panes. Close and Show then act on a single pane found this way.
 */
using Infragistics.Windows.DockManager;
using Matrix.Workstation.Views;
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Windows.DockManager
{
    internal static class XamDockManagerExtensions
    {
        public static IEnumerable<ContentPane> GetContentPanes(this XamDockManager source)
        {
            if (source.Content is DocumentContentHost docHost)
            {
                foreach (var pane in docHost.Panes)
                {
                    foreach (var contentPane in GetContentPanes(pane))
                    {
                        yield return contentPane;
                    }
                }
            }
            foreach (var pane in source.Panes)
            {
                foreach (var contentPane in GetContentPanes(pane))
                {
                    yield return contentPane;
                }
            }
        }

        public static IEnumerable<ContentPane> GetContentPanes(this SplitPane source)
        {
            foreach (var child in source.Panes)
            {
                // Children of any other pane type yield nothing.
                switch  (child)
                {
                    case ContentPane childContentPane:
                        yield return childContentPane;
                        break;
                    case TabGroupPane childTabGroupPane:
                        // Only the tab group's direct items are read, and items that are not
                        // ContentPane are skipped.
                        foreach (var item in childTabGroupPane.Items)
                        {
                            if (item is ContentPane childTabItem)
                            {
                                yield return childTabItem;
                            }
                        }
                        break;
                    case SplitPane childSplitPane:
                        foreach (var split in GetContentPanes(childSplitPane))
                        {
                            yield return split;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Forces a real removal: the pane is detached from whichever kind of parent holds it,
        /// whether a split pane, a tab group or a floating tool window.
        /// </summary>
        public static void Close(this ContentPane source)
        {
            // Removal and forced close are switched on only while the Close command runs; the
            // finally block restores HidePane and clears the force flag even if the command
            // throws, so other closes keep hiding panes.
            source.CloseAction = PaneCloseAction.RemovePane;
            ContentPaneEx.SetForceClose(source, true);
            try
            {
                source.AllowClose = true;
                source.ExecuteCommand(ContentPaneCommands.Close);
            }
            finally
            {
                ContentPaneEx.SetForceClose(source, false);
                source.CloseAction = PaneCloseAction.HidePane;
            }
            (source.Parent as SplitPane)?.Panes.Remove(source);
            (source.Parent as TabGroupPane)?.Items.Remove(source);
            (source.Parent as PaneToolWindow).Maybe(paneToolWindow => paneToolWindow.Content = null);
        }

        public static void Show(this ContentPane source)
        {
            // Makes the pane visible, selects it when it sits in a tab group, and brings any
            // floating tool window that contains it to the front.
            source.Visibility = Visibility.Visible;
            if (source.Parent is TabGroupPane tabGroupPane)
            {
                tabGroupPane.SelectedItem = source;
            }
            source.FindVisualParent<PaneToolWindow>()?.BringToFront();
        }
    }
}
