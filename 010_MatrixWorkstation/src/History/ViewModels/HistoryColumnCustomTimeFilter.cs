/*
 * Time units run from Year (0) down to Second (5), and None comes last at 6.
 */
namespace Matrix.Workstation.History.ViewModels
{
    
    public enum HistoryColumnCustomTimeFilter
    {
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
        None
    }
}
