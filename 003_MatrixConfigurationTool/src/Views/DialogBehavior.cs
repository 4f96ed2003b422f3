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

        /// <summary>
        /// On a window: runs this command once the window is loaded.
        /// </summary>
        public static readonly DependencyProperty LoadCommandProperty = DependencyProperty.RegisterAttached(
            "LoadCommand", typeof(ICommand), typeof(DialogBehavior), new PropertyMetadata(null, OnLoadCommandChanged));

        /// <summary>
        /// On a window: runs this command once the window is closed.
        /// </summary>
        public static readonly DependencyProperty UnloadCommandProperty = DependencyProperty.RegisterAttached(
            "UnloadCommand", typeof(ICommand), typeof(DialogBehavior), new PropertyMetadata(null, OnUnloadCommandChanged));

        public static object GetCloseCommand(DependencyObject d) => d.GetValue(CloseCommandProperty);

        public static void SetCloseCommand(DependencyObject d, object value) => d.SetValue(CloseCommandProperty, value);

        public static object GetSelectedItem(DependencyObject d) => d.GetValue(SelectedItemProperty);

        public static void SetSelectedItem(DependencyObject d, object value) => d.SetValue(SelectedItemProperty, value);

        public static ICommand GetSelectionCommand(DependencyObject d) => (ICommand)d.GetValue(SelectionCommandProperty);

        public static void SetSelectionCommand(DependencyObject d, ICommand value) => d.SetValue(SelectionCommandProperty, value);

        public static ICommand GetLoadCommand(DependencyObject d) => (ICommand)d.GetValue(LoadCommandProperty);

        public static void SetLoadCommand(DependencyObject d, ICommand value) => d.SetValue(LoadCommandProperty, value);

        public static ICommand GetUnloadCommand(DependencyObject d) => (ICommand)d.GetValue(UnloadCommandProperty);

        public static void SetUnloadCommand(DependencyObject d, ICommand value) => d.SetValue(UnloadCommandProperty, value);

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

        private static void OnLoadCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null)
            {
                ((Window)d).Loaded += (sender, args) => GetLoadCommand(d)?.Execute(null);
            }
        }

        private static void OnUnloadCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null)
            {
                ((Window)d).Closed += (sender, args) => GetUnloadCommand(d)?.Execute(null);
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
