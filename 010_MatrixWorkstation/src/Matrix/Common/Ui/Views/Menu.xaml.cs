/*
 * Code-behind for the menu view. When a MenuViewModel becomes its data context, it loads the menu
 * and re-lays itself out whenever a category's selection changes. Clicking an item button closes
 * the hosting popup, if there is one, and then executes the item.
 */
using Infragistics.Collections;
using Matrix.Workstation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Matrix.Common.Ui.Views
{
    internal sealed partial class Menu : UserControl
    {
        public Menu()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is MenuViewModel viewModel)
            {
                viewModel.LoadCommand.Execute(null);
                viewModel.ItemPropertyChanged += (_, args) => 
                {
                    if (args.PropertyName == nameof(MenuCategoryViewModel.IsSelected))
                    {
                        // Layout is forced so the view shows the newly selected category at once.
                        UpdateLayout();
                    }
                };
            }
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Clicks from anything other than a Button bound to a MenuItemViewModel are ignored.
            if ((sender as Button)?.DataContext is MenuItemViewModel menuItemViewModel)
            {
                (Parent as Popup).Maybe(popup => popup.IsOpen = false);
                menuItemViewModel.Execute(null);
            }
        }
    }
}
