/*
 * What a walk test covers: the panel, loops, a detector or a general zone.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum NfnWalkTestTarget
    {
        Panel,
        Loops,
        Detector,
        GeneralZone
    }
}
