/*
 * The two axes an element can be mirrored across.
 */
namespace Honeywell.Ldc.Ui
{
    public enum FlipDirectionEnum
    {
        FD_HORIZONTAL,
        FD_VERTICAL,
    }
}
