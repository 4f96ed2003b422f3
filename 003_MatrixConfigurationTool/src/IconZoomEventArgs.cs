/*
 * Immutable pair of a data context and a zoom level for zooming one icon.
 */
namespace Matrix.ConfigurationTool
{
    internal sealed class IconZoomEventArgs
    {
        public IconZoomEventArgs(object dataContext, double zoomLevel)
        {
            DataContext = dataContext;
            ZoomLevel   = zoomLevel;
        }

        public object DataContext { get; }

        public double ZoomLevel { get; }
    }
}
