/*
 * Scrolls a list box's selected item into view after each selection change. Because a ListBox
 * declared in this namespace wins over System.Windows.Controls.ListBox, the behavior attaches to
 * that custom list box. The handler is added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Matrix.ConfigurationTool.ViewModels
{
    public class ScrollIntoViewForListBox : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox listBox = sender as ListBox;
                if (listBox.SelectedItem != null)
                {
                    // Deferred through the dispatcher so layout can catch up first. The selection
                    // is checked again because it may have been cleared before the queued work
                    // runs.
                    listBox.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        listBox.UpdateLayout();
                        if (listBox.SelectedItem != null)
                        {
                            listBox.ScrollIntoView(listBox.SelectedItem);
                        }
                    }));
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
