/*
 * Four numbered handle styles, HS_STYLE0 through HS_STYLE3.
 */
namespace Honeywell.Ldc.Ui
{
    public enum HandleStyleEnum
    {
        HS_STYLE0,
        HS_STYLE1,
        HS_STYLE2,
        HS_STYLE3,
    }
}
