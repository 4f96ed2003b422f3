using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Matrix.Common.Ui.Helpers;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The system tree beside the screen tree. A point is dragged onto the floor plan as its
    /// serialized text, as the screen tree drags screens; the drawing engine hands the drop to
    /// the window's IconCreatedCommand.
    /// </summary>
    public sealed partial class SystemTreeControl : UserControl
    {
        public SystemTreeControl()
        {
            InitializeComponent();
        }

        private Point? DragStartPosition { get; set; }

        private FrameworkElement DragItem { get; set; }

        private void OnDevicePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragItem = (FrameworkElement)sender;
            DragStartPosition = e.GetPosition(null);
        }

        /// <summary>
        /// A double click shows the point on its floor plan.
        /// </summary>
        private void OnDeviceMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                (((FrameworkElement)sender).DataContext as FloorplanDeviceViewModel)?.NavigateCommand.Execute(null);
            }
        }

        /// <summary>
        /// The point's menu edits it, placed or not.
        /// </summary>
        private void OnDevicePropertiesClick(object sender, RoutedEventArgs e)
        {
            (DataContext as FloorplanSystemViewModel)?.EditDevice(((FrameworkElement)sender).DataContext as FloorplanDeviceViewModel);
        }

        private void OnTreePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragStartPosition = null;
        }

        private void OnTreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!DragStartPosition.HasValue || e.LeftButton != MouseButtonState.Pressed ||
                !e.GetPosition(null).IsDragDistance(DragStartPosition.Value))
            {
                return;
            }

            DragStartPosition = null;
            var data = (DragItem?.DataContext as IStringSerializable)?.Serialize();

            if (data != null)
            {
                DragDrop.DoDragDrop(DragItem, new DataObject(DataFormats.StringFormat, data), DragDropEffects.Copy);
            }
        }
    }
}
