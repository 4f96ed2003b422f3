// Stand-in for Infragistics' Utilities (InfragisticsWPF4.v17.1): the visual-tree helper the suite calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>
        /// The element itself or its nearest visual ancestor of the type (or of a type derived from it
        /// when allowSubclasses), or null.
        /// </summary>
        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclasses)
        {
            for (var element = descendant; element != null; element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element.GetType() == type || (allowSubclasses && type.IsInstanceOfType(element)))
                    return element;
            }
            return null;
        }
    }
}
