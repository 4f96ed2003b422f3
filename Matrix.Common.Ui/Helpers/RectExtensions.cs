using System.Windows;

namespace Matrix.Common
{
    /// <summary>
    /// Rectangles between WPF and Windows Forms (whose screens give their working areas so), in
    /// whole pixels.
    /// </summary>
    public static class RectExtensions
    {
        public static System.Drawing.Rectangle ToWinForms(this Rect rect)
        {
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        public static Rect ToWpf(this System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
