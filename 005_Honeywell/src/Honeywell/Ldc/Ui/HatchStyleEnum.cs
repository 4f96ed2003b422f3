/*
 * Hatch patterns for fills, where PS_NONE is -1, so PS_HORIZONTAL starts at 0.
 */
namespace Honeywell.Ldc.Ui
{
    public enum HatchStyleEnum
    {
        PS_NONE = -1,
        PS_HORIZONTAL,
        PS_VERTICAL,
        PS_FDIAGONAL,
        PS_BDIAGONAL,
        PS_CROSS,
        PS_DIACROSS,
        None = PS_NONE,
    }
}
