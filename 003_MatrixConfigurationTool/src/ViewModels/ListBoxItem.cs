/*
 * A list item that takes keyboard focus whenever it becomes selected, after the base selection
 * handling has run.
 */
using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    public class ListBoxItem : System.Windows.Controls.ListBoxItem
    {
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            if (IsSelected)
            {
                this.Focus();
            }
        }
    }
}
