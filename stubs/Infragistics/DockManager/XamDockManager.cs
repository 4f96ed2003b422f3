// Stand-in for Infragistics' XamDockManager (InfragisticsWPF4.DockManager.v17.1): the docked split
// panes around a document area, and the layout saved to and loaded from XML (the stand-in's own
// plain form: split panes, tab groups and content panes by name).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Linq;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DockManager", "Infragistics.Windows.DockManager")]

namespace Infragistics.Windows.DockManager
{
    /// <summary>
    /// Where a split pane of the dock manager starts; the values match <see cref="PaneLocation"/>.
    /// </summary>
    public enum InitialPaneLocation
    {
        DockedLeft = PaneLocation.DockedLeft,
        DockedTop = PaneLocation.DockedTop,
        DockedRight = PaneLocation.DockedRight,
        DockedBottom = PaneLocation.DockedBottom,
        DockableFloating = PaneLocation.Floating,
        FloatingOnly = PaneLocation.FloatingOnly
    }

    public enum PaneNavigatorButtonDisplayMode
    {
        Always,
        WhenHostedInDocumentContentHost,
        Never
    }

    public static class DockManagerCommands
    {
        public static readonly RoutedCommand ShowPaneNavigator = new RoutedCommand(nameof(ShowPaneNavigator), typeof(XamDockManager));
    }

    /// <summary>
    /// Docks its split panes (Panes) at their initial locations around its content, the document
    /// area.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class XamDockManager : DockPanel
    {
        public static readonly DependencyProperty InitialLocationProperty = DependencyProperty.RegisterAttached(
            "InitialLocation", typeof(InitialPaneLocation), typeof(XamDockManager), new PropertyMetadata(InitialPaneLocation.DockedLeft));

        private object content;

        public XamDockManager()
        {
            Panes.CollectionChanged += (sender, e) => DockPanes();
        }

        /// <summary>
        /// Nothing in this stub raises ExecutingCommand, unlike the Infragistics dock manager,
        /// which raises it before running one of its commands so that a handler can cancel it.
        /// </summary>
        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand;

        /// <summary>
        /// Raised by LoadLayout for each content pane it names.
        /// </summary>
        public event EventHandler<InitializePaneContentEventArgs> InitializePaneContent;

        public ObservableCollection<SplitPane> Panes { get; } = new ObservableCollection<SplitPane>();

        public object Content
        {
            get => content;
            set
            {
                content = value;
                DockPanes();
            }
        }

        /// <summary>
        /// The stub stores this value and shows no pane navigator button, unlike Infragistics,
        /// where this setting decides when that button appears.
        /// </summary>
        public PaneNavigatorButtonDisplayMode PaneNavigatorButtonDisplayMode { get; set; }

        public static InitialPaneLocation GetInitialLocation(DependencyObject element)
        {
            return (InitialPaneLocation)element.GetValue(InitialLocationProperty);
        }

        public static void SetInitialLocation(DependencyObject element, InitialPaneLocation value)
        {
            element.SetValue(InitialLocationProperty, value);
        }

        /// <summary>
        /// The layout of the split panes and the document area as XML; content panes are written by
        /// name, those not saved in the layout are left out.
        /// </summary>
        public string SaveLayout()
        {
            return new XElement("xamDockManager",
                new XElement("panes", Panes.Select(Save)),
                new XElement("documentContentHost", (Content as DocumentContentHost)?.Panes.Select(Save))).ToString();
        }

        /// <summary>
        /// Replaces the split panes and the document area by those of a layout from SaveLayout.
        /// </summary>
        public void LoadLayout(string layout)
        {
            var root = XElement.Parse(layout);
            var panes = root.Element("panes").Elements().Select(Load).Cast<SplitPane>().ToList();
            var documents = root.Element("documentContentHost").Elements().Select(Load).Cast<SplitPane>().ToList();

            Panes.Clear();
            panes.ForEach(Panes.Add);
            if (Content is DocumentContentHost host)
            {
                host.Panes.Clear();
                documents.ForEach(host.Panes.Add);
            }
        }

        /// <summary>
        /// The window that holds a floating pane.
        /// </summary>
        protected virtual PaneToolWindow CreatePaneToolWindow()
        {
            // Nothing in the stub calls this, since it floats no panes, unlike Infragistics, which
            // calls it to make the window of each floating pane.
            return new PaneToolWindow();
        }

        private void DockPanes()
        {
            Children.Clear();
            foreach (var pane in Panes)
            {
                var location = GetInitialLocation(pane);
                // Split panes whose initial location is DockableFloating or FloatingOnly are
                // docked at the left here, unlike Infragistics, which shows them in a floating
                // window.
                SetDock(pane, location == InitialPaneLocation.DockedTop ? Dock.Top : location == InitialPaneLocation.DockedRight ? Dock.Right : location == InitialPaneLocation.DockedBottom ? Dock.Bottom : Dock.Left);
                Children.Add(pane);
            }
            if (Content is UIElement element)
            {
                Children.Add(element);
            }
        }

        private static XElement Save(FrameworkElement pane)
        {
            switch (pane)
            {
                case SplitPane splitPane:
                    return new XElement("splitPane",
                        new XAttribute("orientation", splitPane.SplitterOrientation),
                        splitPane.ReadLocalValue(InitialLocationProperty) is InitialPaneLocation location ? new XAttribute("location", location) : null,
                        double.IsNaN(splitPane.Width) ? null : new XAttribute("width", splitPane.Width),
                        splitPane.Panes.Select(Save));
                case TabGroupPane tabGroupPane:
                    return new XElement("tabGroup", tabGroupPane.Items.OfType<FrameworkElement>().Select(Save));
                case ContentPane contentPane when contentPane.SaveInLayout:
                    return new XElement("contentPane", new XAttribute("name", contentPane.Name));
                default:
                    return null;
            }
        }

        private FrameworkElement Load(XElement element)
        {
            var children = element.Elements().Select(Load).Where(child => child != null).ToList();
            switch (element.Name.LocalName)
            {
                case "splitPane":
                    var splitPane = new SplitPane { SplitterOrientation = (Orientation)Enum.Parse(typeof(Orientation), (string)element.Attribute("orientation")) };
                    if (element.Attribute("location") != null)
                    {
                        SetInitialLocation(splitPane, (InitialPaneLocation)Enum.Parse(typeof(InitialPaneLocation), (string)element.Attribute("location")));
                    }
                    if (element.Attribute("width") != null)
                    {
                        splitPane.Width = (double)element.Attribute("width");
                    }
                    children.ForEach(splitPane.Panes.Add);
                    return splitPane;
                case "tabGroup":
                    var tabGroupPane = new TabGroupPane();
                    children.ForEach(child => tabGroupPane.Items.Add(child));
                    return tabGroupPane;
                default:
                    var e = new InitializePaneContentEventArgs(new ContentPane { Name = (string)element.Attribute("name") });
                    InitializePaneContent?.Invoke(this, e);
                    return e.NewPane;
            }
        }
    }
}
