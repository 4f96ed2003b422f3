/*
 * Immutable pair of a data context and a rectangle, carrying a moved icon's object with its
 * bounds.
 */
using System.Windows;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconMoveEventArgs
    {
        public IconMoveEventArgs(object dataContext,
                                 Rect   rectangle)
        {
            DataContext = dataContext;
            Rectangle   = rectangle;
        }

        public object DataContext { get; }

        public Rect Rectangle { get; }
    }
}
