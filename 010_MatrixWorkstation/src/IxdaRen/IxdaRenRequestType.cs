/*
 * Tree (-2) and Property (-1) lie below None (0). The positive values 1 to 10 name actions such as
 * acknowledge, silence, reset, enable and disable.
 */
namespace Matrix.Workstation.IxdaRen
{
    
    public enum IxdaRenRequestType
    {
        Tree = -2,
        Property = -1,
        None = 0,
        Acknowledge = 1,
        Silence = 2,
        Reset = 3,
        Enable = 4,
        DeactivateOutput = 5,
        ActivateOutput = 6,
        Disable = 7,
        ActivateInput = 8,
        AutoCreateDevices = 9,
        Library = 10
    }
}
