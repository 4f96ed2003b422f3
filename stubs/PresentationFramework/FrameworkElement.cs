// Stand-in (tests only) for PresentationFramework's FrameworkElement: the event panes' rows name it as the
// parameter type of a command; no element is made under the tests.
namespace System.Windows
{
    public class FrameworkElement
    {
    }
}
