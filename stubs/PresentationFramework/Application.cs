// Stand-in (tests only) for PresentationFramework's Application: the members that code run by the
// tests names. No application runs under the tests, so there is none current.
namespace System.Windows
{
    public class Application
    {
        public static Application Current => null;

        public void Shutdown()
        {
        }
    }
}
