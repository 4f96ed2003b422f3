/*
 * Kinds of drawing element, numbered from ET_NONE = 0 to ET_ICON_RECT = 13, with extra alias
 * names.
 */
namespace Honeywell.Ldc.Ui
{
    public enum ElementTypeEnum
    {
        ET_NONE,
        ET_BACKGROUND,
        ET_LINE,
        ET_RECT,
        ET_ROUNDRECT,
        ET_ELLIPSE,
        ET_ARC,
        ET_PIE,
        ET_POLYLINE,
        ET_GROUP,
        ET_TEXT,
        ET_IMG,
        ET_ICON,
        ET_ICON_RECT,
        /// <summary>
        /// Each alias shares its value with an ET_ member, so Circle equals ET_PIE (7) and both
        /// Image and cIMAGE equal ET_IMG (11); Enum.ToString on a value with several names may
        /// return any one of them.
        /// </summary>
        Line = ET_LINE, Rectangle = ET_RECT, RoundRectangle = ET_ROUNDRECT, Ellipse = ET_ELLIPSE, Arc = ET_ARC, Circle = ET_PIE,
        Polyline = ET_POLYLINE, Group = ET_GROUP, Image = ET_IMG, Icon = ET_ICON, cIMAGE = ET_IMG, cRECANGLE = ET_ICON_RECT, cIMAGE_ICON = ET_ICON,
    }
}
