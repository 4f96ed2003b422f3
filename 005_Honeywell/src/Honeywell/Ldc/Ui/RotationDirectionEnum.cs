/*
 * Rotation sense: clockwise is 0 and counterclockwise is 1.
 */
namespace Honeywell.Ldc.Ui
{
    public enum RotationDirectionEnum
    {
        RD_CW,
        RD_CCW,
    }
}
