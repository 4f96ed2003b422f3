/*
 * Makes the list box generate the focus-taking ListBoxItem from this namespace as its item
 * containers.
 */
using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    public class ListBox : System.Windows.Controls.ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }
    }
}
