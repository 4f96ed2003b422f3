// Stand-in (tests only) for PresentationFramework's FixedDocument: the NetLogic pane's printer holds one in
// a field, so the type must load; nothing is printed under the tests, so it has no members.
namespace System.Windows.Documents
{
    public class FixedDocument
    {
    }
}
