/*
 * Active drawing tool, numbered from T_VIEW = 0 to T_TEXT = 9.
 */
namespace Honeywell.Ldc.Ui
{
    public enum ToolEnum
    {
        T_VIEW,
        T_SELECT,
        T_LINE,
        T_RECT,
        T_ROUND_RECT,
        T_ELLIPSE,
        T_ARC,
        T_PIE,
        T_POLYLINE,
        T_TEXT,
        /// <summary>
        /// The aliases reuse the T_ values, so None equals T_VIEW (0) and Circle equals T_PIE (7).
        /// </summary>
        None = T_VIEW, Select = T_SELECT, Line = T_LINE, Rectangle = T_RECT, RoundRectangle = T_ROUND_RECT,
        Ellipse = T_ELLIPSE, Arc = T_ARC, Circle = T_PIE, Polyline = T_POLYLINE, Text = T_TEXT,
    }
}
