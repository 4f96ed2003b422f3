namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents a view container with a position and a size.
    /// </summary>
    internal interface IViewContainer
    {
        /// <summary>
        /// Gets the left.
        /// </summary>
        double Left { get; }

        /// <summary>
        /// Gets the top.
        /// </summary>
        double Top { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        double Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        double Height { get; }
    }
}
