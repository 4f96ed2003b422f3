/*
 * The trouble reminder is 0 when disabled, otherwise 4 or 24 hours.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum TroubleReminderFrequency
    {
        Disabled = 0, 
        Hours4 = 4, 
        Hours24 = 24
    }
}
