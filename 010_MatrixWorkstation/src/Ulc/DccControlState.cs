/*
 * DCC control levels: NotApplicable comes first, then None, Partial and Full.
 */
namespace Matrix.Workstation.Ulc
{
    
    public enum DccControlState
    {
        NotApplicable,
        None,
        Partial,
        Full
    }
}
