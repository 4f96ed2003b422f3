namespace Honeywell.Ldc.Ui
{
    public enum ToolEnum
    {
        /// <summary>
        /// T_VIEW is zero, so a default tool only views.
        /// </summary>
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
    }
}
