/*
 * Chooses between a basic and an advanced walk test mode.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum NfnWalkTestMode
    {
        Basic,
        Advanced
    }
}
