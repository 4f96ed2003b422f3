/*
 * Pen styles from solid to none, with Solid as an alias.
 */
namespace Honeywell.Ldc.Ui
{
    public enum LineStyleEnum
    {
        LS_SOLID,
        LS_DASH,
        LS_DOT,
        LS_DASHDOT,
        LS_DASHDOTDOT,
        LS_NULL,
        Solid = LS_SOLID,
    }
}
