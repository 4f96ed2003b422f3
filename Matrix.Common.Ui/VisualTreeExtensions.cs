using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The first element of type T below the element, searched depth first, or null.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.FindVisualDescendents<T>().FirstOrDefault();
        }

        /// <summary>
        /// Every element of type T below the element, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualDescendents<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                    yield return found;
                foreach (var descendent in child.FindVisualDescendents<T>())
                    yield return descendent;
            }
        }
    }
}
