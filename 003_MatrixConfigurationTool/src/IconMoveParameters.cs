/*
 * Immutable holder of an object and a rectangle that describes moving an icon.
 */
using System.Windows;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconMoveParameters
    {
        public IconMoveParameters(object data,
                                  Rect rectangle)
        {
            Data        = data;
            Rectangle   = rectangle;
        }

        public object Data { get; }

        public Rect Rectangle { get; }
    }
}
