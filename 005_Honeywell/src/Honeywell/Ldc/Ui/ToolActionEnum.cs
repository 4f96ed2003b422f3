/*
 * Editing commands for grouping, z-order, rotation, flipping and selection, each with a longer
 * alias name.
 */
namespace Honeywell.Ldc.Ui
{
    public enum ToolActionEnum
    {
        TA_GROUP,
        TA_UNGROUP,
        TA_MOVE_FRONT,
        TA_MOVE_FORWARD,
        TA_MOVE_BACK,
        TA_MOVE_BACKWARD,
        TA_ROTATE_LEFT,
        TA_ROTATE_RIGHT,
        TA_FLIP_HORIZONTAL,
        TA_FLIP_VERTICAL,
        TA_SELECT_ALL_ICON,
        TA_SELECT_ALL_DRAW,
        TA_SELECT_ALL,
        /// <summary>
        /// Each alias shares the value of the TA_ member it names, so ElementBigger equals
        /// TA_ROTATE_LEFT (6) and SelectAll equals TA_SELECT_ALL (12).
        /// </summary>
        GroupElements = TA_GROUP, UngroupElement = TA_UNGROUP, ElementToFront = TA_MOVE_FRONT, ElementForward = TA_MOVE_FORWARD,
        ElementToBack = TA_MOVE_BACK, ElementBackward = TA_MOVE_BACKWARD, ElementBigger = TA_ROTATE_LEFT, RotateElementRight = TA_ROTATE_RIGHT,
        FlipElementHorizontal = TA_FLIP_HORIZONTAL, FlipElementVertical = TA_FLIP_VERTICAL,
        SelectIcons = TA_SELECT_ALL_ICON, SelectDrawingElements = TA_SELECT_ALL_DRAW, SelectAll = TA_SELECT_ALL,
    }
}
