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
        /// <summary>
        /// The three select-all actions differ by which elements they pick.
        /// </summary>
        TA_SELECT_ALL_ICON,
        TA_SELECT_ALL_DRAW,
        TA_SELECT_ALL,
    }
}
