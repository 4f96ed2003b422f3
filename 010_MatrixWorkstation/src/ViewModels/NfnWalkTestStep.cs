/*
 * Walk test steps: Configure is 0 and comes first, then Run is 1.
 */
namespace Matrix.Workstation.ViewModels
{
    public enum NfnWalkTestStep
    {
        Configure,
        Run
    }
}
