/*
 * Bit masks that pick which drawing properties an operation touches.
 */
namespace Honeywell.Ldc.Ui
{
    public enum PropType
    {
        PT_LINE_COLOR = 0x0001,
        PT_LINE_STYLE = 0x0002,
        PT_LINE_WIDTH = 0x0004,
        /// <summary>
        /// Union of the three line bits: 0x1 | 0x2 | 0x4 = 0x7.
        /// </summary>
        PT_LINE = 0x0007,
        PT_FILL_COLOR = 0x0008,
        PT_FILL_STYLE = 0x0010,
        PT_FILL_HATCH = 0x0020,
        /// <summary>
        /// Union of the fill bits: 0x08 | 0x10 | 0x20 = 0x38.
        /// </summary>
        PT_FILL = 0x0038,
        PT_FONT_HEIGHT = 0x0040,
        PT_FONT_WEIGHT = 0x0080,
        PT_FONT_ITALIC = 0x0100,
        PT_FONT_UNDERLINE = 0x0200,
        PT_FONT_STRIKEOUT = 0x0400,
        PT_FONT_NAME = 0x0800,
        PT_FONT_ALIGN = 0x1000,
        PT_FONT_ROTATION = 0x2000,
        /// <summary>
        /// The eight font bits from 0x40 through 0x2000 sum to 0x3FC0.
        /// </summary>
        PT_FONT = 0x3FC0,
        /// <summary>
        /// PT_LINE | PT_FILL | PT_FONT = 0x7 | 0x38 | 0x3FC0 = 0x3FFF.
        /// </summary>
        PT_ALL = 0x3FFF,
    }
}
