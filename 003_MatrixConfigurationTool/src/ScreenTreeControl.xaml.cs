using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Common.Ui.Helpers;
using Matrix.Common.Ui.Views;
using Matrix.ConfigurationTool.ViewModels;
using Matrix.ConfigurationTool.Views;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Tree navigator control that houses a tree built of the screens that are linked
    /// together in the project
    /// </summary>
    public sealed partial class ScreenTreeControl : UserControl
    {
        /// <summary>
        /// Property descriptor for a command used to determine if drag is allowed of the
        /// tree item
        /// </summary>
        public static readonly DependencyProperty CanDragCommandProperty = DependencyProperty.Register(
            "CanDragCommand", typeof(ICancelCommand), typeof(ScreenTreeControl));

        /// <summary>
        /// Property descriptor for a command to determine if the tree item can be dropped
        /// over the specified rectangle
        /// </summary>
        public static readonly DependencyProperty CanDropCommandProperty = DependencyProperty.Register(
            "CanDropCommand", typeof(ICancelCommand), typeof(ScreenTreeControl));

        /// <summary>
        /// Property descriptor for a command to execution to allow the tree item to be dropped
        /// over the specified rectangle
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register(
            "DropCommand", typeof(ICommand), typeof(ScreenTreeControl));

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenTreeControl"/> class.
        /// </summary>
        public ScreenTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the drag start position determining is dragging should begin
        /// </summary>
        private Point? DragStartPosition { get; set; }

        /// <summary>
        /// Gets or sets the text block that is causing the drag actions
        /// </summary>
        private TextBlock DragScreenTextBlock { get; set; }

        /// <summary>
        /// Gets or sets the drag drop target
        /// </summary>
        private FrameworkElement DropTarget { get; set; }

        /// <summary>
        /// Gets or sets the marker adorner used to show what is being drug across the target area
        /// </summary>
        private ScreenDragAdorner DragScreenTextBlockAdorner { get; set; }

        /// <summary>
        /// Gets or sets the item that should be selected if drag operation doesn't occur
        /// </summary>
        private TreeViewItem PreSelectItem { get; set; }

        /// <summary>
        /// Gets or sets the command used to determine if drag is allowed of the tree item
        /// </summary>
        public ICancelCommand CanDragCommand
        {
            get { return (ICancelCommand)GetValue(CanDragCommandProperty); }
            set { SetValue(CanDragCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command used to determine if the tree item can be dropped
        /// over the specified rectangle
        /// </summary>
        public ICancelCommand CanDropCommand
        {
            get { return (ICancelCommand)GetValue(CanDropCommandProperty); }
            set { SetValue(CanDropCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to execute when the tree item can be 
        /// dropped onto the specified rectangle
        /// </summary>
        public ICommand DropCommand
        {
            get { return (ICommand)GetValue(DropCommandProperty); }
            set { SetValue(DropCommandProperty, value); }
        }

        /// <summary>
        /// Handles the device icon double click event
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnDeviceIconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ((FrameworkElement)sender)?.DataContext as FloorplanDeviceIconViewModel;
            // Icons whose data context is not a FloorplanDeviceIconViewModel are ignored.
            viewModel?.Device.NavigateCommand.Execute(null);
        }

        /// <summary>
        /// Handles the mouse click of the device icon so that the double
        /// click event will function in the tree control
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnDeviceIconClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the single click handled keeps the tree's drag/selection handlers from
            // taking the mouse, so a second click can still register as a double click.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the tree item preview mouse left button down event to determine if
        /// the item should be drug or if the item should be normally selected
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreeItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null CanDragCommand counts as "not draggable"; the press then falls through to
            // normal tree selection because the event is left unhandled.
            if (!(CanDragCommand?.Execute(((TextBlock)sender).DataContext, true) ?? false))
            {
                return;
            }

            DragScreenTextBlock = (TextBlock)sender;
            DragStartPosition = e.GetPosition(null);
            PreSelectItem = ((FrameworkElement)sender).FindVisualParent<TreeViewItem>();
            // Marking the press handled stops the TreeView from selecting the item at once;
            // selection is instead deferred to button release through PreSelectItem, and only
            // happens if no drag started.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the tree item release event to select the pre-selected tree item
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreeItemMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This is set only when the press was taken for a possible drag that never started, so
            // a plain click still selects the item.
            if (PreSelectItem != null)
            {
                PreSelectItem.IsSelected = true;
                // Choosing the selected screen again sets it once more, which gives the view back
                // to the floor plan from a building schematic.
                ((FloorplanScreenTreeViewModel)DataContext).SelectedScreen = (FloorplanScreenViewModel)PreSelectItem.DataContext;
                PreSelectItem = null;
            }
        }

        /// <summary>
        /// Handles the tree preview mouse button release event to disable
        /// drag operations
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragStartPosition = null;
        }

        /// <summary>
        /// Handles the tree mouse move event to begin a drag of the specified
        /// item
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!DragStartPosition.HasValue || e.LeftButton != MouseButtonState.Pressed ||
                !e.GetPosition(null).IsDragDistance(DragStartPosition.Value))
            {
                return;
            }

            // Clearing PreSelectItem here means the release that ends a drag never changes the
            // selection. Clearing DragStartPosition keeps later moves in the same press from
            // starting a second drag.
            PreSelectItem = null;
            DragStartPosition = null;
            var data = (DragScreenTextBlock?.DataContext as IStringSerializable)?.Serialize();

            // Items whose data context does not serialize to a string cannot be dragged; the move
            // is ignored and no adorner is created.
            if (data == null)
            {
                return;
            }

            DragScreenTextBlockAdorner = new ScreenDragAdorner(DragScreenTextBlock);
            DragScreenTextBlock.GiveFeedback += OnDragFeedback;
            AllowDrop = true;
            // DoDragDrop blocks until the drop completes or is cancelled, so the lines after it
            // restore state only once the whole drag has ended. AllowDrop is switched on only for
            // that span, so the tree accepts its own drops and nothing else.
            DragDrop.DoDragDrop(DragScreenTextBlock, new DataObject(DataFormats.StringFormat, data), DragDropEffects.Copy);
            AllowDrop = false;
            DragScreenTextBlock.GiveFeedback -= OnDragFeedback;
            DragScreenTextBlockAdorner.Dispose();
        }

        /// <summary>
        /// Handles the drag of the item across the target area
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnDragFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Handling feedback every time stops WPF from applying its own cursors, so the cursor
            // set below always wins.
            e.Handled = true;
            // GiveFeedback supplies no position, so the cursor is read from the OS in screen
            // coordinates. PointFromScreen throws for a visual that is not connected to a
            // presentation source, hence the check before the conversion.
            if (sender is FrameworkElement element && 
                User32.NativeMethods.GetCursorPos(out Common.Interop.User32.Point position) &&
                PresentationSource.FromVisual(element) != null)
            {
                DragScreenTextBlockAdorner?.SetOffsets(element.PointFromScreen(new Point(position.X, position.Y)));
            }

            // Any target that is not a Rectangle, including a null DropTarget before the first
            // drag-over, is treated as a device drop. The same rule decides the drop type in
            // OnTreeItemDrop.
            var dropType = DropTarget is Rectangle ? DropType.Floor : DropType.Device;
            // The default cursors appear only when CanDropCommand allows the drop; a missing
            // command means the drop is refused and the "No" cursor is forced.
            e.UseDefaultCursors = CanDropCommand?.Execute(new DropEventArgs(
                DragScreenTextBlock?.DataContext, DropTarget?.DataContext, dropType), true) ?? false;
            if (!e.UseDefaultCursors)
            {
                Mouse.SetCursor(Cursors.No);
            }
        }

        /// <summary>
        /// Handles the determination if the drag operation should be cancelled
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreeQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Right button or Escape cancels; a left release is left to the default handling,
            // which performs the drop.
            if (e.EscapePressed || e.KeyStates.HasFlag(DragDropKeyStates.RightMouseButton))
            {
                e.Action = DragAction.Cancel;
            }
        }

        /// <summary>
        /// Handles the tree preview drag over event to determine the target
        /// that is under the dragged item
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreePreviewDragOver(object sender, DragEventArgs e)
        {
            // OriginalSource is the innermost element under the cursor, which lets floor
            // rectangles be told apart from device icons. The last value is kept for both the
            // feedback and drop handlers.
            DropTarget = e.OriginalSource as FrameworkElement;
        }

        /// <summary>
        /// Handles a drop operation of the item onto the tree rectangle
        /// </summary>
        /// <param name="sender">The object causing the event to fire</param>
        /// <param name="e">The event arguments</param>
        private void OnTreeItemDrop(object sender, DragEventArgs e)
        {
            var dropType = e.OriginalSource is Rectangle ? DropType.Floor : DropType.Device;
            // The drop type comes from the drop event's own source, while the target data comes
            // from the last drag-over. Both normally refer to the same element.
            DropCommand?.Execute(new DropEventArgs(DragScreenTextBlock?.DataContext, DropTarget?.DataContext, dropType));
        }

        /// <summary>
        /// Handles the screen tree context menu opening to disable the floor plan context
        /// menu if the user right-clicks on a backdrop image.
        /// </summary>
        /// <param name="sender">Object invoking this click event</param>
        /// <param name="e">Event Arguments</param>
        private void ScreenTree_ContextMenuOpening(
            object sender,
            ContextMenuEventArgs e)
        {
            // Suppresses the menu only for a text block showing exactly this text; every other
            // source opens the normal menu.
            if (e.OriginalSource is TextBlock originalSource && originalSource.Text == "SmokeControlSystemView")
            {
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Carries the dragged item's data context, the target's data context (either may be null) and
    /// the floor/device classification to CanDropCommand and DropCommand.
    /// </summary>
    internal sealed class DropEventArgs : EventArgs
    {
        public DropEventArgs(object dragItem, object dropTarget, DropType dropType)
        {
            DragItem = dragItem;
            DropTarget = dropTarget;
            DropType = dropType;
        }

        public object DragItem { get; }

        public object DropTarget { get; }

        public DropType DropType { get; }
    }
}
