/*
 * Holds one security log entry's user, timestamp text, category and description as settable
 * strings.
 */
namespace Matrix.Workstation.ViewModels
{
    public class SecurityLogDetails
    {
        public string User { get; set; }
        public string TimeStamp { get; set; }
        public string Category { get;set; }
        public string Description { get; set;}
       
    }
}
