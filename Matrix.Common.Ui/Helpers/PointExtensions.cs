using System;
using System.Windows;

namespace Matrix.Common.Ui.Helpers
{
    public static class PointExtensions
    {
        /// <summary>
        /// Whether the point is far enough from the start for the mouse move to begin a drag, by
        /// the system's minimum drag distances.
        /// </summary>
        public static bool IsDragDistance(this Point point, Point start)
        {
            return Math.Abs(point.X - start.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(point.Y - start.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
