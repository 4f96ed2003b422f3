/*
 * Writes one text message to the text paging log.
 */
namespace Matrix.Workstation.TextPaging
{
    
    internal interface ILogger
    {
        void Log(string message);
    }
}
