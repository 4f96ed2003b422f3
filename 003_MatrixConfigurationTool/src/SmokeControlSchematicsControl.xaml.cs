using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Matrix.Common.Ui.Helpers;
using Matrix.ConfigurationTool.ViewModels;
using Matrix.ConfigurationTool.Views;
using Point = System.Windows.Point;
using TreeView = System.Windows.Controls.TreeView;

namespace Matrix.ConfigurationTool {
    public sealed partial class SmokeControlSchematicsControl {
        internal SmokeControlSchematicsControl() {
            InitializeComponent();
        }

        private Point? DragStartPosition { get; set; }
        private TextBlock DragScreenTextBlock { get; set; }
        private FrameworkElement DropTarget { get; set; }
        private ScreenDragAdorner DragScreenTextBlockAdorner { get; set; }

        private void OnDeviceIconDoubleClick( object sender, MouseButtonEventArgs e ) {
            if ( ( (FrameworkElement) sender )?.DataContext is FloorplanDeviceIconViewModel icon ) {
                icon.Device.NavigateCommand.Execute( null );
            }
        }

        private void OnDeviceIconClick( object sender, MouseButtonEventArgs e ) {
            // Work-around: Prevent device icon to collapse the multi-selection which would then be de-selected on
            // mouse button up; example: Select multiple devices => mouse down on device => mouse-up on device => all
            // other devices lost their selection.
            e.Handled = true;
        }

        private TreeViewItem PreSelectItem { get; set; }

        private void OnTreeItemPreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            // Work-around: Selection is changed on mouse-down which means that the screen icon is selected but Drag &
            // Drop has initialized already and then drag becomes item and drop target icon. Preserve next-selected tree
            // node and wait until mouse button is released to change selection.
            PreSelectItem = ( (FrameworkElement) sender ).FindVisualParent<TreeViewItem>();
            // Marking the event handled stops the TreeView from changing selection on mouse-down.
            // Selection is applied in OnTreeItemMouseButtonUp instead.
            e.Handled     = true;
        }

        private void OnTreeItemMouseButtonUp( object sender, MouseButtonEventArgs e ) {
            // Null when a drag started in between, because the mouse-move handler clears it, so a
            // drag never changes the selection.
            if ( PreSelectItem != null ) {
                PreSelectItem.IsSelected = true;
                PreSelectItem            = null;
            }
        }

        private void OnTreePreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e ) {
            DragStartPosition = null;
        }

        private void OnTreePreviewMouseMove( object sender, MouseEventArgs e ) {
            // A drag starts only after a press with a recorded start point and a move beyond the
            // system drag distance.
            if ( DragStartPosition == null || e.LeftButton != MouseButtonState.Pressed || !e.GetPosition( null ).IsDragDistance( DragStartPosition.Value ) ) {
                return;
            }

            // Both are cleared before DoDragDrop so a later mouse-up neither selects the
            // pre-selected node nor restarts the drag.
            PreSelectItem     = null;
            DragStartPosition = null;

            // Only items whose DataContext can serialize themselves to a string are draggable. Any
            // other item ends the gesture with no drag.
            var data = ( DragScreenTextBlock?.DataContext as IStringSerializable )?.Serialize();

            if ( data != null ) {
                DragScreenTextBlockAdorner = new ScreenDragAdorner( DragScreenTextBlock );

                DragScreenTextBlock.GiveFeedback += OnDragFeedback;

                // Important! Allow the actual drop target to handle the drop, not this tree view.
                AllowDrop = true;

                // DoDragDrop blocks until the drop finishes or is cancelled, so the cleanup below
                // runs only afterwards.
                DragDrop.DoDragDrop( DragScreenTextBlock, new DataObject( DataFormats.StringFormat, data ), DragDropEffects.Copy );

                AllowDrop = false;

                DragScreenTextBlock.GiveFeedback -= OnDragFeedback;

                DragScreenTextBlockAdorner.Dispose();
            }
        }

        private void OnDragFeedback( object sender, GiveFeedbackEventArgs e ) {
            // Work-around: Prevent drag mouse cursors from being overwritten when hovering elements near the tree.
            e.Handled = true;
        }

        private void OnTreeQueryContinueDrag( object sender, QueryContinueDragEventArgs e ) {
            // A right-button press during a drag cancels it, the same as Escape.
            if ( e.EscapePressed || e.KeyStates.HasFlag( DragDropKeyStates.RightMouseButton ) ) {
                e.Action = DragAction.Cancel;
            }
        }

        private void OnTreePreviewDragOver( object sender, DragEventArgs e ) {
            // Holds the element currently under the cursor. It is overwritten on every drag-over
            // event.
            DropTarget = e.OriginalSource as FrameworkElement;
        }

        private void OnTreeItemDrop( object sender, DragEventArgs e ) {
        }

        private void SchematicsTree_ContextMenuOpening( object sender, ContextMenuEventArgs e ) {
        }
    }
}
