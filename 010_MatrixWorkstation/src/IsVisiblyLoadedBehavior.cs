/*
 * Tracks whether a docking pane has actually been shown and runs the commands attached through
 * ContentPaneEx at the matching moments. The pane counts as visibly loaded once it is both loaded
 * and visible, checked on Loaded and on each visibility change, and stops counting when it closes.
 * SetVisiblyLoaded is the one place that flips the flag and runs the loaded or closed command. The
 * handlers are static and take the pane from sender, so one set of methods serves every attached
 * pane.
 */
using System.Windows;

using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;

using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    using System.Windows.Interactivity;

    internal sealed class IsVisiblyLoadedBehavior : Behavior<ContentPane>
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
            ContentPane contentPane = (ContentPane)sender;

            // A pane that loads while hidden is left for OnIsVisibleChanged to mark.
            if (!ContentPaneEx.GetIsVisiblyLoaded(contentPane) && contentPane.IsVisible)
            {
                SetVisiblyLoaded(contentPane, true);
            }
        }

        private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContentPane contentPane = (ContentPane)sender;

            // Tests the pane's own Visibility rather than IsVisible.
            if (contentPane.IsLoaded && contentPane.Visibility == Visibility.Visible && !ContentPaneEx.GetIsVisiblyLoaded(contentPane))
            {
                SetVisiblyLoaded(contentPane, true);
            }

            // Runs on every visibility change, passing the current IsVisible value.
            ContentPaneEx.GetVisibilityChangeToHiddenCommand(contentPane)?.Execute(contentPane.IsVisible);
        }

        private static void OnClosing(object sender, PaneClosingEventArgs e)
        {
            ContentPane contentPane = (ContentPane)sender;

            // A pane that was never shown skips the closing command, so it closes without any
            // veto.
            if (!ContentPaneEx.GetIsVisiblyLoaded(contentPane))
            {
                return;
            }

            if (ContentPaneEx.GetVisiblyClosingCommand(contentPane) is ICancelCommand cancelCommand)
            {
                var forceClose = ContentPaneEx.GetForceClose(contentPane);
                // Trace: on a normal close, a command that returns false gives cancel true, and
                // the close is cancelled. On a forced close, false is passed to the command.
                var cancel = !cancelCommand.Execute(!forceClose);

                // Only a normal close takes the veto; a forced close goes ahead whatever the
                // command returns.
                if (!forceClose)
                {
                    e.Cancel = cancel;
                }
            }
            else
            {
                (ContentPaneEx.GetVisiblyClosingCommand(contentPane) as System.Windows.Input.ICommand)?.Execute(null);
            }
        }

        private static void OnClosed(object sender, PaneClosedEventArgs e)
        {
            ContentPane contentPane = (ContentPane)sender;

            if (ContentPaneEx.GetIsVisiblyLoaded(contentPane))
            {
                SetVisiblyLoaded(contentPane, false);
            }
        }

        private static void SetVisiblyLoaded(ContentPane source, bool value)
        {
            // The flag is written before the command runs, so the command sees the new state.
            ContentPaneEx.SetIsVisiblyLoaded(source, value);

            if (value)
            {
                ContentPaneEx.GetVisiblyLoadedCommand(source)?.Execute(null);
            }
            else
            {
                ContentPaneEx.GetVisiblyClosedCommand(source)?.Execute(null);
            }
        }
    }
}
