// Stand-in for the pane containers of Infragistics' dock manager (InfragisticsWPF4.DockManager.v17.1):
// split panes, tab groups, the document area and the floating window. The containers lay their
// panes out evenly; there are no splitters to drag.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Windows.Controls;

namespace Infragistics.Windows.DockManager
{
    /// <summary>
    /// Panes side by side (vertical splitters) or one above the other (horizontal splitters).
    /// </summary>
    public class SplitPane : UniformGrid
    {
        public static readonly DependencyProperty RelativeSizeProperty = DependencyProperty.RegisterAttached(
            "RelativeSize", typeof(Size), typeof(SplitPane), new PropertyMetadata(new Size(100, 100)));

        private Orientation splitterOrientation;

        public SplitPane()
        {
            SplitterOrientation = Orientation.Vertical;
            Panes.CollectionChanged += (sender, e) => Children.Mirror(Panes);
        }

        /// <summary>
        /// Content panes, tab groups and nested split panes.
        /// </summary>
        public ObservableCollection<FrameworkElement> Panes { get; } = new ObservableCollection<FrameworkElement>();

        public Orientation SplitterOrientation
        {
            get => splitterOrientation;
            set
            {
                splitterOrientation = value;
                Rows = value == Orientation.Vertical ? 1 : 0;
                Columns = value == Orientation.Vertical ? 0 : 1;
            }
        }
    }

    /// <summary>
    /// Content panes as the tabs of one group.
    /// </summary>
    public class TabGroupPane : TabControl
    {
    }

    /// <summary>
    /// The document area in the middle of the dock manager.
    /// </summary>
    public class DocumentContentHost : UniformGrid
    {
        public DocumentContentHost()
        {
            Rows = 1;
            Panes.CollectionChanged += (sender, e) => Children.Mirror(Panes);
        }

        public ObservableCollection<SplitPane> Panes { get; } = new ObservableCollection<SplitPane>();
    }

    /// <summary>
    /// The window of floating panes.
    /// </summary>
    public class PaneToolWindow : ToolWindow
    {
    }

    internal static class UIElementCollectionExtensions
    {
        /// <summary>
        /// Makes the panel's children the given panes, in order.
        /// </summary>
        public static void Mirror<T>(this UIElementCollection children, Collection<T> panes) where T : UIElement
        {
            children.Clear();
            foreach (var pane in panes)
            {
                children.Add(pane);
            }
        }
    }
}
