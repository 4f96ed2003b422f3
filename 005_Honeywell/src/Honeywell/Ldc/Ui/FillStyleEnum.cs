/*
 * Fill modes, solid or none, with Solid and None as aliases.
 */
namespace Honeywell.Ldc.Ui
{
    public enum FillStyleEnum
    {
        FS_SOLID,
        FS_NULL,
        Solid = FS_SOLID, None = FS_NULL,
    }
}
