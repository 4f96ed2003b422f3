/*
 * Draws a translucent copy of a TextBlock in its adorner layer and moves it by an offset callers
 * update during a drag. The constructor paints a rectangle with a VisualBrush of the block and
 * adds the adorner to the layer. SetOffsets stores the location and asks the layer to update,
 * which reapplies GetDesiredTransform with the new translation. Dispose removes the adorner from
 * the layer.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    /// A custom adorner that displays a semi transparent outline of the UI element being moved during a Drag and Drop operation.
    /// </summary>
    internal sealed class ScreenDragAdorner : Adorner, IDisposable
    {
        /// <summary>
        /// Translation from the adorned block's origin; it starts at (0,0), so the copy first sits
        /// exactly over the block.
        /// </summary>
        private Point _location;

        public ScreenDragAdorner(TextBlock screenTextBlock) : base(screenTextBlock)
        {
            // The brush mirrors the block live, and the size comes from RenderSize, so a block not
            // yet laid out gives a 0 by 0 copy.
            AdornerElement = new Rectangle
            {
                Fill = new VisualBrush(screenTextBlock),
                Width = screenTextBlock.RenderSize.Width,
                Height = screenTextBlock.RenderSize.Height,
                IsHitTestVisible = false,
            };

            Opacity = 0.7;

            // If no adorner layer exists above the block, nothing is added and the copy never
            // shows.
            AdornerLayer.GetAdornerLayer(screenTextBlock)?.Add(this);
        }

        private Rectangle AdornerElement { get; }

        /// <summary>
        /// Appends the drag translation after the base transform, using an empty group when the
        /// base returns null.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup
            {
                Children =
                    {
                        base.GetDesiredTransform(transform) ?? new GeneralTransformGroup(),
                        new TranslateTransform(_location.X, _location.Y)
                    }
            };
        }

        public void SetOffsets(Point location)
        {
            _location = location;

            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            AdornerElement.Measure(constraint);
            return AdornerElement.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            AdornerElement.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// There is one visual child, so each index returns the rectangle.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return AdornerElement;
        }

        protected override int VisualChildrenCount => 1;

        public void Dispose()
        {
            // Takes the copy out of the layer again; call it when the drag ends so the copy does
            // not linger.
            AdornerLayer.GetAdornerLayer(AdornedElement)?.Remove(this);
        }
    }
}
