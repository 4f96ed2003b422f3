/*
 * Keeps a Selector's SelectedItem matching its collection view's CurrentItem: attaching turns
 * synchronization on and handles SelectionChanged, and detaching removes the handler.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// This class is used to make ComboBox bound property update faster on collection property changes.
    /// </summary>
    internal sealed class IsSynchronizedWithCurrentItemBehavior : Behavior<Selector>
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.IsSynchronizedWithCurrentItem = true;
            base.AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Selector selector = (Selector)sender;

            // Only an ItemsSource that is itself an ICollectionView is handled; other sources are
            // left as they are.
            if (selector.ItemsSource is ICollectionView collectionView)
            {
                // When they differ, synchronization is turned off while SelectedItem takes
                // CurrentItem, so this assignment does not move the view's current item, then
                // turned back on.
                if (selector.IsSynchronizedWithCurrentItem == true && selector.SelectedItem != collectionView.CurrentItem)
                {
                    selector.IsSynchronizedWithCurrentItem = false;
                    selector.SelectedItem = collectionView.CurrentItem;
                    selector.IsSynchronizedWithCurrentItem = true;
                }
            }
        }
    }
}
