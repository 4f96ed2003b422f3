/*
 * Keeps a docked ContentPane's close button, content visibility and docking options in step with
 * its ViewPermission and the shared layout move/resize permission. Handlers are hooked on Loaded
 * and unhooked on Unloaded or detach, and each hook-up refreshes all three settings at once. After
 * that, each change event refreshes only the setting it affects. With no ViewPermission, the pane
 * stays closable and its content stays visible.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    /// <summary>
    /// Hides or shows a form's content pane based on whether the user has view-level permissions
    /// to view it through its containing <see cref="ContentPane"/> control.
    /// This also determines whether or not the content pane can be closed (depending on whether the user can view it).
    /// </summary>
    internal sealed class ContentPaneViewPermissionBehavior : Behavior<ContentPane>
    {
        public ViewPermission ViewPermission { get; set; }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;

            // Loaded has already fired when the behavior is attached to a pane that is already
            // loaded, so the hook-up runs here directly instead of waiting for an event that won't
            // come.
            if (AssociatedObject.IsLoaded)
            {
                Load();
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;
            // Unload removes the handler on the static LayoutMoveResizePermisson.Current, which
            // would otherwise keep a reference to this behavior after detaching.
            Unload();
        }

        private void Load()
        {
            // Removing before adding keeps exactly one subscription when Loaded fires again for
            // the same pane; without it, each change would run its refresh several times.
            LayoutMoveResizePermisson.Current.CanMoveResizeChanged -= OnCanMoveResizeChanged;
            LayoutMoveResizePermisson.Current.CanMoveResizeChanged += OnCanMoveResizeChanged;

            if (ViewPermission != null)
            {
                ViewPermission.CanCloseChanged -= OnCanCloseChanged;
                ViewPermission.CanViewChanged -= OnCanViewChanged;
                
                ViewPermission.CanCloseChanged += OnCanCloseChanged;
                ViewPermission.CanViewChanged += OnCanViewChanged;
            }

            // These set the current state right away, since the change events only report later
            // changes.
            UpdateAllowClose();
            UpdateContentVisibility();
            UpdateAllowDock();
        }

        private void Unload()
        {
            LayoutMoveResizePermisson.Current.CanMoveResizeChanged -= OnCanMoveResizeChanged;

            if (ViewPermission != null)
            {
                ViewPermission.CanCloseChanged -= OnCanCloseChanged;
                ViewPermission.CanViewChanged -= OnCanViewChanged;
            }
        }

        private void UpdateAllowDock()
        {
            AssociatedObject.AllowDocking = LayoutMoveResizePermisson.Current.CanMoveResize;
            // Floating needs both move/resize and the separate CanFloat flag; every other docking
            // target and direction follows CanMoveResize alone.
            AssociatedObject.AllowDockingFloating = LayoutMoveResizePermisson.Current.CanMoveResize && LayoutMoveResizePermisson.Current.CanFloat;
            AssociatedObject.AllowDockingInTabGroup = LayoutMoveResizePermisson.Current.CanMoveResize;
            AssociatedObject.AllowInDocumentHost = LayoutMoveResizePermisson.Current.CanMoveResize;
            AssociatedObject.AllowDockingLeft = LayoutMoveResizePermisson.Current.CanMoveResize;
            AssociatedObject.AllowDockingRight = LayoutMoveResizePermisson.Current.CanMoveResize;
            AssociatedObject.AllowDockingTop = LayoutMoveResizePermisson.Current.CanMoveResize;
            AssociatedObject.AllowDockingBottom = LayoutMoveResizePermisson.Current.CanMoveResize;
        }

        private void UpdateAllowClose()
        {
            AssociatedObject.AllowClose = ViewPermission?.CanClose ?? true;
        }

        private void UpdateContentVisibility()
        {
            // A null ViewPermission yields allowed content and a null error text.
            AssociatedObject.SetValue(ContentPaneEx.IsContentViewAllowedProperty, ViewPermission?.CanView ?? true);
            AssociatedObject.SetValue(ContentPaneEx.ContentViewPermissionErrorProperty, ViewPermission?.PermissionError);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unload();
        }

        private void OnCanViewChanged(object sender, System.EventArgs e)
        {
            UpdateContentVisibility();
        }

        private void OnCanCloseChanged(object sender, System.EventArgs e)
        {
            UpdateAllowClose();
        }

        private void OnCanMoveResizeChanged(object sender, System.EventArgs e)
        {
            UpdateAllowDock();
        }
    }
}
