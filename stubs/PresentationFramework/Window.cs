// Stand-in (tests only) for PresentationFramework's Window: the members that code run by the tests
// names. No window shows under the tests; a derived window's own members are not here, so making one fails.
namespace System.Windows
{
    public class Window
    {
        public bool? ShowDialog()
        {
            return null;
        }
    }
}
