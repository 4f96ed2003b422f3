/*
 * Docking pane that sets its view model as DataContext and shows context menus for monitoring
 * nodes. A right-click on a node tree item hands the clicked node to the view model's
 * ChangeContextMenuCommand. Separately, assigning a menu-items model to the attached property
 * opens a one-entry menu built from that model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager;

using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for TestMonitoringPane.xaml
    /// </summary>
    public sealed partial class TestMonitoringPane : ContentPane
    {
        /// <summary>
        /// The change callback builds and opens a new menu. Setting a value equal to the current
        /// one raises no callback, so the menu does not reopen.
        /// </summary>
        public static readonly DependencyProperty TestMonitoringNodeContextMenuItemsProperty =
            DependencyProperty.RegisterAttached(
                "TestMonitoringNodeContextMenuItems",
                typeof(TestMonitoringMenuItemsModel),
                typeof(TestMonitoringPane),
                new PropertyMetadata(null, OnTestMonitoringContextMenuItemsChanged));

        internal TestMonitoringPane(TestMonitoringPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void TestMonitoringNodeTreeItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a ContentPresenter holding a TestMonitoringNodesModel counts as a node click;
            // any other source passes nothing to the view model.
            if ((e.Source as ContentPresenter)?.Content is TestMonitoringNodesModel nodeClicked)
            {
                (DataContext as TestMonitoringPaneViewModel)?.ChangeContextMenuCommand.Execute(nodeClicked);
            }

            // The event is marked handled in every case, so the right-click goes no further up the
            // tree.
            e.Handled = true;
        }

        private static void OnTestMonitoringContextMenuItemsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is TestMonitoringMenuItemsModel testMonitoringMenuItemsModel)
            {
                // The menu follows the translator's text direction and is opened directly, without
                // being attached to any element.
                var contextMenu = new ContextMenu { FlowDirection = TranslatorProvider.Current.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight };
                contextMenu.Items.Add(new MenuItem { Header = testMonitoringMenuItemsModel.Name, Command = testMonitoringMenuItemsModel.Command });
                if (contextMenu.Items.Count > 0)
                {
                    contextMenu.IsOpen = true;
                }
            }
        }

        internal static void SetTestMonitoringNodeContextMenuItems(UIElement element, TestMonitoringMenuItemsModel value)
        {
            element.SetValue(TestMonitoringNodeContextMenuItemsProperty, value);
        }

        internal static TestMonitoringMenuItemsModel GetTestMonitoringNodeContextMenuItems(UIElement element)
        {
            return element.GetValue(TestMonitoringNodeContextMenuItemsProperty) as TestMonitoringMenuItemsModel;
        }
    }
}
