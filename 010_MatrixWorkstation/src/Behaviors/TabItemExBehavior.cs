/*
 * Tracks whether a tab has been both loaded and visible, and runs the tab's attached commands at
 * those points. Whichever comes last, Loaded or a visibility change, marks the tab visibly loaded
 * and runs its loaded command. Closing runs the closing command, which may cancel the close, and
 * Closed clears the flag and runs the closed command. The flag guards each transition, so each
 * command runs once per load-and-close cycle.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Matrix.Common;

namespace Matrix.Workstation.Behaviors
{
    internal class TabItemExBehavior : Behavior<TabItemEx>
    {
        protected override void OnAttached()
        {
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Closing += OnClosing;
            AssociatedObject.Closed += OnClosed;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Closing -= OnClosing;
            AssociatedObject.Closed -= OnClosed;
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            TabItemEx tabItem = (TabItemEx)sender;

            // A tab loaded while hidden is skipped here and marked later by OnIsVisibleChanged
            // once it becomes visible.
            if (tabItem.GetIsVisiblyLoaded() == false && tabItem.IsVisible)
            {
                SetVisiblyLoaded(tabItem, true);
            }
        }

        private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TabItemEx tabItem = (TabItemEx)sender;

            if (tabItem.IsLoaded && tabItem.Visibility == Visibility.Visible && !tabItem.GetIsVisiblyLoaded())
            {
                SetVisiblyLoaded(tabItem, true);
            }
        }

        private static void OnClosing(object sender, TabClosingEventArgs e)
        {
            TabItemEx tabItem = (TabItemEx)sender;

            // Tabs that never became visibly loaded close without running the closing command.
            if (tabItem.GetIsVisiblyLoaded() == false)
            {
                return;
            }

            // The closing command may be an ICancelCommand, which can veto the close, or a plain
            // ICommand, which is executed with a null parameter.
            if (tabItem.GetVisiblyClosingCommand() is ICancelCommand cancelCommand)
            {
                bool forceClose = tabItem.GetForceClose();
                // Without force close, the command runs with query true and a false result cancels
                // the close; with force close, query is false and its result does not stop it.
                bool cancel = cancelCommand.Execute(query: !forceClose) == false;

                if (!forceClose)
                {
                    e.Cancel = cancel;
                }
            }
            else
            {
                (tabItem.GetVisiblyClosingCommand() as System.Windows.Input.ICommand)?.Execute(null);
            }
        }

        private static void OnClosed(object sender, RoutedEventArgs e)
        {
            TabItemEx tabItem = (TabItemEx)sender;

            if (tabItem.GetIsVisiblyLoaded())
            {
                SetVisiblyLoaded(tabItem, false);
            }
        }

        private static void SetVisiblyLoaded(TabItemEx source, bool value)
        {
            // The flag is stored before the command runs, so a command that reads it sees the new
            // state.
            source.SetIsVisiblyLoaded(value);

            if (value)
            {
                source.GetVisiblyLoadedCommand()?.Execute(null);
            }
            else
            {
                source.GetVisiblyClosedCommand()?.Execute(null);
            }
        }
    }
}
