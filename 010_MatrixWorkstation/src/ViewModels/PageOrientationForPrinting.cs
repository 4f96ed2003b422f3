/*
 * Printing orientations, with Unknown as the default zero value.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum PageOrientationForPrinting
    {
        Unknown,
        Landscape,
        Portrait,
        ReverseLandscape,
        ReversePortrait            
    }   
}
