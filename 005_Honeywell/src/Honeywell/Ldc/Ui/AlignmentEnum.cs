/*
 * Named anchor positions: the four corners, the four edge midpoints, and the center.
 */
namespace Honeywell.Ldc.Ui
{
    public enum AlignmentEnum
    {
        A_TOP_LEFT,
        A_TOP,
        A_TOP_RIGHT,
        A_RIGHT,
        A_BOTTOM_RIGHT,
        A_BOTTOM,
        A_BOTTOM_LEFT,
        A_LEFT,
        A_CENTER,
    }
}
