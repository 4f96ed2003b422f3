/*
 * Behavior that, once attached to a ListBox, scrolls the selected item into view on every
 * selection change, including changes made in code.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Matrix.ConfigurationTool
{
    internal sealed class ListBoxScrollSelectedItemIntoViewBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            // Unsubscribing on detach releases the list box's hold on this handler.
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            // The null-conditional operator skips senders that are not a ListBox.
            listBox?.ScrollIntoView(listBox.SelectedItem);
        }
    }
}
