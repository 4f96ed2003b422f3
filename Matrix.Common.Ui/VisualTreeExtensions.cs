using System.Windows.Media;

namespace System.Windows
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest element of type T above the element in the visual tree, or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }
    }
}
