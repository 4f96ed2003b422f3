namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The display mode for the map navigation elements.
    /// </summary>
    public enum NavigationElementDisplay
    {
        /// <summary>
        /// Display as an icon
        /// </summary>
        Icon,

        /// <summary>
        /// Display as an area (polygon)
        /// </summary>
        Area
    }
}
