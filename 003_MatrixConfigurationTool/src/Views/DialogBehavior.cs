using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Matrix.Common;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    /// Attached properties through which the dialogs' XAML reaches their view models.
    /// </summary>
    public static class DialogBehavior
    {
        /// <summary>
        /// Default of the properties below, so that a first bound value, even null, is seen.
        /// </summary>
        private static readonly object Unset = new object();

        /// <summary>
        /// On a button: a click runs this ICancelCommand (canCancel true) and closes the window
        /// unless it returns false; a null command just closes the window.
        /// </summary>
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.RegisterAttached(
            "CloseCommand", typeof(object), typeof(DialogBehavior), new PropertyMetadata(Unset, OnCloseCommandChanged));

        /// <summary>
        /// On a tree view: follows its selected item, which TreeView.SelectedItem cannot be bound to.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.RegisterAttached(
            "SelectedItem", typeof(object), typeof(DialogBehavior),
            new FrameworkPropertyMetadata(Unset, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>
        /// On a list or combo box: runs this command after each change of selection.
        /// </summary>
        public static readonly DependencyProperty SelectionCommandProperty = DependencyProperty.RegisterAttached(
            "SelectionCommand", typeof(ICommand), typeof(DialogBehavior), new PropertyMetadata(null, OnSelectionCommandChanged));

        public static object GetCloseCommand(DependencyObject d) => d.GetValue(CloseCommandProperty);

        public static void SetCloseCommand(DependencyObject d, object value) => d.SetValue(CloseCommandProperty, value);

        public static object GetSelectedItem(DependencyObject d) => d.GetValue(SelectedItemProperty);

        public static void SetSelectedItem(DependencyObject d, object value) => d.SetValue(SelectedItemProperty, value);

        public static ICommand GetSelectionCommand(DependencyObject d) => (ICommand)d.GetValue(SelectionCommandProperty);

        public static void SetSelectionCommand(DependencyObject d, ICommand value) => d.SetValue(SelectionCommandProperty, value);

        private static void OnCloseCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == Unset)
            {
                ((ButtonBase)d).Click += (sender, args) =>
                {
                    if (!(GetCloseCommand(d) is ICancelCommand command) || command.Execute(true))
                    {
                        Window.GetWindow(d)?.Close();
                    }
                };
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == Unset)
            {
                // SetCurrentValue keeps the binding, which carries the item to the view model.
                ((TreeView)d).SelectedItemChanged += (sender, args) => d.SetCurrentValue(SelectedItemProperty, args.NewValue);
            }
        }

        private static void OnSelectionCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null)
            {
                ((Selector)d).SelectionChanged += (sender, args) => GetSelectionCommand(d)?.Execute(null);
            }
        }
    }
}
