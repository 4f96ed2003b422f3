/*
 * Numbers the four history filter groups explicitly from 0 to 3.
 */
namespace Matrix.Workstation.History.ViewModels
{
    
    public enum HistoryFilterGroup
    {
        TimeDate = 0,
        Screen = 1,
        Event = 2,
        Device = 3
    }
}
