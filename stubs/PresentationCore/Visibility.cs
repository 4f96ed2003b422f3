// Stand-in (tests only) for PresentationCore's Visibility, which the data-grid column infos hold.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }
}
