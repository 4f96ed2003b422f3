using Matrix.ConfigurationTool.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    /// Interaction logic for MenuControl
    /// </summary>
    public sealed partial class MenuControl : UserControl
    {
        /// <summary>
        /// Registered so XAML can bind ExitCommand; it defaults to null until a
        /// MenuCommandsViewModel arrives.
        /// </summary>
        public static readonly DependencyProperty ExitCommandProperty =
            DependencyProperty.Register("ExitCommand", typeof(ICommand), typeof(MenuControl), new PropertyMetadata(null));

        public MenuControl()
        {
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves the previous ExitCommand in place.
            if (e.NewValue is MenuCommandsViewModel view)
            {
                ExitCommand = view.ExitCommand;
            }
        }

        /// <summary>
        /// Provides the binding between this view and the ViewModel for proper command behavior.
        /// </summary>
        public ICommand ExitCommand
        {
            get => (ICommand)GetValue(ExitCommandProperty);
            set => SetValue(ExitCommandProperty, value);
        }

        /// <summary>
        /// Sets the VerticalOffset to the bottom value of the signature line thickness resource
        /// (Thickness.Top = Thickness.Bottom and Thickness.Left = Thickness.Right).
        /// This will position the flyout below the menu item with no empty space in between. This
        /// also improves mouse behavior when moving from the menu item to sub-items and vice
        /// versa.
        /// </summary>
        private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Skipped silently when the template has no Popup named PART_Popup.
            if (sender is MenuItem menuItem &&
                menuItem.Template.FindName("PART_Popup", menuItem) is Popup popupContainerControl)
            {
                // Falls back to a zero Thickness, which gives a zero offset.
                var signatureLineThickness =
                    (Thickness)(Application.Current.FindResource("SignatureLineThickness") ?? default(Thickness));
                popupContainerControl.VerticalOffset = signatureLineThickness.Bottom;
            }
        }
    }
}
