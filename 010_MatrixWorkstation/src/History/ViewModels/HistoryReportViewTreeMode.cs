/*
 * Sets whether the history report tree is grouped by points or by screens.
 */
namespace Matrix.Workstation.History.ViewModels
{
    
    public enum HistoryReportViewTreeMode
    {
        Points,
        Screen
    }
}
