/*
 * Holds one shared, settable ViewContainer, which starts as the zero-sized default.
 */
namespace Matrix.ConfigurationTool
{
    internal sealed class ViewContainerProvider
    {
        static ViewContainerProvider()
        {
            Current = new ViewContainer();
        }

        public static ViewContainer Current { get; set; }
    }
}
