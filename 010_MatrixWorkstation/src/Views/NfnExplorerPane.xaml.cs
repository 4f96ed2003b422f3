/*
 * Shows an object tree in a pane with command menus. A right-click passes the clicked object to
 * the view model as the context object. The NfnObjectContext attached property turns each newly
 * assigned command set into a context menu that opens at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    internal sealed partial class NfnExplorerPane
    {
        public NfnExplorerPane(NfnExplorerPaneViewModel paneViewModel)
        {
            DataContext = paneViewModel;
            InitializeComponent();
        }

        private void NfnObjectTreeItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var nfnViewModel = (e.Source as ContentPresenter)?.Content as NfnObjectBaseViewModel;
            if (nfnViewModel != null)
            {
                (DataContext as NfnExplorerPaneViewModel)?.ChangeContextObjectCommand.Execute(nfnViewModel);
            }
            // The event is marked handled even when no object was found, so it does not bubble any
            // further.
            e.Handled = true;
        }

        /// <summary>
        /// The change callback runs only when the value actually changes. Assigning the same
        /// command set instance again opens no menu.
        /// </summary>
        public static readonly DependencyProperty NfnObjectContextProperty =
            DependencyProperty.RegisterAttached(
                "NfnObjectContext", typeof (NfnCommandSetViewModel), typeof (NfnExplorerPane),
                new PropertyMetadata(null, OnNfnObjectContextPropertyChanged));

        private static void OnNfnObjectContextPropertyChanged(DependencyObject dependencyObject,
                                                              DependencyPropertyChangedEventArgs e)
        {
            var contextSet = e.NewValue as NfnCommandSetViewModel;
            if (contextSet != null)
            {
                // A new menu is built on each change. Its direction follows the current
                // translator's right-to-left setting.
                var contextMenu = new ContextMenu
                {
                    FlowDirection =
                        TranslatorProvider.Current.IsRightToLeft
                            ? FlowDirection.RightToLeft
                            : FlowDirection.LeftToRight
                };

                foreach (var command in contextSet.ObjectCommands)
                {
                    contextMenu.Items.Add(new MenuItem
                        {
                            Header = command.Name,
                            Command = command.Command
                        });
                }

                if (contextSet.WalkTestCommand != null)
                {
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = contextSet.WalkTestCommand.Name,
                        Command = contextSet.WalkTestCommand.Command
                    });
                }

                if (contextSet.RefreshCommand != null)
                {
                    // The separator goes in only when something comes before Refresh. With no
                    // object commands and no walk test, the menu holds Refresh alone.
                    if (contextMenu.Items.Count > 0)
                    {
                        contextMenu.Items.Add(new Separator());
                    }

                    contextMenu.Items.Add(new MenuItem
                        {
                            Header = contextSet.RefreshCommand.Name,
                            Command = contextSet.RefreshCommand.Command
                        });
                }

                // An empty menu is never shown.
                if (contextMenu.Items.Count > 0)
                {
                    contextMenu.IsOpen = true;
                }
            }
        }

        public static void SetNfnObjectContext(UIElement element, NfnCommandSetViewModel value)
        {
            element.SetValue(NfnObjectContextProperty, value);
        }

        public static NfnCommandSetViewModel GetNfnObjectContext(UIElement element)
        {
            return element.GetValue(NfnObjectContextProperty) as NfnCommandSetViewModel;
        }
    }
}
