// Stand-in (tests only) for the PresentationCore members that code run by the tests names: the
// mouse cursor that a long operation overrides. Nothing is shown; the value is only kept.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
