/*
 * Immutable position and size of a view. The parameterless constructor leaves all four values at
 * 0.
 */
using System.Windows;

using Matrix.Common.Ui;

namespace Matrix.ConfigurationTool
{
    internal sealed class ViewContainer : IViewContainer
    {
        public ViewContainer()
        {
        }

        public ViewContainer(Rect rect)
        {
            Left = rect.Left;
            Top = rect.Top;
            Width = rect.Width;
            Height = rect.Height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
